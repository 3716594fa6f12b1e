/*
 * Maps string keys to per-language text and image paths, and switches fonts and refreshes
 * registered UI when the language changes. Lookup tables are filled lazily from StringRepository
 * and EntryRepository on first use, and each table is kept once a non-empty load succeeds. Every
 * lookup reads the shared language field when it is called, so results follow whatever language is
 * set at that moment. ResetLanguageState loads the strings, forces English, refreshes the
 * registered components, then hands the operating-system language to the settings dropdown through
 * DetectSystemLanguage. ChangeLanguage applies a chosen language by swapping fonts, updating the
 * registered texts and images, and rebuilding dependent panels.
 */
using System;
using System.Collections.Generic;
using Strings;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class I18N_Controller : MonoBehaviour
{
    /// <summary>
    /// Current language, read at call time by Translate, TryTranslate, GetImagePath, FindKeyByText
    /// and ApplyFontToGameObject. Assigning it directly changes later lookups but does not redraw
    /// text that is already shown.
    /// </summary>
    public Language language;

    /// <summary>
    /// Components that ChangeLanguage and ResetLanguageState walk through; ChangeLanguage skips
    /// null entries.
    /// </summary>
    public List<I18N_Text> i18n_texts = new List<I18N_Text>();
    public List<I18N_Image> i18n_images = new List<I18N_Image>();

    /// <summary>
    /// koreanFont is used only when the language is Korean; normalFont covers every other language.
    /// ChangeLanguage and ResetLanguageState stop early unless both are assigned.
    /// </summary>
    public TMP_FontAsset koreanFont;
    public TMP_FontAsset normalFont;

    /// <summary>
    /// translationDict is keyed by each row's Target. reverseTranslationDict is keyed by the row's
    /// Simplified Chinese text and serves TryTranslate. For duplicate keys, the first row loaded
    /// wins.
    /// </summary>
    private Dictionary<string, LocalizedString> translationDict = new Dictionary<string, LocalizedString>();
    private Dictionary<string, LocalizedEntry> imagePathDict = new Dictionary<string, LocalizedEntry>();
    private Dictionary<string, LocalizedString> reverseTranslationDict = new Dictionary<string, LocalizedString>();

    /// <summary>
    /// These are set only after a non-empty load. A null or empty repository result leaves them
    /// false, so the next lookup tries to load again.
    /// </summary>
    private bool imagePathsLoaded = false;
    private bool translationsLoaded = false;
    /// <summary>
    /// The language and the settings value, stored as the enum's integer, are written before the
    /// font check. If a font is missing, both are updated but nothing on screen is refreshed.
    /// </summary>
    public void ChangeLanguage(Language targetLanguage)
    {
        this.language = targetLanguage;
        UIController.Instance.pnSetting.GetComponent<PnSetting>().settingData.language = (int)targetLanguage;

        if (koreanFont == null || normalFont == null)
        {
            Debug.LogError("폰트 에셋이 할당되지 않았습니다! 인스펙터에서 폰트를 할당해주세요.");
            return;
        }

        // The font is swapped before UpdateText, so the new string renders with the font meant for
        // it. Entries that are null or have no TextMeshProUGUI are logged and skipped.
        foreach (var text in i18n_texts)
        {
            if (text == null)
            {
                Debug.LogWarning("i18n_text가 null입니다.");
                continue;
            }

            TextMeshProUGUI textComp = text.GetComponent<TextMeshProUGUI>();
            if (textComp == null)
            {
                Debug.LogWarning($"TextMeshProUGUI 컴포넌트를 찾을 수 없습니다: {text.name}");
                continue;
            }

            // For example, switching from Korean to English moves every registered text back to
            // normalFont. The comparison avoids assigning a font the text already uses.
            if (targetLanguage == Language.Korean)
            {
                if (textComp.font != koreanFont)
                {
                    textComp.font = koreanFont;
                }
            }
            else
            {
                if (textComp.font != normalFont)
                {
                    textComp.font = normalFont;
                }
            }

            text.UpdateText();
        }

        // Images reload after the language field is set, so any path lookup they do sees the new
        // language.
        foreach (var image in i18n_images)
        {
            if (image != null)
            {
                image.ReloadImage();
            }
        }

        // The drop panel is cleared and the codex entries are refreshed after the per-component
        // updates. Each step is skipped when its object or component is absent.
        if (UIController.Instance != null && UIController.Instance.pnDropInfo != null)
        {
            PnDropInfo pnDropInfo = UIController.Instance.pnDropInfo.GetComponent<PnDropInfo>();
            if (pnDropInfo != null)
            {
                pnDropInfo.ClearDropPanel();
            }
        }

        if (UIController.Instance != null && UIController.Instance.pnCodex != null)
        {
            PnCodex pnCodex = UIController.Instance.pnCodex.GetComponent<PnCodex>();
            if (pnCodex != null)
            {
                pnCodex.RefreshAllEntries();
            }
        }
        // All main-menu panels are closed, then the settings panel is shown again, leaving the
        // player on settings after the switch.
        UIController.Instance.uIMainMenu.GetComponent<UIMainMenu>().ClearAllPanels();
        UIController.Instance.uIMainMenu.GetComponent<UIMainMenu>().ShowSettingPanel();
    }

    /// <summary>
    /// The dictionary is cleared and refilled only while imagePathsLoaded is false. Rows with an
    /// empty Target are dropped, and for repeated Targets the first row is kept.
    /// </summary>
    private void LoadImagePathsCsv()
    {
        if (!imagePathsLoaded)
        {
            List<LocalizedEntry> translations = EntryRepository.LoadData();

            if (translations != null && translations.Count > 0)
            {
                imagePathDict.Clear();
                foreach (LocalizedEntry data in translations)
                {
                    if (!string.IsNullOrEmpty(data.Target) && !imagePathDict.ContainsKey(data.Target))
                    {
                        imagePathDict[data.Target] = data;
                    }
                }

                imagePathsLoaded = true;
                Debug.Log($"번역 데이터 로드 완료: {imagePathDict.Count}개 항목");
            }
        }
    }

    /// <summary>
    /// Only the English, Japanese and two Chinese columns are consulted. Any other language, Korean
    /// included, takes the English column. An empty selection falls back to English, then to
    /// Simplified Chinese; for example, Japanese empty and English "a.png" gives "a.png". An empty
    /// key, or a key not found (which is also logged), returns StringTable.GetString114().
    /// </summary>
    public string GetImagePath(string key)
    {
        if (string.IsNullOrEmpty(key))
            return StringTable.GetString114();

        LoadImagePathsCsv();

        LocalizedEntry data;
        if (!imagePathDict.TryGetValue(key, out data))
        {
            Debug.LogWarning("번역 키를 찾을 수 없음: " + key);
            return StringTable.GetString114();
        }

        string result = StringTable.GetString114();

        switch (language)
        {
            case Language.English:
                result = data.English;
                break;
            case Language.Japanese:
                result = data.Japanese;
                break;
            case Language.Chinese_simplified:
                result = data.Chinese_Simplified;
                break;
            case Language.Chinese_traditional:
                result = data.Chinese_Traditional;
                break;
            default:
                result = data.English;
                break;
        }

        if (string.IsNullOrEmpty(result))
        {
            result = data.English;
            if (string.IsNullOrEmpty(result))
            {
                result = data.Chinese_Simplified;
            }
        }
        return result;
    }

    /// <summary>
    /// obj must carry a TextMeshProUGUI. The font is chosen from the language field as it is now,
    /// so call this after setting the language.
    /// </summary>
    public void ApplyFontToGameObject(GameObject obj)
    {
        if (language == Language.Korean)
        {
            if (obj.GetComponent<TextMeshProUGUI>().font != koreanFont)
            {
                obj.GetComponent<TextMeshProUGUI>().font = koreanFont;
            }
        }
        else
        {
            if (obj.GetComponent<TextMeshProUGUI>().font != normalFont)
            {
                obj.GetComponent<TextMeshProUGUI>().font = normalFont;
            }
        }
    }

    /// <summary>
    /// Translations are loaded first so the refresh calls find data. The language is then forced to
    /// English before DetectSystemLanguage replaces it with the OS-based choice through the
    /// dropdown. If a font is unassigned, the method returns before loading anything.
    /// </summary>
    public void ResetLanguageState()
    {
        if (koreanFont == null || normalFont == null)
        {
            Debug.LogError("i18n 폰트 에셋이 할당되지 않았습니다! 인스펙터에서 폰트를 할당해주세요.");
            return;
        }

        LoadTranslationsCsv();

        language = Language.English;

        foreach (var text in i18n_texts)
        {
            text.DebugRefresh();
        }

        foreach (var image in i18n_images)
        {
            if (image != null)
            {
                image.RefreshImageAgain();
            }
        }

        DetectSystemLanguage();
    }

    /// <summary>
    /// The reverse index is filled only from rows accepted into translationDict. A row dropped as a
    /// duplicate Target is therefore never reachable by its Chinese text. If two keys share the
    /// same Simplified Chinese text, TryTranslate resolves to the first one.
    /// </summary>
    private void LoadTranslationsCsv()
    {
        if (!translationsLoaded)
        {
            var translations = StringRepository.GetAllData();

            if (translations != null && translations.Count > 0)
            {
                translationDict.Clear();
                reverseTranslationDict.Clear();

                foreach (LocalizedString data in translations)
                {
                    if (!string.IsNullOrEmpty(data.Target) && !translationDict.ContainsKey(data.Target))
                    {
                        translationDict[data.Target] = data;
                        if (!string.IsNullOrEmpty(data.Chinese_Simplified) && !reverseTranslationDict.ContainsKey(data.Chinese_Simplified))
                        {
                            reverseTranslationDict[data.Chinese_Simplified] = data;
                        }
                    }
                }

                translationsLoaded = true;
                Debug.Log($"번역 데이터 로드 완료: {translationDict.Count}개 항목, 역방향 {reverseTranslationDict.Count}개 항목");
            }
        }
    }

    /// <summary>
    /// Converts the OS language to a dropdown index: 1 for Chinese or Simplified Chinese, 2 for
    /// Traditional Chinese, 3 for Japanese, and 0 for everything else, e.g. French or Korean. The
    /// dropdown's option order gives these indices their meaning.
    /// </summary>
    public void DetectSystemLanguage()
    {
        SystemLanguage systemLanguage = Application.systemLanguage;
        int langIndex = 0;

        switch (systemLanguage)
        {
            case SystemLanguage.Chinese:
            case SystemLanguage.ChineseSimplified:
                langIndex = 1;
                break;

            case SystemLanguage.ChineseTraditional:
                langIndex = 2;
                break;

            case SystemLanguage.Japanese:
                langIndex = 3;
                break;
        }

        // The dropdown's displayed value is set first, then its change handler is called directly
        // with the same index.
        UIController.Instance.pnSetting.GetComponent<PnSetting>().languageDropdown.GetComponent<DropDown_I18N>().dropdown.value = langIndex;
        UIController.Instance.pnSetting.GetComponent<PnSetting>().languageDropdown.GetComponent<DropDown_I18N>().OnChangeLanguage(langIndex);
    }

    /// <summary>
    /// The key is translated without touching any font, then formatted. For example, a row whose
    /// English is "Gold: {0}", with 50, gives "Gold: 50". A missing key is itself used as the
    /// format string. string.Format throws when the text references more arguments than were
    /// passed.
    /// </summary>
    public string TranslateFormat(string key, params object[] parameters)
    {
        string translatedText = Translate(key, null);

        if (parameters != null && parameters.Length > 0)
        {
            translatedText = string.Format(translatedText, parameters);
        }
        return translatedText;
    }

    /// <summary>
    /// The value returned by StringTable.GetString114() short-circuits to itself before any
    /// loading. A missing key is logged and returned unchanged, so the raw key appears in the UI.
    /// The font is applied only when the key exists.
    /// </summary>
    public string Translate(string key, GameObject textMeshPro = null)
    {
        if (key == StringTable.GetString114())
        {
            return StringTable.GetString114();
        }

        LoadTranslationsCsv();

        LocalizedString data;
        if (!translationDict.TryGetValue(key, out data))
        {
            Debug.LogWarning($"번역 키를 찾을 수 없음: {key}");
            return key;
        }

        if (textMeshPro != null)
        {
            ApplyFontToGameObject(textMeshPro);
        }

        // Languages not listed fall to string.Empty, and any empty column is then replaced by the
        // English text.
        string result = StringTable.GetString114();

        switch (language)
        {
            case Language.English:
                result = data.English;
                break;
            case Language.Japanese:
                result = data.Japanese;
                break;
            case Language.Chinese_simplified:
                result = data.Chinese_Simplified;
                break;
            case Language.Chinese_traditional:
                result = data.Chinese_Traditional;
                break;
            case Language.Russian:
                result = data.Russian;
                break;
            case Language.Spanish:
                result = data.Spanish;
                break;
            case Language.Portuguese:
                result = data.Portuguese;
                break;
            case Language.German:
                result = data.German;
                break;
            case Language.French:
                result = data.French;
                break;
            case Language.Polish:
                result = data.Polish;
                break;
            case Language.Korean:
                result = data.Korean;
                break;
            case Language.Italian:
                result = data.Italian;
                break;
            default:
                result = string.Empty;
                break;
        }

        if (string.IsNullOrEmpty(result))
        {
            result = data.English;
        }

        // Data stores line breaks as the two characters backslash and n; for example, "A\nB"
        // becomes two lines here.
        result = result.Replace("\\n", "\n");

        return result;
    }

    /// <summary>
    /// Every alias below forwards unchanged to Translate.
    /// </summary>
    public string GetText(string key, GameObject textMeshPro = null) => Translate(key, textMeshPro);
    public string GetString(string key, GameObject textMeshPro = null) => Translate(key, textMeshPro);
    public string Localize(string key, GameObject textMeshPro = null) => Translate(key, textMeshPro);
    public string I18N_Get(string key, GameObject textMeshPro = null) => Translate(key, textMeshPro);
    public string GetTranslation(string key, GameObject textMeshPro = null) => Translate(key, textMeshPro);
    public string GetContent(string key, GameObject textMeshPro = null) => Translate(key, textMeshPro);
    public string GetValueByKey(string key, GameObject textMeshPro = null) => Translate(key, textMeshPro);
    public string Get(string key, GameObject textMeshPro = null) => Translate(key, textMeshPro);
    public string GetLanguage_CommonStr(string key, GameObject textMeshPro = null) => Translate(key, textMeshPro);
    public string GetLocalizedString(string key, GameObject textMeshPro = null) => Translate(key, textMeshPro);
    public string GetUiContent(string key, GameObject textMeshPro = null) => Translate(key, textMeshPro);
    public string GetI18NText(string key, GameObject textMeshPro = null) => Translate(key, textMeshPro);
    public string BaseContent(string key, GameObject textMeshPro = null) => Translate(key, textMeshPro);
    public string LocalizedContent(string key, GameObject textMeshPro = null) => Translate(key, textMeshPro);
    public string GetValue(string key, GameObject textMeshPro = null) => Translate(key, textMeshPro);
    public string GetLocalizedValue(string key, GameObject textMeshPro = null) => Translate(key, textMeshPro);
    public string GetI18NValue(string key, GameObject textMeshPro = null) => Translate(key, textMeshPro);
    public string GetTranslate(string key, GameObject textMeshPro = null) => Translate(key, textMeshPro);
    public string GetTipContent(string key, GameObject textMeshPro = null) => Translate(key, textMeshPro);
    public string GetLocalizationText(string key, GameObject textMeshPro = null) => Translate(key, textMeshPro);
    public string GetLanguage(string key, GameObject textMeshPro = null) => Translate(key, textMeshPro);

    /// <summary>
    /// The argument is compared with the column of the current language, not only English. The scan
    /// is linear, and the first matching row in dictionary order supplies the returned Target. A
    /// language outside the listed cases never matches, and no match returns
    /// StringTable.GetString114().
    /// </summary>
    public string FindKeyByText(string englishText)
    {
        LoadTranslationsCsv();

        foreach (var kvp in translationDict)
        {
            LocalizedString data = kvp.Value;

            bool isMatch = false;
            switch (language)
            {
                case Language.Chinese_simplified:
                    isMatch = data.Chinese_Simplified == englishText;
                    break;
                case Language.Chinese_traditional:
                    isMatch = data.Chinese_Traditional == englishText;
                    break;
                case Language.English:
                    isMatch = data.English == englishText;
                    break;
                case Language.Japanese:
                    isMatch = data.Japanese == englishText;
                    break;
                case Language.Russian:
                    isMatch = data.Russian == englishText;
                    break;
                case Language.Spanish:
                    isMatch = data.Spanish == englishText;
                    break;
                case Language.Portuguese:
                    isMatch = data.Portuguese == englishText;
                    break;
                case Language.German:
                    isMatch = data.German == englishText;
                    break;
                case Language.French:
                    isMatch = data.French == englishText;
                    break;
                case Language.Polish:
                    isMatch = data.Polish == englishText;
                    break;
                case Language.Korean:
                    isMatch = data.Korean == englishText;
                    break;
                case Language.Italian:
                    isMatch = data.Italian == englishText;
                    break;
            }

            if (isMatch)
            {
                return data.Target;
            }
        }

        return StringTable.GetString114();
    }

    /// <summary>
    /// The input is displayed text rather than a key and is matched against the Simplified Chinese
    /// column. Unmatched text is returned as is, so text that is already translated passes through.
    /// The font is applied before the lookup, even when nothing matches.
    /// </summary>
    public string TryTranslate(string text, GameObject textMeshPro = null)
    {
        if (text == StringTable.GetString114())
        {
            return StringTable.GetString114();
        }

        LoadTranslationsCsv();

        if (textMeshPro != null)
        {
            ApplyFontToGameObject(textMeshPro);
        }

        LocalizedString data = null;
        if (!reverseTranslationDict.TryGetValue(text, out data))
        {
            return text;
        }

        string result = StringTable.GetString114();

        // Fallback order is: selected column, then English, then the original text. For example,
        // with English selected, a Chinese row whose English is "Sword" yields "Sword". Any
        // exception while choosing is logged, and the original text is used.
        try
        {
            switch (language)
            {
                case Language.English:
                    result = data.English;
                    break;
                case Language.Japanese:
                    result = data.Japanese;
                    break;
                case Language.Chinese_simplified:
                    result = data.Chinese_Simplified;
                    break;
                case Language.Chinese_traditional:
                    result = data.Chinese_Traditional;
                    break;
                case Language.Russian:
                    result = data.Russian;
                    break;
                case Language.Spanish:
                    result = data.Spanish;
                    break;
                case Language.Portuguese:
                    result = data.Portuguese;
                    break;
                case Language.German:
                    result = data.German;
                    break;
                case Language.French:
                    result = data.French;
                    break;
                case Language.Polish:
                    result = data.Polish;
                    break;
                case Language.Korean:
                    result = data.Korean;
                    break;
                case Language.Italian:
                    result = data.Italian;
                    break;
                default:
                    result = text;
                    break;
            }

            if (string.IsNullOrEmpty(result))
            {
                result = string.IsNullOrEmpty(data.English) ? text : data.English;
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("번역 처리 중 오류: " + ex.Message);
            result = text;
        }

        result = result.Replace("\\n", "\n");

        return result;
    }
    /// <summary>
    /// Alias that forwards unchanged to TryTranslate.
    /// </summary>
    public string TranslateText(string text, GameObject textMeshPro = null) => TryTranslate(text, textMeshPro);
}
