/*
 * Drives one hero tile in a codex grid. BindCodexPlain attaches the tile to a CodexData, wires the
 * hover events and draws it. RefreshCodexState re-reads unlock state from MenuDataManager and
 * redraws. The hover handlers open or close info panels. Both draw paths share cached hero-record
 * and name fields, and RefreshCodexState and ShowHoverInfo read codexData, which BindCodexPlain
 * normally sets. Locked tiles show "???" and gray materials on the children of content.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using CSVTool;

public class BarCodexUnit : MonoBehaviour
{
    public Image img_character;
    public GameObject glint;
    public Sprite[] sp_quality;
    public Sprite[] hero_codex_sprite;
    public TextMeshProUGUI t_name;
    public Transform content;
    public Material material_gene_gray;
    public Material material_gene_color;
    public Image  img_codex_bg;
    public GameObject mask;
    public CodexData codexData;

    #region Low Garbage Cache
    /// <summary>
    /// These caches let RefreshCodexState skip the table lookup and localization call unless the
    /// hero id or language has changed since the last fill.
    /// </summary>
    private HeroCodex csvHeroInfo;
    private string cacheHeroId;
    private string cacheName;
    private Language cacheLang;
    #endregion
    
    public void BindCodexPlain(CodexData data)
    {
        codexData = data;
        cacheHeroId = data.hero_id.ToString();
        csvHeroInfo = HeroTable.GetMyRecord(cacheHeroId);
        cacheLang = MainController.Instance.i18N_Controller.language;
        cacheName = MainController.Instance.i18N_Controller.GetValueByKey(csvHeroInfo.Name);

        // The sprite array is indexed directly by hero_id, so it needs an entry at every id in
        // use; for example, hero 25 needs at least 26 sprites.
        img_character.sprite = hero_codex_sprite[data.hero_id];
        img_character.SetNativeSize();
        // Each call adds another subscription to these events, so binding the same tile again
        // makes each hover run the handlers once per bind.
        img_codex_bg.GetComponent<InfoMouseEvent>().OnEnterChanged += ShowHoverInfo;
        img_codex_bg.GetComponent<InfoMouseEvent>().OnExitChanged += OnHoverExit;
        // Unlock state and quality for the unlocked branch come from MenuDataManager's record,
        // while the locked branch takes quality from the passed data.
        CodexData new_data = MenuDataManager.Instance.GetCodex(data.hero_id);
        if (new_data.is_unlock)
        {
            img_character.color = new Color(1, 1, 1, 1);
            img_codex_bg.sprite = sp_quality[new_data.quality];
            t_name.text = cacheName;
            content.gameObject.SetActive(true);
            GeneGray(false);
        }
        else
        {
            //未解锁颜色 背景 状态
            img_character.color = new Color(0, 0, 0, 0.5f);
            img_codex_bg.sprite = sp_quality[data.quality];
            t_name.text = "???";
            content.gameObject.SetActive(true);
            GeneGray(true);
        }
        //是否最新解锁
        glint.SetActive(csvHeroInfo.GroupExternal == "New");
    }
    
    /// <summary>
    /// 刷新头像数据
    /// </summary>
    public void RefreshCodexState()
    {
        codexData = MenuDataManager.Instance.GetCodex(codexData.hero_id);//刷新数据
        var lang = MainController.Instance.i18N_Controller.language;
        // A language switch alone marks the name dirty, so the same hero gets its name
        // re-localized after the player changes language.
        bool dirty = cacheLang != lang;
        string heroIdTxt = codexData.hero_id.ToString();
        // cacheHeroId starts out null unless bound, so a first refresh always loads the record.
        if (cacheHeroId != heroIdTxt)
        {
            cacheHeroId = heroIdTxt;
            csvHeroInfo = HeroTable.GetMyRecord(cacheHeroId);
            dirty = true;
        }
        if (dirty)
        {
            cacheLang = lang;
            cacheName = MainController.Instance.i18N_Controller.GetValueByKey(csvHeroInfo.Name);
        }
        t_name.text = cacheName;
        glint.SetActive(csvHeroInfo.GroupExternal == "New");
        // The locked branch changes neither the portrait color nor the background sprite, so they
        // keep whatever the last bind or unlocked refresh set.
        if (codexData.is_unlock)
        {
            img_character.color = new Color(1, 1, 1, 1);
            img_codex_bg.sprite = sp_quality[MenuDataManager.Instance.GetCodex(codexData.hero_id).quality];
            content.gameObject.SetActive(true);
            GeneGray(false);
        }
        else
        {
            content.gameObject.SetActive(true);
            //未解锁颜色 背景 状态
            GeneGray(true);
            t_name.text = "???";
        }
    }

    public void ShowHoverInfo()
    {
        if (codexData.is_unlock)
        {
            //保持详细信息的状态
            UIController.Instance.pnCodexInfo.GetComponent<PnCodexInfo>().ShowCodexEntry(codexData);
        }
        // For locked entries, GetLengthOfTextById selects the hint. 3 gives key 1113 for heroes 25
        // and 26 and 1114 for the others, 2 gives 1115, and 1 gives 1116. Any other value shows no
        // panel.
        if (!codexData.is_unlock && codexData.GetLengthOfTextById(codexData.hero_id) == 3)
        {
            if (codexData.hero_id == 25 || codexData.hero_id == 26)
            {
                UIController.Instance.pnGeneralInfo.GetComponent<PnGeneralInfo>().ShowAtTarget(false, false, MainController.Instance.i18N_Controller.GetValueByKey("1113"), I18N.c_language, new Vector3(0, 30, 0), base.gameObject.transform);
                return;
            }
            UIController.Instance.pnGeneralInfo.GetComponent<PnGeneralInfo>().ShowAtTarget(false, false, MainController.Instance.i18N_Controller.GetValueByKey("1114"), I18N.c_language, new Vector3(0, 30, 0), base.gameObject.transform);
            return;
        }
        if (!codexData.is_unlock && codexData.GetLengthOfTextById(codexData.hero_id) == 2)
        {
            UIController.Instance.pnGeneralInfo.GetComponent<PnGeneralInfo>().ShowAtTarget(false, false, MainController.Instance.i18N_Controller.GetValueByKey("1115"), I18N.c_language, new Vector3(0, 30, 0), base.gameObject.transform);
            return;
        }
        if (!codexData.is_unlock && codexData.GetLengthOfTextById(codexData.hero_id) == 1)
        {
            UIController.Instance.pnGeneralInfo.GetComponent<PnGeneralInfo>().ShowAtTarget(false, false, MainController.Instance.i18N_Controller.GetValueByKey("1116"), I18N.c_language, new Vector3(0, 30, 0), base.gameObject.transform);
        }
    }

    public void OnHoverExit()
    {
        // Both panels are closed because ShowHoverInfo may have opened either one, depending on
        // unlock state.
        UIController.Instance.pnGeneralInfo.GetComponent<PnGeneralInfo>().ClosePanel();
        UIController.Instance.pnCodexInfo.GetComponent<PnCodexInfo>().ClosePanel();
    }
    
    /// <summary>
    /// Every child of content must carry an Image component, since each child's material is swapped
    /// without a check.
    /// </summary>
    void GeneGray(bool p_gray)
    {
        for (int i = 0; i < content.childCount; i++)
        {
            var tran = content.GetChild(i);
            if (p_gray)
            {
                tran.GetComponent<Image>().material = material_gene_gray;
            }
            else
            {
                tran.GetComponent<Image>().material = material_gene_color;
            }
        }
    }
}
