/*
 * Sizes a patrol-range sprite and its particle emitter to a given range, then places the child
 * named fx at x = 35 - range, e.g. -65 for range 100.
 */
using UnityEngine;

public class FXPatrolRange : MonoBehaviour
{
    public SpriteRenderer spriteRenderer;
    float spriteBoundsSizeX;
    public GameObject particle;

    public void SetPatrolRangeWidth(float range)
    {
        if(spriteRenderer == null)
        {
            Debug.LogError("spriteRenderer组件为空，请检查");
        }
        spriteBoundsSizeX = spriteRenderer.sprite.bounds.size.x;
        var shape = particle.GetComponent<ParticleSystem>().shape;
        // The emitter's x scale is the full width over the sprite's native width, e.g. range 50 on
        // a 20-wide sprite gives 100 / 20 = 5.
        shape.scale = new Vector3(range * 2 / spriteBoundsSizeX, 1, 1);

        if(spriteRenderer == null)
        {
            Debug.LogError("spriteRenderer组件为空，请检查1");
            return;
        }
        spriteRenderer.size = new Vector2(range * 2, spriteRenderer.sprite.bounds.size.y);

        transform.Find("fx").transform.localPosition = new Vector3(-range+35, 7.1f, 0);
    }
}
