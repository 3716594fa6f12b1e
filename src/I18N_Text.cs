/*
 * Puts localized text into whichever text component sits on this GameObject, checking
 * TextMeshProUGUI first, then TextMeshPro, then legacy UI Text. On Start a coroutine waits until
 * MainController.Instance, its i18N_Controller and a non-empty StringRepository all exist. It then
 * adds this component once to the controller's shared i18n_texts list and fills the text. When
 * `id` equals a particular table string, the text currently shown is passed through TranslateText
 * together with the GameObject; otherwise the text is replaced by GetTranslation(id). OnEnable
 * picks the TMP font for the current language, OnDestroy takes the component back out of the
 * shared list, and several public methods repeat the same fill logic.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[OPS.Obfuscator.Attribute.NotObfuscatedCause("Class: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
[OPS.Obfuscator.Attribute.NotObfuscatedCause("Namespace: Because of the global Namespace obfuscation settings.")]
[OPS.Obfuscator.Attribute.NotObfuscatedCause("Namespace: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
public class I18N_Text : MonoBehaviour
{
    /// <summary>
    /// Key passed to GetTranslation; as a public field on a MonoBehaviour, Unity serializes it, so
    /// it is normally set in the inspector. In UpdateText, a value equal to table string 114
    /// switches to translating the component's current text instead of looking up the key.
    /// </summary>
    [OPS.Obfuscator.Attribute.NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public string id;

    [OPS.Obfuscator.Attribute.NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
    void Start()
    {
        // Registration runs in a coroutine because the controller may not exist yet when Start
        // runs; calling UpdateText directly at this point would only log an error and leave the
        // text untouched.
        StartCoroutine(RegisterWhenReady());
    }

    [OPS.Obfuscator.Attribute.NotObfuscatedCause("Because the method might be a gui method.")]
    public void UpdateText()
    {
        // Both guards log and return before any text is touched, so a call made before the
        // controller is ready is a no-op apart from the log.
        if (MainController.Instance == null)
        {
            Debug.LogError(Strings.StringTable.GetString9330());
            return;
        }

        if (MainController.Instance.i18N_Controller == null)
        {
            Debug.LogError(Strings.StringTable.GetString9331());
            return;
        }

        try
        {
            // Only one component is written: each branch returns, so TextMeshProUGUI takes
            // priority over TextMeshPro, which takes priority over Text. If none of the three is
            // present, the method does nothing.
            var textMeshProUgui = GetComponent<TextMeshProUGUI>();
            if (textMeshProUgui != null)
            {
                // 检查是否已翻译，如果已翻译则跳过
                if (id == Strings.StringTable.GetString114())
                {
                    // The component's current text is both the input and the output here, so each
                    // call works on whatever the previous call left in the field.
                    textMeshProUgui.text = MainController.Instance.i18N_Controller.TranslateText(textMeshProUgui.text, gameObject);
                }
                else
                {
                    // This branch overwrites the text from `id` alone, regardless of what the
                    // component showed before.
                    textMeshProUgui.text = MainController.Instance.i18N_Controller.GetTranslation(id);
                }
                return;
            }

            var textMeshPro = GetComponent<TextMeshPro>();
            if (textMeshPro != null)
            {
                if (id == Strings.StringTable.GetString114())
                {
                    textMeshPro.text = MainController.Instance.i18N_Controller.TranslateText(textMeshPro.text, gameObject);
                }
                else
                {
                    textMeshPro.text = MainController.Instance.i18N_Controller.GetTranslation(id);
                }
                return;
            }

            var text = GetComponent<Text>();
            if (text != null)
            {
                if (id == Strings.StringTable.GetString114())
                {
                    text.text = MainController.Instance.i18N_Controller.TranslateText(text.text, gameObject);
                }
                else
                {
                    text.text = MainController.Instance.i18N_Controller.GetTranslation(id);
                }
                return;
            }
        }
        catch (System.Exception e)
        {
            // Any exception from GetComponent or the controller calls is caught and logged with
            // the GameObject name, message and stack trace, and it is not rethrown. The text keeps
            // whatever it held before the failing assignment.
            Debug.LogError(Strings.StringTable.GetString9332() + gameObject.name + Strings.StringTable.GetString6910() + e.Message + Strings.StringTable.GetString5330() + e.StackTrace);
        }
    }
    /// <summary>
    /// Polls once per frame for MainController.Instance and then its i18N_Controller. After that it
    /// waits in 0.1-second steps of scaled time, logging at each step, until StringRepository
    /// returns a non-null, non-empty collection. Because WaitForSeconds uses scaled time, that last
    /// wait does not advance while Time.timeScale is 0.
    /// </summary>
    private IEnumerator RegisterWhenReady()
    {
        // 等待 主控制器 和 翻译控制器 初始化
        while (MainController.Instance == null)
        {
            yield return null;
        }
        while (MainController.Instance.i18N_Controller == null)
        {
            yield return null;
        }
        while (StringRepository.GetStrings() == null || StringRepository.GetStrings().Count == 0)
        {
            Debug.Log(Strings.StringTable.GetString9297());
            yield return new WaitForSeconds(0.1f);
        }
        // A linear scan by reference keeps the same component from being added to i18n_texts
        // twice, even if this coroutine were started again.
        var contains = false;
        foreach (var i18NText in MainController.Instance.i18N_Controller.i18n_texts)
        {
            if (i18NText == this)
            {
                contains = true;
                break;
            }
        }
        
        if (!contains)
        {
            MainController.Instance.i18N_Controller.i18n_texts.Add(this);
        }
        // The first fill happens only after every readiness condition above has held and the
        // component is registered.
        UpdateText();
    }

    [OPS.Obfuscator.Attribute.NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
    private void OnEnable()
    {
        // Unity calls OnEnable before Start on first activation, so on that first call the
        // controller may still be missing and the fonts are left as they are. The method runs
        // again every time the object is re-enabled.
        if (MainController.Instance == null || MainController.Instance.i18N_Controller == null)
        {
            return;
        }
        var textMeshProUgui = GetComponent<TextMeshProUGUI>();
        if (textMeshProUgui != null)
        {
            // Language.Korean selects koreanFont and every other language selects normalFont; the
            // inequality test skips assigning a font that is already set. Only TMP components are
            // handled, so the font of a legacy Text is never changed.
            if (MainController.Instance.i18N_Controller.language == Language.Korean)
            {
                if (textMeshProUgui.font != MainController.Instance.i18N_Controller.koreanFont)
                {
                    textMeshProUgui.font = MainController.Instance.i18N_Controller.koreanFont;
                }
            }
            else
            {
                if (textMeshProUgui.font != MainController.Instance.i18N_Controller.normalFont)
                {
                    textMeshProUgui.font = MainController.Instance.i18N_Controller.normalFont;
                }
            }
        }

        // Unlike UpdateText, this second check has no early return, so both TMP component types
        // are processed if both are present.
        var textMeshPro = GetComponent<TextMeshPro>();
        if (textMeshPro != null)
        {
            if (MainController.Instance.i18N_Controller.language == Language.Korean)
            {
                if (textMeshPro.font != MainController.Instance.i18N_Controller.koreanFont)
                {
                    textMeshPro.font = MainController.Instance.i18N_Controller.koreanFont;
                }
            }
            else
            {
                if (textMeshPro.font != MainController.Instance.i18N_Controller.normalFont)
                {
                    textMeshPro.font = MainController.Instance.i18N_Controller.normalFont;
                }
            }
        }
    }
    /// <summary>
    /// Logs the controller and then runs UpdateText. MainController.Instance must be non-null
    /// before the call, because the log line dereferences it before UpdateText's guards run.
    /// </summary>
    public void DebugRefresh()
    {
        Debug.Log(MainController.Instance.i18N_Controller);
        UpdateText();
    }

    /// <summary>
    /// Follows the same fill logic as UpdateText, but compares `id` with table strings 9300, 9301
    /// and 9302 depending on the component type. The branch taken therefore depends on those
    /// entries rather than on entry 114.
    /// </summary>
    public void ApplyTranslatedText()
    {
        if (MainController.Instance == null)
        {
            Debug.LogError(Strings.StringTable.GetString9298());
            return;
        }

        if (MainController.Instance.i18N_Controller == null)
        {
            Debug.LogError(Strings.StringTable.GetString9299());
            return;
        }

        try
        {
            var textMeshProUgui = GetComponent<TextMeshProUGUI>();
            if (textMeshProUgui != null)
            {
                if (id == Strings.StringTable.GetString9300())
                {
                    textMeshProUgui.text = MainController.Instance.i18N_Controller.TranslateText(textMeshProUgui.text, gameObject);
                }
                else
                {
                    textMeshProUgui.text = MainController.Instance.i18N_Controller.GetTranslation(id);
                }
                return;
            }

            var textMeshPro = GetComponent<TextMeshPro>();
            if (textMeshPro != null)
            {
                if (id == Strings.StringTable.GetString9301())
                {
                    textMeshPro.text = MainController.Instance.i18N_Controller.TranslateText(textMeshPro.text, gameObject);
                }
                else
                {
                    textMeshPro.text = MainController.Instance.i18N_Controller.GetTranslation(id);
                }
                return;
            }

            var text = GetComponent<Text>();
            if (text != null)
            {
                if (id == Strings.StringTable.GetString9302())
                {
                    text.text = MainController.Instance.i18N_Controller.TranslateText(text.text, gameObject);
                }
                else
                {
                    text.text = MainController.Instance.i18N_Controller.GetTranslation(id);
                }
                return;
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError(Strings.StringTable.GetString9303() + gameObject.name + Strings.StringTable.GetString9304() + e.Message + Strings.StringTable.GetString9305() + e.StackTrace);
        }
    }

    /// <summary>
    /// Same structure as ApplyTranslatedText, comparing `id` with table strings 9308 to 9310 and
    /// using its own error strings.
    /// </summary>
    public void ReapplyTranslatedText()
    {
        if (MainController.Instance == null)
        {
            Debug.LogError(Strings.StringTable.GetString9306());
            return;
        }

        if (MainController.Instance.i18N_Controller == null)
        {
            Debug.LogError(Strings.StringTable.GetString9307());
            return;
        }

        try
        {
            var textMeshProUgui = GetComponent<TextMeshProUGUI>();
            if (textMeshProUgui != null)
            {
                if (id == Strings.StringTable.GetString9308())
                {
                    textMeshProUgui.text = MainController.Instance.i18N_Controller.TranslateText(textMeshProUgui.text, gameObject);
                }
                else
                {
                    textMeshProUgui.text = MainController.Instance.i18N_Controller.GetTranslation(id);
                }
                return;
            }

            var textMeshPro = GetComponent<TextMeshPro>();
            if (textMeshPro != null)
            {
                if (id == Strings.StringTable.GetString9309())
                {
                    textMeshPro.text = MainController.Instance.i18N_Controller.TranslateText(textMeshPro.text, gameObject);
                }
                else
                {
                    textMeshPro.text = MainController.Instance.i18N_Controller.GetTranslation(id);
                }
                return;
            }

            var text = GetComponent<Text>();
            if (text != null)
            {
                if (id == Strings.StringTable.GetString9310())
                {
                    text.text = MainController.Instance.i18N_Controller.TranslateText(text.text, gameObject);
                }
                else
                {
                    text.text = MainController.Instance.i18N_Controller.GetTranslation(id);
                }
                return;
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError(Strings.StringTable.GetString9311() + gameObject.name + Strings.StringTable.GetString9312() + e.Message + Strings.StringTable.GetString9313() + e.StackTrace);
        }
    }

    /// <summary>
    /// Identical to DebugRefresh; the same precondition that MainController.Instance is non-null
    /// applies.
    /// </summary>
    public void ForceTextUpdate()
    {
        Debug.Log(MainController.Instance.i18N_Controller);
        UpdateText();
    }

    /// <summary>
    /// Identical to DebugRefresh; the same precondition that MainController.Instance is non-null
    /// applies.
    /// </summary>
    public void RefreshTextNow()
    {
        Debug.Log(MainController.Instance.i18N_Controller);
        UpdateText();
    }

    /// <summary>
    /// Same structure as ApplyTranslatedText, comparing `id` with table strings 9316 to 9318.
    /// </summary>
    public void RefreshTranslatedText()
    {
        if (MainController.Instance == null)
        {
            Debug.LogError(Strings.StringTable.GetString9314());
            return;
        }

        if (MainController.Instance.i18N_Controller == null)
        {
            Debug.LogError(Strings.StringTable.GetString9315());
            return;
        }

        try
        {
            var textMeshProUgui = GetComponent<TextMeshProUGUI>();
            if (textMeshProUgui != null)
            {
                if (id == Strings.StringTable.GetString9316())
                {
                    textMeshProUgui.text = MainController.Instance.i18N_Controller.TranslateText(textMeshProUgui.text, gameObject);
                }
                else
                {
                    textMeshProUgui.text = MainController.Instance.i18N_Controller.GetTranslation(id);
                }
                return;
            }

            var textMeshPro = GetComponent<TextMeshPro>();
            if (textMeshPro != null)
            {
                if (id == Strings.StringTable.GetString9317())
                {
                    textMeshPro.text = MainController.Instance.i18N_Controller.TranslateText(textMeshPro.text, gameObject);
                }
                else
                {
                    textMeshPro.text = MainController.Instance.i18N_Controller.GetTranslation(id);
                }
                return;
            }

            var text = GetComponent<Text>();
            if (text != null)
            {
                if (id == Strings.StringTable.GetString9318())
                {
                    text.text = MainController.Instance.i18N_Controller.TranslateText(text.text, gameObject);
                }
                else
                {
                    text.text = MainController.Instance.i18N_Controller.GetTranslation(id);
                }
                return;
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError(Strings.StringTable.GetString9319() + gameObject.name + Strings.StringTable.GetString9320() + e.Message + Strings.StringTable.GetString9321() + e.StackTrace);
        }
    }

    /// <summary>
    /// Same structure as ApplyTranslatedText, comparing `id` with table strings 9324 to 9326.
    /// </summary>
    public void RefreshTranslation()
    {
        if (MainController.Instance == null)
        {
            Debug.LogError(Strings.StringTable.GetString9322());
            return;
        }

        if (MainController.Instance.i18N_Controller == null)
        {
            Debug.LogError(Strings.StringTable.GetString9323());
            return;
        }

        try
        {
            var textMeshProUgui = GetComponent<TextMeshProUGUI>();
            if (textMeshProUgui != null)
            {
                if (id == Strings.StringTable.GetString9324())
                {
                    textMeshProUgui.text = MainController.Instance.i18N_Controller.TranslateText(textMeshProUgui.text, gameObject);
                }
                else
                {
                    textMeshProUgui.text = MainController.Instance.i18N_Controller.GetTranslation(id);
                }
                return;
            }

            var textMeshPro = GetComponent<TextMeshPro>();
            if (textMeshPro != null)
            {
                if (id == Strings.StringTable.GetString9325())
                {
                    textMeshPro.text = MainController.Instance.i18N_Controller.TranslateText(textMeshPro.text, gameObject);
                }
                else
                {
                    textMeshPro.text = MainController.Instance.i18N_Controller.GetTranslation(id);
                }
                return;
            }

            var text = GetComponent<Text>();
            if (text != null)
            {
                if (id == Strings.StringTable.GetString9326())
                {
                    text.text = MainController.Instance.i18N_Controller.TranslateText(text.text, gameObject);
                }
                else
                {
                    text.text = MainController.Instance.i18N_Controller.GetTranslation(id);
                }
                return;
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError(Strings.StringTable.GetString9327() + gameObject.name + Strings.StringTable.GetString9328() + e.Message + Strings.StringTable.GetString9329() + e.StackTrace);
        }
    }

    [OPS.Obfuscator.Attribute.NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
    private void OnDestroy()
    {
        // If the controller no longer exists when this object is destroyed, nothing is removed and
        // the entry stays in i18n_texts.
        if (MainController.Instance != null && MainController.Instance.i18N_Controller != null)
        {
            if (MainController.Instance.i18N_Controller.i18n_texts.Contains(this))
            {
                MainController.Instance.i18N_Controller.i18n_texts.Remove(this);
            }
        }
    }
}
