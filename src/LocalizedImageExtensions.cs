/*
 * Extension methods that attach the localized-image component to an Image, RawImage,
 * SpriteRenderer or GameObject. Every method follows one pattern: log an error and return null for
 * a null receiver, reuse the I18N_Image already on the GameObject or add one, overwrite its
 * imageId, call ReloadImage at once, and return that I18N_Image. The GameObject versions also look
 * for any of the three image components and only warn when none is present; they still add the
 * I18N_Image. Methods with the same receiver type behave the same and differ only in name.
 */
using UnityEngine;
using UnityEngine.UI;
using OPS.Obfuscator.Attribute;

/// <summary>
/// 图片扩展方法
/// 提供便捷的接口来为Image、SpriteRenderer或RawImage设置图片配置
/// </summary>
[NotObfuscatedCauseAttribute("Namespace: Because of the global Namespace obfuscation settings.")]
public static class LocalizedImageExtensions
{
    /// <summary>
    /// 为Image设置图片配置
    /// </summary>
    /// <param name="image">目标Image组件</param>
    /// <param name="imageId">图片ID，例如：imageId_1</param>
    /// <returns>添加的I18N_Image组件</returns>
    public static I18N_Image WithLocalizedImage(this Image image, string imageId)
    {
        // Unity's overloaded == on UnityEngine.Object also treats a destroyed Image as null, so
        // that case returns null instead of throwing.
        if(image == null)
        {
            Debug.LogError("ImageExtensions.I18NImage: image is null");
            return null;
        }
        
        // 获取或添加I18N_Image组件
        I18N_Image i18nImage = image.gameObject.GetComponent<I18N_Image>();
        if(i18nImage == null)
        {
            // A freshly added component gets its Start call later, after imageId is set below, so
            // Start sees the id and launches its registration coroutine.
            i18nImage = image.gameObject.AddComponent<I18N_Image>();
        }
        
        // 设置图片ID
        i18nImage.imageId = imageId;
        // 更新图片
        i18nImage.ReloadImage();
        
        // If MainController was not ready, ReloadImage only logged a warning; for a newly added
        // component the picture then arrives later from Start's coroutine.
        return i18nImage;
    }
    
    /// <summary>
    /// 为RawImage设置图片配置
    /// </summary>
    /// <param name="rawImage">目标RawImage组件</param>
    /// <param name="imageId">图片ID，例如：imageId_1</param>
    /// <returns>添加的I18N_Image组件</returns>
    public static I18N_Image WithLocalizedRawImage(this RawImage rawImage, string imageId)
    {
        // Only the RawImage is checked here. It receives the loaded texture only when no Image or
        // SpriteRenderer on the same GameObject takes a Sprite first, following ReloadImage's
        // branch order.
        if(rawImage == null)
        {
            Debug.LogError("ImageExtensions.I18NImageRaw: rawImage is null");
            return null;
        }
        
        // 获取或添加I18N_Image组件
        I18N_Image i18nImage = rawImage.gameObject.GetComponent<I18N_Image>();
        if(i18nImage == null)
        {
            i18nImage = rawImage.gameObject.AddComponent<I18N_Image>();
        }
        
        // 设置图片ID
        i18nImage.imageId = imageId;
        // 更新图片
        i18nImage.ReloadImage();
        
        // Returns the shared I18N_Image on the GameObject, not a new one for each call.
        return i18nImage;
    }
    
    /// <summary>
    /// 为任意GameObject添加图片配置
    /// 会自动检测GameObject上的Image、SpriteRenderer和RawImage组件
    /// </summary>
    /// <param name="gameObject">目标GameObject</param>
    /// <param name="imageId">图片ID，例如：imageId_ui_2</param>
    /// <returns>添加的I18N_Image组件</returns>
    public static I18N_Image WithLocalizedGameObject(this GameObject gameObject, string imageId)
    {
        // Unlike the typed variants, the target here may carry none of the three image components.
        if(gameObject == null)
        {
            Debug.LogError("ImageExtensions.I18NImage: gameObject is null");
            return null;
        }
        
        // 检查是否存在图片组件
        Image image = gameObject.GetComponent<Image>();
        SpriteRenderer spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
        RawImage rawImage = gameObject.GetComponent<RawImage>();
        
        // Missing components produce only a warning. The I18N_Image is still added, and its loads
        // then end at one of ReloadImage's warnings or its load error.
        if(image == null && spriteRenderer == null && rawImage == null)
        {
            Debug.LogWarning("ImageExtensions.I18NImage: no image component found on gameObject: " + gameObject.name);
        }
        
        // 获取或添加I18N_Image组件
        I18N_Image i18nImage = gameObject.GetComponent<I18N_Image>();
        if(i18nImage == null)
        {
            i18nImage = gameObject.AddComponent<I18N_Image>();
        }
        
        // 设置图片ID
        i18nImage.imageId = imageId;
        // 更新图片
        i18nImage.ReloadImage();
        
        // The caller may get a component with nothing to draw into; the warning above is the only
        // signal.
        return i18nImage;
    }
    
    /// <summary>
    /// 为RawImage设置图片配置
    /// </summary>
    /// <param name="rawImage">目标RawImage组件</param>
    /// <param name="imageId">图片ID，例如：imageId_raw_1</param>
    /// <returns>添加的I18N_Image组件</returns>
    public static I18N_Image WithLocalizedRawImageAlt(this RawImage rawImage, string imageId)
    {
        // Behaves exactly like WithLocalizedRawImage, and the I18NImageRaw log tag is shared, so
        // the log does not show which variant ran.
        if(rawImage == null)
        {
            Debug.LogError("ImageExtensions.I18NImageRaw: rawImage is null");
            return null;
        }
        
        // 获取或添加I18N_Image组件
        I18N_Image i18nImage = rawImage.gameObject.GetComponent<I18N_Image>();
        if(i18nImage == null)
        {
            i18nImage = rawImage.gameObject.AddComponent<I18N_Image>();
        }
        
        // 设置图片ID
        i18nImage.imageId = imageId;
        // 更新图片
        i18nImage.ReloadImage();
        
        // Null is returned only when rawImage itself was null.
        return i18nImage;
    }
    
    /// <summary>
    /// 为任意GameObject添加图片配置
    /// 会自动检测GameObject上的Image、SpriteRenderer和RawImage组件
    /// </summary>
    /// <param name="gameObject">目标GameObject</param>
    /// <param name="imageId">图片ID，例如：imageId_ui_2</param>
    /// <returns>添加的I18N_Image组件</returns>
    public static I18N_Image WithLocalizedGameObjectAlt(this GameObject gameObject, string imageId)
    {
        // Same checks, steps and log text as WithLocalizedGameObject.
        if(gameObject == null)
        {
            Debug.LogError("ImageExtensions.I18NImage: gameObject is null");
            return null;
        }
        
        // 检查是否存在图片组件
        Image image = gameObject.GetComponent<Image>();
        SpriteRenderer spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
        RawImage rawImage = gameObject.GetComponent<RawImage>();
        
        // These three lookups feed only this warning; the I18N_Image makes its own lookups when it
        // loads.
        if(image == null && spriteRenderer == null && rawImage == null)
        {
            Debug.LogWarning("ImageExtensions.I18NImage: no image component found on gameObject: " + gameObject.name);
        }
        
        // 获取或添加I18N_Image组件
        I18N_Image i18nImage = gameObject.GetComponent<I18N_Image>();
        if(i18nImage == null)
        {
            i18nImage = gameObject.AddComponent<I18N_Image>();
        }
        
        // 设置图片ID
        i18nImage.imageId = imageId;
        // 更新图片
        i18nImage.ReloadImage();
        
        // An empty or null imageId is stored as given; ReloadImage then warns and changes nothing.
        return i18nImage;
    }
    
    /// <summary>
    /// 为RawImage设置图片配置
    /// </summary>
    /// <param name="rawImage">目标RawImage组件</param>
    /// <param name="imageId">图片ID，例如：imageId_raw_1</param>
    /// <returns>添加的I18N_Image组件</returns>
    public static I18N_Image WithLocalizedRawImageB(this RawImage rawImage, string imageId)
    {
        // Same body as WithLocalizedRawImage; the RawImage is drawn from the Texture2D loaded at
        // the resolved path.
        if(rawImage == null)
        {
            Debug.LogError("ImageExtensions.I18NImageRaw: rawImage is null");
            return null;
        }
        
        // 获取或添加I18N_Image组件
        I18N_Image i18nImage = rawImage.gameObject.GetComponent<I18N_Image>();
        if(i18nImage == null)
        {
            i18nImage = rawImage.gameObject.AddComponent<I18N_Image>();
        }
        
        // 设置图片ID
        i18nImage.imageId = imageId;
        // 更新图片
        i18nImage.ReloadImage();
        
        // Returns the I18N_Image that now holds the given imageId.
        return i18nImage;
    }
    
    /// <summary>
    /// 为任意GameObject添加图片配置
    /// 会自动检测GameObject上的Image、SpriteRenderer和RawImage组件
    /// </summary>
    /// <param name="gameObject">目标GameObject</param>
    /// <param name="imageId">图片ID，例如：imageId_ui_2</param>
    /// <returns>添加的I18N_Image组件</returns>
    public static I18N_Image WithLocalizedGameObjectWarn(this GameObject gameObject, string imageId)
    {
        // Warns under the same condition as the other GameObject variants, only when none of
        // Image, SpriteRenderer and RawImage is found, and then continues.
        if(gameObject == null)
        {
            Debug.LogError("ImageExtensions.I18NImage: gameObject is null");
            return null;
        }
        
        // 检查是否存在图片组件
        Image image = gameObject.GetComponent<Image>();
        SpriteRenderer spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
        RawImage rawImage = gameObject.GetComponent<RawImage>();
        
        if(image == null && spriteRenderer == null && rawImage == null)
        {
            Debug.LogWarning("ImageExtensions.I18NImage: no image component found on gameObject: " + gameObject.name);
        }
        
        // 获取或添加I18N_Image组件
        I18N_Image i18nImage = gameObject.GetComponent<I18N_Image>();
        if(i18nImage == null)
        {
            i18nImage = gameObject.AddComponent<I18N_Image>();
        }
        
        // 设置图片ID
        i18nImage.imageId = imageId;
        // 更新图片
        i18nImage.ReloadImage();
        
        // The component is returned whether or not the load succeeded; failures show only in the
        // log.
        return i18nImage;
    }
    
    /// <summary>
    /// 为Image设置图片配置
    /// </summary>
    /// <param name="image">目标Image组件</param>
    /// <param name="imageId">图片ID，例如：imageId_1</param>
    /// <returns>添加的I18N_Image组件</returns>
    public static I18N_Image WithLocalizedImageAlt(this Image image, string imageId)
    {
        // Same as WithLocalizedImage. An Image takes only the Sprite load, so a path that loads
        // only as a Texture2D leaves it unchanged with a warning.
        if(image == null)
        {
            Debug.LogError("ImageExtensions.I18NImage: image is null");
            return null;
        }
        
        // 获取或添加I18N_Image组件
        I18N_Image i18nImage = image.gameObject.GetComponent<I18N_Image>();
        if(i18nImage == null)
        {
            i18nImage = image.gameObject.AddComponent<I18N_Image>();
        }
        
        // 设置图片ID
        i18nImage.imageId = imageId;
        // 更新图片
        i18nImage.ReloadImage();
        
        return i18nImage;
    }
    
    /// <summary>
    /// 为SpriteRenderer设置图片配置
    /// </summary>
    /// <param name="spriteRenderer">目标SpriteRenderer组件</param>
    /// <param name="imageId">图片ID，例如：imageId_character_1</param>
    /// <returns>添加的I18N_Image组件</returns>
    public static I18N_Image WithLocalizedSprite(this SpriteRenderer spriteRenderer, string imageId)
    {
        // SpriteRenderer comes second in ReloadImage's order, so on an object that also has an
        // Image, the Image gets the Sprite and the renderer is left as it is.
        if(spriteRenderer == null)
        {
            Debug.LogError("ImageExtensions.I18NImageSprite: spriteRenderer is null");
            return null;
        }
        
        // 获取或添加I18N_Image组件
        I18N_Image i18nImage = spriteRenderer.gameObject.GetComponent<I18N_Image>();
        if(i18nImage == null)
        {
            i18nImage = spriteRenderer.gameObject.AddComponent<I18N_Image>();
        }
        
        // 设置图片ID
        i18nImage.imageId = imageId;
        // 更新图片
        i18nImage.ReloadImage();
        
        return i18nImage;
    }
    
    /// <summary>
    /// 为RawImage设置图片配置
    /// </summary>
    /// <param name="rawImage">目标RawImage组件</param>
    /// <param name="imageId">图片ID，例如：imageId_raw_1</param>
    /// <returns>添加的I18N_Image组件</returns>
    public static I18N_Image WithLocalizedRawImageC(this RawImage rawImage, string imageId)
    {
        // Another RawImage method with the same body; each copy must be edited on its own to
        // change behaviour.
        if(rawImage == null)
        {
            Debug.LogError("ImageExtensions.I18NImageRaw: rawImage is null");
            return null;
        }
        
        // 获取或添加I18N_Image组件
        I18N_Image i18nImage = rawImage.gameObject.GetComponent<I18N_Image>();
        if(i18nImage == null)
        {
            i18nImage = rawImage.gameObject.AddComponent<I18N_Image>();
        }
        
        // 设置图片ID
        i18nImage.imageId = imageId;
        // 更新图片
        i18nImage.ReloadImage();
        
        return i18nImage;
    }
    
    /// <summary>
    /// 为SpriteRenderer设置图片配置
    /// </summary>
    /// <param name="spriteRenderer">目标SpriteRenderer组件</param>
    /// <param name="imageId">图片ID，例如：imageId_character_1</param>
    /// <returns>添加的I18N_Image组件</returns>
    public static I18N_Image WithLocalizedSpriteAlt(this SpriteRenderer spriteRenderer, string imageId)
    {
        // Same as WithLocalizedSprite.
        if(spriteRenderer == null)
        {
            Debug.LogError("ImageExtensions.I18NImageSprite: spriteRenderer is null");
            return null;
        }
        
        // 获取或添加I18N_Image组件
        I18N_Image i18nImage = spriteRenderer.gameObject.GetComponent<I18N_Image>();
        if(i18nImage == null)
        {
            i18nImage = spriteRenderer.gameObject.AddComponent<I18N_Image>();
        }
        
        // 设置图片ID
        i18nImage.imageId = imageId;
        // 更新图片
        i18nImage.ReloadImage();
        
        return i18nImage;
    }
    
    /// <summary>
    /// 为任意GameObject添加图片配置
    /// 会自动检测GameObject上的Image、SpriteRenderer和RawImage组件
    /// </summary>
    /// <param name="gameObject">目标GameObject</param>
    /// <param name="imageId">图片ID，例如：imageId_ui_2</param>
    /// <returns>添加的I18N_Image组件</returns>
    public static I18N_Image WithLocalizedGameObjectSprite(this GameObject gameObject, string imageId)
    {
        // Neither requires nor prefers a SpriteRenderer; the target still follows ReloadImage's
        // Image, SpriteRenderer, RawImage order.
        if(gameObject == null)
        {
            Debug.LogError("ImageExtensions.I18NImage: gameObject is null");
            return null;
        }
        
        // 检查是否存在图片组件
        Image image = gameObject.GetComponent<Image>();
        SpriteRenderer spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
        RawImage rawImage = gameObject.GetComponent<RawImage>();
        
        if(image == null && spriteRenderer == null && rawImage == null)
        {
            Debug.LogWarning("ImageExtensions.I18NImage: no image component found on gameObject: " + gameObject.name);
        }
        
        // 获取或添加I18N_Image组件
        I18N_Image i18nImage = gameObject.GetComponent<I18N_Image>();
        if(i18nImage == null)
        {
            i18nImage = gameObject.AddComponent<I18N_Image>();
        }
        
        // 设置图片ID
        i18nImage.imageId = imageId;
        // 更新图片
        i18nImage.ReloadImage();
        
        return i18nImage;
    }
    
    /// <summary>
    /// 为Image设置图片配置
    /// </summary>
    /// <param name="image">目标Image组件</param>
    /// <param name="imageId">图片ID，例如：imageId_1</param>
    /// <returns>添加的I18N_Image组件</returns>
    public static I18N_Image WithLocalizedImageB(this Image image, string imageId)
    {
        // Same as WithLocalizedImage.
        if(image == null)
        {
            Debug.LogError("ImageExtensions.I18NImage: image is null");
            return null;
        }
        
        // 获取或添加I18N_Image组件
        I18N_Image i18nImage = image.gameObject.GetComponent<I18N_Image>();
        if(i18nImage == null)
        {
            i18nImage = image.gameObject.AddComponent<I18N_Image>();
        }
        
        // 设置图片ID
        i18nImage.imageId = imageId;
        // 更新图片
        i18nImage.ReloadImage();
        
        // Like every method here, returns null only for a null receiver and otherwise returns the
        // I18N_Image on that GameObject.
        return i18nImage;
    }
}
