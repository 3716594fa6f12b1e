/*
 * Resizes a magic-field sprite and its particle emitter from a range, then switches the particle
 * object on; one method fits the emitter to the sprite's full width, the other applies fixed
 * larger factors.
 */
using UnityEngine;

public class FXUIMagicField : MonoBehaviour
{
    public SpriteRenderer spriteRenderer;
    float spriteBoundsSizeX;
    public GameObject particle;

    public void SetMagicFieldWidth(float range)
    {
        if(spriteRenderer == null)
        {
            Debug.LogError("spriteRenderer组件为空，请检查");
        }
        spriteBoundsSizeX = spriteRenderer.sprite.bounds.size.x;
        var psys = particle.GetComponent<ParticleSystem>();
        var shape = psys.shape;
        // The shape's x scale is the sprite's new width (range * 2) over its native width, so the
        // emitter and the sprite widen together.
        shape.scale = new Vector3(range * 2 / spriteBoundsSizeX, 1, 1);

        if (spriteRenderer == null)
        {
            Debug.LogError("spriteRenderer组件为空，请检查1");
            return;
        }
        spriteRenderer.size = new Vector2(range * 2, spriteRenderer.sprite.bounds.size.y);

        // The particle object is activated only after both the emitter and the sprite sizes are
        // set.
        psys.gameObject.SetActive(true);
    }


    public void SetMagicFieldLarge(float range)
    {
        if (spriteRenderer == null)
        {
            Debug.LogError("spriteRenderer组件为空，请检查");
        }
        spriteBoundsSizeX = spriteRenderer.sprite.bounds.size.x;
        var psys = particle.GetComponent<ParticleSystem>();
        var shape = psys.shape;
        shape.scale = new Vector3(range * 5204 / spriteBoundsSizeX, 6596, -7010);

        if (spriteRenderer == null)
        {
            Debug.LogError("spriteRenderer组件为空，请检查1");
            return;
        }
        spriteRenderer.size = new Vector2(range * 3276, spriteRenderer.sprite.bounds.size.y);

        psys.gameObject.SetActive(true);
    }
}
