/*
 * Keeps one image element showing the picture that the i18N_Controller maps to imageId. On Start
 * it caches whichever of Image, SpriteRenderer and RawImage sit on the same GameObject. If imageId
 * is set, a coroutine then waits for MainController, its i18N_Controller and a non-empty
 * EntryRepository table set, adds this component to the controller's i18n_images, and loads the
 * picture once. Loading asks the controller for a Resources path, loads that path as both Sprite
 * and Texture2D, and assigns the result to the first usable target. ReloadImage,
 * LoadLocalizedImage and ApplyLocalizedSprite run the same steps, and both refresh methods forward
 * to ReloadImage.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using OPS.Obfuscator.Attribute;

[NotObfuscatedCauseAttribute("Namespace: Because of the global Namespace obfuscation settings.")]
[NotObfuscatedCauseAttribute("Class: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
[NotObfuscatedCauseAttribute("Namespace: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
public class I18N_Image : MonoBehaviour
{
    [NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public string imageId; // 图片ID
    
    /// <summary>
    /// GetComponentReferences fills the three targets together, and the load methods read them in
    /// the order Image, SpriteRenderer, RawImage; any of them is null when the GameObject lacks
    /// that component.
    /// </summary>
    private Image targetImage; // 目标Image组件
    private SpriteRenderer spriteRenderer; // 2D精灵渲染器
    private RawImage rawImage; // RawImage组件
    
    [NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
    void Start()
    {
        Debug.Log("I18N_Image.Start: imageId=" + imageId + ", gameObject=" + gameObject.name);
        // References are fetched before the imageId check, so they are cached even when no
        // coroutine runs.
        GetComponentReferences();
        
        // 延迟执行，确保MainController和i18N_Controller已经初始化
        if (!string.IsNullOrEmpty(imageId))
        {
            // The coroutine runs on this MonoBehaviour, so deactivating the GameObject or
            // destroying the component stops it before it registers or loads.
            StartCoroutine(DelayedUpdateImage());
        }
    }
    
    /// <summary>
    /// 延迟更新图片，确保MainController、i18N_Controller和配置表已经初始化
    /// </summary>
    IEnumerator DelayedUpdateImage()
    {
        Debug.Log("I18N_Image.DelayedUpdateImage: 开始延迟更新图片，imageId=" + imageId);
        
        // 等待MainController初始化
        while (MainController.Instance == null)
        {
            // Yielding null resumes on the next frame, so the first two waits poll once per frame
            // with no time limit.
            yield return null;
        }
        
        // 等待i18N_Controller初始化
        while (MainController.Instance.i18N_Controller == null)
        {
            // This is checked only after Instance is non-null, so reading i18N_Controller here
            // cannot hit a null Instance.
            yield return null;
        }
        
        // 等待配置表加载完成
        while (EntryRepository.GetTables() == null || EntryRepository.GetTables().Count == 0)
        {
            // Polls every 0.1 seconds; while GetTables returns null or an empty collection the
            // loop keeps going, and the component is neither registered nor loaded.
            yield return new WaitForSeconds(0.1f);
        }
        
        // Registration happens only here, after all three waits, so the i18N_Controller reaches
        // only components that got this far; no check is made for this instance already being in
        // the list.
        Debug.Log("I18N_Image.DelayedUpdateImage: 配置表已加载完成，添加到列表并更新图片，imageId=" + imageId);
        
        // 添加到图片列表
        MainController.Instance.i18N_Controller.i18n_images.Add(this);
        
        // 更新图片
        ReloadImage();
    }
    
    /// <summary>
    /// 更新图片
    /// </summary>
    public void ReloadImage()
    {
        // Returns before touching components or the controller, so an empty id leaves the current
        // picture in place.
        if(string.IsNullOrEmpty(imageId))
        {
            Debug.LogWarning("I18N_Image.UpdateImage: imageId为空，无法更新图片，gameObject=" + gameObject.name);
            return;
        }
        
        Debug.Log("I18N_Image.UpdateImage: 开始更新图片，imageId=" + imageId + ", isPlaying=" + Application.isPlaying);
        
        // 确保获取组件引用
        if (targetImage == null && spriteRenderer == null && rawImage == null)
        {
            // References are refetched only when all three are null; if one was found earlier, a
            // component added to the GameObject later is not picked up.
            GetComponentReferences();
        }
        
        // 获取图片路径
        string imagePath = "";
        // Without MainController or its i18N_Controller the path stays empty, and the method stops
        // at the empty-path check below with the picture unchanged.
        if (MainController.Instance != null && MainController.Instance.i18N_Controller != null)
        {
            imagePath = MainController.Instance.i18N_Controller.GetImagePath(imageId);
        }
        
        Debug.Log("I18N_Image.UpdateImage: 获取到图片路径=[" + imagePath + "]");
        
        // 验证图片路径
        if (string.IsNullOrEmpty(imagePath))
        {
            Debug.LogWarning("I18N_Image.UpdateImage: 图片路径为空，imageId=" + imageId);
            return;
        }
        
        // 加载图片资源
        Sprite imageSprite = Resources.Load<Sprite>(imagePath);
        // The same path is loaded as both types because Image and SpriteRenderer take a Sprite
        // while RawImage takes a Texture2D; the error is logged only when both loads return null.
        Texture2D imageTexture = Resources.Load<Texture2D>(imagePath);
        if (imageSprite == null && imageTexture == null)
        {
            Debug.LogError("I18N_Image.UpdateImage: 无法加载图片资源，path=" + imagePath);
            return;
        }
        
        // 更新图片显示
        if (targetImage != null && imageSprite != null)
        {
            // Only one target is set, chosen in the order Image, SpriteRenderer, RawImage. For
            // example, on a GameObject holding only an Image, a path that loads as a Texture2D but
            // not as a Sprite passes the check above, skips every branch and ends at the final
            // warning.
            targetImage.sprite = imageSprite;
            Debug.Log("I18N_Image.UpdateImage: 已更新Image组件图片");
        }
        else if (spriteRenderer != null && imageSprite != null)
        {
            spriteRenderer.sprite = imageSprite;
            Debug.Log("I18N_Image.UpdateImage: 已更新SpriteRenderer组件图片");
        }
        else if (rawImage != null && imageTexture != null)
        {
            // Reached only when neither an Image nor a SpriteRenderer could take a Sprite, such as
            // on an object that has just a RawImage.
            rawImage.texture = imageTexture;
            Debug.Log("I18N_Image.UpdateImage: 已更新RawImage组件图片");
        }
        else
        {
            Debug.LogWarning("I18N_Image.UpdateImage: 没有找到可用的图片组件或图片资源为空，gameObject=" + gameObject.name);
        }
    }
    
    /// <summary>
    /// 加载本地化图片
    /// </summary>
    public void LoadLocalizedImage()
    {
        // 验证imageId不能为空
        if (string.IsNullOrEmpty(imageId))
        {
            // Same steps and branch order as ReloadImage; its log lines carry the
            // UpdateImageImmediate tag, so search logs by that name.
            Debug.LogWarning("I18N_Image.UpdateImageImmediate: imageId为空，无法更新图片，gameObject=" + gameObject.name);
            return;
        }
        
        Debug.Log("I18N_Image.UpdateImageImmediate: 立即更新图片，imageId=" + imageId + ", isPlaying=" + Application.isPlaying);
        
        // 确保获取组件引用
        if (targetImage == null && spriteRenderer == null && rawImage == null)
        {
            GetComponentReferences();
        }
        
        // 获取图片路径
        string imagePath = "";
        if (MainController.Instance != null && MainController.Instance.i18N_Controller != null)
        {
            imagePath = MainController.Instance.i18N_Controller.GetImagePath(imageId);
        }
        
        Debug.Log("I18N_Image.UpdateImageImmediate: 获取到图片路径=[" + imagePath + "]");
        
        // 验证图片路径
        if (string.IsNullOrEmpty(imagePath))
        {
            Debug.LogWarning("I18N_Image.UpdateImageImmediate: 图片路径为空，imageId=" + imageId);
            return;
        }
        
        // 加载图片资源
        Sprite imageSprite = Resources.Load<Sprite>(imagePath);
        Texture2D imageTexture = Resources.Load<Texture2D>(imagePath);
        if (imageSprite == null && imageTexture == null)
        {
            Debug.LogError("I18N_Image.UpdateImageImmediate: 无法加载图片资源，path=" + imagePath);
            return;
        }
        
        // 更新图片显示
        if (targetImage != null && imageSprite != null)
        {
            targetImage.sprite = imageSprite;
            Debug.Log("I18N_Image.UpdateImageImmediate: 已更新Image组件图片");
        }
        else if (spriteRenderer != null && imageSprite != null)
        {
            spriteRenderer.sprite = imageSprite;
            Debug.Log("I18N_Image.UpdateImageImmediate: 已更新SpriteRenderer组件图片");
        }
        else if (rawImage != null && imageTexture != null)
        {
            rawImage.texture = imageTexture;
            Debug.Log("I18N_Image.UpdateImageImmediate: 已更新RawImage组件图片");
        }
        else
        {
            Debug.LogWarning("I18N_Image.UpdateImageImmediate: 没有找到可用的图片组件或图片资源为空，gameObject=" + gameObject.name);
        }
    }
    
    /// <summary>
    /// 获取组件引用
    /// </summary>
    private void GetComponentReferences()
    {
        // GetComponent returns null for a missing type, so each field records on its own whether
        // that target exists; all three are overwritten on every call.
        targetImage = GetComponent<Image>();
        spriteRenderer = GetComponent<SpriteRenderer>();
        rawImage = GetComponent<RawImage>();
    }
    
    /// <summary>
    /// 应用本地化图片
    /// </summary>
    public void ApplyLocalizedSprite()
    {
        if (string.IsNullOrEmpty(imageId))
        {
            // Runs the same sequence as ReloadImage, including the RawImage texture branch, with
            // log lines tagged ApplyLocalizedSprite.
            Debug.LogWarning("I18N_Image.ApplyLocalizedSprite: imageId为空，无法更新图片，gameObject=" + gameObject.name);
            return;
        }
        
        Debug.Log("I18N_Image.ApplyLocalizedSprite: 开始更新图片，imageId=" + imageId + ", isPlaying=" + Application.isPlaying);
        
        // 确保获取组件引用
        if (targetImage == null && spriteRenderer == null && rawImage == null)
        {
            GetComponentReferences();
        }
        
        // 获取图片路径
        string imagePath = "";
        if (MainController.Instance != null && MainController.Instance.i18N_Controller != null)
        {
            imagePath = MainController.Instance.i18N_Controller.GetImagePath(imageId);
        }
        
        Debug.Log("I18N_Image.ApplyLocalizedSprite: 获取到图片路径=[" + imagePath + "]");
        
        // 验证图片路径
        if (string.IsNullOrEmpty(imagePath))
        {
            Debug.LogWarning("I18N_Image.ApplyLocalizedSprite: 图片路径为空，imageId=" + imageId);
            return;
        }
        
        // 加载图片资源
        Sprite imageSprite = Resources.Load<Sprite>(imagePath);
        Texture2D imageTexture = Resources.Load<Texture2D>(imagePath);
        if (imageSprite == null && imageTexture == null)
        {
            Debug.LogError("I18N_Image.ApplyLocalizedSprite: 无法加载图片资源，path=" + imagePath);
            return;
        }
        
        // 更新图片显示
        if (targetImage != null && imageSprite != null)
        {
            targetImage.sprite = imageSprite;
            Debug.Log("I18N_Image.ApplyLocalizedSprite: 已更新Image组件图片");
        }
        else if (spriteRenderer != null && imageSprite != null)
        {
            spriteRenderer.sprite = imageSprite;
            Debug.Log("I18N_Image.ApplyLocalizedSprite: 已更新SpriteRenderer组件图片");
        }
        else if (rawImage != null && imageTexture != null)
        {
            rawImage.texture = imageTexture;
            Debug.Log("I18N_Image.ApplyLocalizedSprite: 已更新RawImage组件图片");
        }
        else
        {
            Debug.LogWarning("I18N_Image.ApplyLocalizedSprite: 没有找到可用的图片组件或图片资源为空，gameObject=" + gameObject.name);
        }
    }
    
    /// <summary>
    /// 刷新图片
    /// </summary>
    public void RefreshImage()
    {
        // Only forwards, so any change to loading behaviour belongs in ReloadImage.
        ReloadImage();
    }
    
    /// <summary>
    /// 刷新图片
    /// </summary>
    public void RefreshImageAgain()
    {
        // Same as RefreshImage; neither method registers the component with the i18N_Controller
        // again.
        ReloadImage();
    }
}
