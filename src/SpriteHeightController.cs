/*
 * Drives a sprite's material from this component's fields. Each frame, and on every setter call,
 * the height, outline width, outline color, alpha and white intensity values are written to a
 * per-object copy of the renderer's material. Start must run first, because it creates that copy.
 * Until then, or when there is no SpriteRenderer or material, those writes do nothing. Height can
 * be set directly, oscillated by Update between minHeight and maxHeight, or eased toward a target
 * by a coroutine. OnDestroy releases the copied material.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpriteHeightController : MonoBehaviour
{
    [Header("高度控制")]
    [Range(0f, 1f)]
    public float height = 1.0f; // 高度调节，0到1，0是最低，1是最高
    
    [Header("描边控制")]
    [Range(0f, 5f)]
    public float outlineWidth = 1.0f; // 描边宽度调节
    public Color outlineColor = Color.white; // 描边颜色
    [Range(0f, 1f)]
    public float alphaValue = 0.1f; // 透明度

    [Header("白色效果")]
    [Range(0f, 1f)]
    public float whiteIntensity = 0f; // 白色效果强度，0是无效果

    [Header("动画控制")]
    public bool animateHeight = false;
    public float animationSpeed = 1.0f;
    public float minHeight = 0.0f;
    public float maxHeight = 1.0f;

    private SpriteRenderer spriteRenderer;
    /// <summary>
    /// Stays null until Start copies the renderer's material. UpdateMaterialProperties checks for
    /// null, so calls made before Start, or when there is no material, are ignored.
    /// </summary>
    private Material material;
    /// <summary>
    /// Phase of the sine animation. It is scaled by animationSpeed and keeps growing without
    /// wrapping.
    /// </summary>
    private float animationTime = 0f;

    void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        if (spriteRenderer == null)
        {
            Debug.LogError("SpriteHeightController requires a SpriteRenderer component!");
            return;
        }

        // 确保材质实例化，避免修改共享材质
        if (spriteRenderer.material != null)
        {
            material = new Material(spriteRenderer.material);
            spriteRenderer.material = material;
        }

        UpdateMaterialProperties();
    }

    void Update()
    {
        if (animateHeight)
        {
            animationTime += Time.deltaTime * animationSpeed;
            // Sine is remapped from -1..1 to 0..1. For example, phase 0 gives 0.5, so height
            // starts halfway between minHeight and maxHeight. While this is on, it overrides
            // setters and fades every frame.
            height = Mathf.Lerp(minHeight, maxHeight, (Mathf.Sin(animationTime) + 1f) / 2f);
        }
        // Runs every frame, so inspector edits take effect without any setter call.
        UpdateMaterialProperties();
    }

    void OnDestroy()
    {
        if (material != null)
        {
            DestroyImmediate(material);
        }
    }

    public void SetWhiteIntensityClamped(float value)
    {
        whiteIntensity = Mathf.Clamp01(value);
        UpdateMaterialProperties();
    }

    public void StartHeightFade(float targetHeight, float duration)
    {
        // StartCoroutine cannot run on an inactive object, so the fade is skipped there.
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(HeightFadeRoutine(targetHeight, duration));
        }
    }

    public void SetWhiteIntensity(float value)
    {
        whiteIntensity = Mathf.Clamp01(value);
        UpdateMaterialProperties();
    }

    public void SetHeight(float value)
    {
        height = Mathf.Clamp01(value);
        UpdateMaterialProperties();
    }

    public void SetWhiteIntensityFromSlider(float value)
    {
        whiteIntensity = Mathf.Clamp01(value);
        UpdateMaterialProperties();
    }

    public void SetOutlineColor(Color value)
    {
        outlineColor = value;
        UpdateMaterialProperties();
    }

    public void SetOutlineWidthMin(float value)
    {
        // Only a lower bound is applied; values above the inspector's 5 pass through.
        outlineWidth = Mathf.Max(0f, value);
        UpdateMaterialProperties();
    }

    public void SetOutlineColorFromTint(Color value)
    {
        outlineColor = value;
        UpdateMaterialProperties();
    }

    public void SetOutlineColorValue(Color value)
    {
        outlineColor = value;
        UpdateMaterialProperties();
    }

    public void SetWhiteIntensityFromInput(float value)
    {
        whiteIntensity = Mathf.Clamp01(value);
        UpdateMaterialProperties();
    }

    public void SetOutlineColorRgb(Color value)
    {
        outlineColor = value;
        UpdateMaterialProperties();
    }

    private IEnumerator HeightFadeRoutine(float targetHeight, float duration)
    {
        float startHeight = height;
        float elapsed = 0f;
        // With a duration of 0 or less, the loop never runs and height jumps straight to the
        // target.
        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            float t = elapsed / duration;
            // Unlike SetHeight, targetHeight is not clamped to 0..1.
            height = Mathf.Lerp(startHeight, targetHeight, t);
            UpdateMaterialProperties();
            yield return null;
        }
        // Guarantees the exact target is set, including when the loop body never ran.
        height = targetHeight;
        UpdateMaterialProperties();
    }

    private void UpdateMaterialProperties()
    {
        if (material != null)
        {
            // Property identifiers come from Strings.StringTable. Each write is independent of the
            // others.
            material.SetFloat(Strings.StringTable.gxf(), height);
            material.SetFloat(Strings.StringTable.GetString363(), outlineWidth);
            material.SetColor(Strings.StringTable.GetString364(), outlineColor);
            material.SetFloat(Strings.StringTable.gxg(), alphaValue);
            material.SetFloat(Strings.StringTable.ewy(), whiteIntensity);
        }
    }
}
