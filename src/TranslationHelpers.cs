/*
 * Static helpers for image localization. They reload each registered I18N_Image in the
 * controller's i18n_images, query or list keys in EntryRepository, attach or reuse an I18N_Image
 * carrying an imageId, build UI children with an Image, and load a Sprite or Texture2D from
 * Resources through the controller's GetImagePath. Many methods share a body under different names
 * and differ at most in the table string used for a log message or object name. Methods that need
 * the controller log a warning and return null or do nothing when MainController.Instance or its
 * i18N_Controller is missing. Key queries return false or an empty list while the repository is
 * empty.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

// 安全 的 工具 类
[OPS.Obfuscator.Attribute.NotObfuscatedCause("Namespace: Because of the global Namespace obfuscation settings.")]
public static class TranslationHelpers
{
    #region 图片 翻译 相关 方法

    // 应用 图片 翻译
    public static void RefreshAllImages()
    {
        if (MainController.Instance == null || MainController.Instance.i18N_Controller == null)
        {
            Debug.LogWarning(Strings.StringTable.GetString9284());
            return;
        }
        
        // Unity's overloaded null check also skips entries whose components have been destroyed
        // but are still in the list.
        foreach (var imageDoo in MainController.Instance.i18N_Controller.i18n_images)
        {
            if (imageDoo != null)
            {
                imageDoo.ReloadImage();
            }
        }
    }

    // 检查 某个 图片 是否 有 翻译
    public static bool HasTranslation(string imageId)
    {
        // The empty-repository case returns false with a warning before any lookup, so false means
        // either that nothing is loaded yet or that the key is absent.
        if (EntryRepository.GetCount() == 0)
        {
            Debug.LogWarning(Strings.StringTable.GetString9285());
            return false;
        }
        return EntryRepository.HasKey(imageId);
    }

    // 应用 图片 翻译  为 了 避免 命名 冲突
    public static void ReapplyAllImages()
    {
        if (MainController.Instance == null || MainController.Instance.i18N_Controller == null)
        {
            Debug.LogWarning(Strings.StringTable.GetString9286());
            return;
        }

        foreach (var imageDoo in MainController.Instance.i18N_Controller.i18n_images)
        {
            if (imageDoo != null)
            {
                imageDoo.ReloadImage();
            }
        }
    }

    // 检查 某个 图片 是否 有 翻译 是  为了 避免 命名 冲突
    public static bool HasTranslationEntry(string imageId)
    {
        if (EntryRepository.GetCount() == 0)
        {
            Debug.LogWarning(Strings.StringTable.GetString9287());
            return false;
        }
        return EntryRepository.HasKey(imageId);
    }

    // 检查 某个 图片 是否 有 翻译 是  为了 避免 命名 冲突
    public static bool HasTranslationValue(string imageId)
    {
        if (EntryRepository.GetCount() == 0)
        {
            Debug.LogWarning(Strings.StringTable.GetString9288());
            return false;
        }
        return EntryRepository.HasKey(imageId);
    }

    // 为 游戏对象 添加 图片 翻译 组件
    public static I18N_Image AttachImageComponent(GameObject gameObject, string imageId)
    {
        // Reuses an existing I18N_Image so repeated calls never stack duplicates; imageId is
        // overwritten on each call. ReloadImage is not called here.
        var i18nImage = gameObject.GetComponent<I18N_Image>();
        if (i18nImage == null)
        {
            i18nImage = gameObject.AddComponent<I18N_Image>();
        }
        
        i18nImage.imageId = imageId;
        return i18nImage;
    }

    // 创建 带 图片 翻译 的 UI 元素
    public static GameObject CreateImageObject(Transform parent, string imageId, Vector4 rect)
    {
        // The object's name is the table prefix followed by imageId. SetParent with
        // worldPositionStays false keeps local values instead of preserving the world position, so
        // the rect values below are relative to the parent.
        var go = new GameObject(Strings.StringTable.GetString9289() + imageId);
        go.transform.SetParent(parent, false);
        
        var rectTransform = go.AddComponent<RectTransform>();
        // `rect` packs position and size: x and y become anchoredPosition, z and w become
        // sizeDelta. For example, (10, -20, 100, 50) gives an element 10 right of and 20 below its
        // anchor, 100 wide and 50 tall.
        rectTransform.anchoredPosition = new Vector2(rect.x, rect.y);
        rectTransform.sizeDelta = new Vector2(rect.z, rect.w);
        
        go.AddComponent<CanvasRenderer>();
        // The Image is created without a sprite; the CanvasRenderer lets it draw under a Canvas.
        go.AddComponent<Image>();
        
        // The returned component is not used; the caller receives the GameObject.
        var i18nImage = TranslationHelpers.AttachImageComponent(go, imageId);
        return go;
    }


    // 添加 图片 翻译 组件  为了 避免 命名 冲突
    public static I18N_Image GetOrAddImage(GameObject gameObject, string imageId)
    {
        var i18nImage = gameObject.GetComponent<I18N_Image>();
        if (i18nImage == null)
        {
            i18nImage = gameObject.AddComponent<I18N_Image>();
        }
        
        i18nImage.imageId = imageId;
        return i18nImage;
    }

    // 获取 所有 可 翻译 的 图片 ID 列表
    public static List<string> GetTranslationKeys()
    {
        if (EntryRepository.GetCount() == 0)
        {
            Debug.LogWarning(Strings.StringTable.GetString9290());
            return new List<string>();
        }
        
        // A new list is built from the keys, so callers can change it without altering the
        // repository's entries.
        return new List<string>(EntryRepository.GetEntries().Keys);
    }

    // 获取 翻译后 的 图片 精灵  为了 避免 命名 冲突
    public static Sprite LoadSpriteByKey(string imageId)
    {
        if (MainController.Instance == null || MainController.Instance.i18N_Controller == null)
        {
            Debug.LogWarning(Strings.StringTable.GetString9286());
            return null;
        }

        // A null or empty path logs a warning and returns null. Otherwise Resources.Load looks the
        // path up relative to a Resources folder and returns null when no Sprite exists there.
        var path = MainController.Instance.i18N_Controller.GetImagePath(imageId);
        if (string.IsNullOrEmpty(path))
        {
            Debug.LogWarning(Strings.StringTable.GetString2576() + imageId + Strings.StringTable.GetString9233());
            return null;
        }

        return Resources.Load<Sprite>(path);
    }

    // 创建 带 图片 翻译 的 UI 元素  为了 避免 命名 冲突
    public static GameObject CreateImageChild(Transform parent, string imageId, Vector4 rect)
    {
        var go = new GameObject(Strings.StringTable.GetString9291() + imageId);
        go.transform.SetParent(parent, false);
        
        var rectTransform = go.AddComponent<RectTransform>();
        rectTransform.anchoredPosition = new Vector2(rect.x, rect.y);
        rectTransform.sizeDelta = new Vector2(rect.z, rect.w);
        
        go.AddComponent<CanvasRenderer>();
        go.AddComponent<Image>();
        
        var i18nImage = TranslationHelpers.AttachImageComponent(go, imageId);
        return go;
    }

    // 获取 所有 可 翻译 的 图片 ID 列表  为了 避免 命名 冲突
    public static List<string> GetAllTranslationKeys()
    {
        if (EntryRepository.GetCount() == 0)
        {
            Debug.LogWarning(Strings.StringTable.GetString9292());
            return new List<string>();
        }
        
        return new List<string>(EntryRepository.GetEntries().Keys);
    }

    // 检查 某个 图片 是否 有 翻译  为了 避免 命名 冲突
    public static bool ContainsTranslationKey(string imageId)
    {
        if (EntryRepository.GetCount() == 0)
        {
            Debug.LogWarning(Strings.StringTable.GetString9290());
            return false;
        }
        return EntryRepository.HasKey(imageId);
    }

    // 创建 带 图片 翻译 的 UI 元素  为了 避免 命名 冲突
    public static GameObject CreateImageNode(Transform parent, string imageId, Vector4 rect)
    {
        var go = new GameObject(Strings.StringTable.GetString9293() + imageId);
        go.transform.SetParent(parent, false);
        
        var rectTransform = go.AddComponent<RectTransform>();
        rectTransform.anchoredPosition = new Vector2(rect.x, rect.y);
        rectTransform.sizeDelta = new Vector2(rect.z, rect.w);
        
        go.AddComponent<CanvasRenderer>();
        go.AddComponent<Image>();
        
        var i18nImage = TranslationHelpers.AttachImageComponent(go, imageId);
        return go;
    }

    // 获取 翻译后 的 贴图  为了 避免 命名 冲突
    public static Texture2D LoadTexture(string imageId)
    {
        if (MainController.Instance == null || MainController.Instance.i18N_Controller == null)
        {
            Debug.LogWarning(Strings.StringTable.GetString9286());
            return null;
        }

        var path = MainController.Instance.i18N_Controller.GetImagePath(imageId);
        if (string.IsNullOrEmpty(path))
        {
            Debug.LogWarning(Strings.StringTable.GetString2576() + imageId + Strings.StringTable.GetString9233());
            return null;
        }

        // Same path lookup as LoadSpriteByKey, but loads the asset as a Texture2D.
        return Resources.Load<Texture2D>(path);
    }

    #endregion

    /// <summary>
    /// Same steps as LoadSpriteByKey, logging its own table strings on failure.
    /// </summary>
    public static Sprite LoadSpriteAsset(string imageId)
    {
        if (MainController.Instance == null || MainController.Instance.i18N_Controller == null)
        {
            Debug.LogWarning(Strings.StringTable.GetString9294());
            return null;
        }

        var path = MainController.Instance.i18N_Controller.GetImagePath(imageId);
        if (string.IsNullOrEmpty(path))
        {
            Debug.LogWarning(Strings.StringTable.GetString9295() + imageId + Strings.StringTable.GetString9296());
            return null;
        }

        return Resources.Load<Sprite>(path);
    }
}
