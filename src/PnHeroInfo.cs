/*
 * Floating info card for one hero. init wires the buttons and pointer events once, then hides the
 * card with a CanvasGroup; later shows and closes toggle that group instead of deactivating the
 * object. ShowHeroInfo binds cur_hero and rebuilds the ability and gene icons. LateUpdate then
 * follows the hero or a slot element, advances the interact circle, turns a long press on the
 * portrait into a grab, and every third frame calls RefreshPanel, which rewrites only the texts
 * whose cached shown* value changed. The sacrifice, bury, kick-out, bar and bless actions change
 * the hero through the altar, its building or the bar, then refresh or close the card.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Strings;

public class PnHeroInfo : MonoBehaviour
{
    /// <summary>
    /// Adult and child portrait backgrounds. RefreshPanel shows exactly one of them, and init
    /// subscribes to the InfoMouseEvent on each for hover and press.
    /// </summary>
    public GameObject adult_bg;

    public GameObject child_bg;

    public GameObject adult_content;

    public GameObject heroName;

    public GameObject heroAge;

    public GameObject t_age;

    public GameObject heroLevel;

    public GameObject heroAtk;

    public GameObject heroHp;

    /// <summary>
    /// Text drawn under the HP slider; heroHp holds the Slider itself.
    /// </summary>
    public GameObject t_heroHp;

    public GameObject heroSp;

    public GameObject heroCoin;

    public GameObject icon_hp;

    public GameObject specialAbilityIcon_prefab; // 技能图标

    public Transform specialAbilityContentTrans;

    public Button btn_rename;

    public Button btn_sacrifice;

    public Button btn_bury;

    public Button btn_kickout;

    public Button btn_bless;

    public Button btn_bar;

    /// <summary>
    /// The hero being shown. Null means the card is closed, and if it turns null while the card is
    /// visible, LateUpdate closes it.
    /// </summary>
    public HeroManager cur_hero;

    /// <summary>
    /// Set to the same hero on each show and not cleared by ClosePanel, so the debug keys still act
    /// on the last hero shown after the card closes.
    /// </summary>
    public HeroManager debug_hero;

    public Transform gene_contentTrans;

    public GameObject gene_icon_prefab; //dna图标

    public GameObject rename_input; //改名输入框

    public Sprite gene_a;

    public Sprite gene_b;

    public Sprite gene_c;

    public Sprite gene_d;

    public Sprite gene_e;

    public Sprite gene_f;

    public Sprite gene_xy;

    /// <summary>
    /// Badge sprites for the bless button; RefreshPanel picks the blessed one or the normal one.
    /// </summary>
    public Sprite gene_bless_count_bg_normal;

    public Sprite gene_bless_count_bg_bless;

    /// <summary>
    /// Panel with per-gene bless counts. It is shown while a blessed hero's bless button is
    /// hovered, or whenever the card is opened from a slot for a blessed hero.
    /// </summary>
    public GameObject gene_bless_count_bg;

    /// <summary>
    /// Count texts filled by ShowBlessCounts, one per gene key; any left unassigned is skipped.
    /// </summary>
    public TextMeshProUGUI t_a;

    public TextMeshProUGUI t_b;

    public TextMeshProUGUI t_c;

    public TextMeshProUGUI t_d;

    public GameObject btn_debug_age_add;

    public GameObject btn_debug_lv_add;

    public GameObject btn_debug_sp_full;

    public GameObject btn_debug_gene_add;

    public GameObject interact_circle;
    /// <summary>
    /// TickInteractCircle adds frame time while isHolding is set, and the circle completes at
    /// holdDuration, so the fill runs from 0 to 1 over 0.2 s.
    /// </summary>
    private float holdTimer; // 记录按住的时间
    private float holdDuration = 0.2f; // 判断长按的持续时间
    private bool isHolding;

    /// <summary>
    /// True only after the circle has completed; set false when the circle starts or resets.
    /// </summary>
    public bool mouseEnter_interactable;

    public Sprite outline_bg_normal;

    public Sprite outline_bg_bless;

    /// <summary>
    /// The last values written to the texts, compared on each refresh so text is only reassigned
    /// when it changes. They start as StringTable.GetString114(), so the first refresh writes any
    /// value that differs from that string.
    /// </summary>
    string shownName = StringTable.GetString114(); // 名字
    string shownAge = StringTable.GetString114(); // 年龄
    string shownLevel = StringTable.GetString114(); // 等级
    string shownAttack = StringTable.GetString114(); // 攻击力
    string shownQuality = StringTable.GetString114(); // 品级
    string shownHpText = StringTable.GetString114(); // 血量
    /// <summary>
    /// Cached with the HP text because the shield state decides the text's form.
    /// </summary>
    bool shownHpUp; // 血量是否是增减值

    /// <summary>
    /// True while the pointer is over a blessed hero's bless button; it keeps RefreshPanel from
    /// hiding the count panel during the hover.
    /// </summary>
    private bool isBlessCountHovered = false;
    private CanvasGroup canvasGroup;
    private InfoMouseEvent genePointerHandler;
    /// <summary>
    /// Image whose sprite RefreshPanel swaps between the blessed and normal badges. init takes it
    /// from the bless button itself, and the Bg_count child is only searched while it is still
    /// null.
    /// </summary>
    private Image blessCountImage;
    /// <summary>
    /// Keeps the bless button's enter and exit handlers from being subscribed twice if init runs
    /// again.
    /// </summary>
    private bool _isGenePointerHandlerInitialized;
    private bool _isMouseDown;
    /// <summary>
    /// BeginPress sets _isMouseDown and _mouseDownTime. A press held at least MouseHoldThreshold
    /// (0.15 s) becomes a grab in LateUpdate; a shorter one is handled as a click in
    /// ReleaseHeroPress.
    /// </summary>
    private float _mouseDownTime;
    private const float MouseHoldThreshold = 0.15f;
    /// <summary>
    /// Pooled gene icons. A rebuild hides them all and reactivates them from the start, so the pool
    /// only grows.
    /// </summary>
    private List<GameObject> geneItemList = new List<GameObject>(); // 存储基因实例化的对象
    /// <summary>
    /// Ability sprites keyed by their StatLabel resource path, each loaded once through
    /// Resources.Load.
    /// </summary>
    private Dictionary<string, Sprite> _abilityIconCache = new Dictionary<string, Sprite>();
    private List<GameObject> abilityItemList = new List<GameObject>();
    /// <summary>
    /// The key each pooled ability icon currently stands for. The hover handler reads it by object,
    /// so a reused icon shows the tip for its current ability.
    /// </summary>
    private Dictionary<GameObject, string> abilityItemKeys = new Dictionary<GameObject, string>();
    int refreshFrameCount = 0; // 计数
    /// <summary>
    /// Throttles RefreshPanel: while the card is visible, LateUpdate counts frames and refreshes on
    /// every third one.
    /// </summary>
    private const int RefreshInterval = 3;
    /// <summary>
    /// True when the card was opened from a slot. The card then anchors above uiElement and the
    /// management buttons stay hidden.
    /// </summary>
    private bool _isFromSlot;

    public Transform uiElement;

    #region 初始化与显示
    /// <summary>
    /// Must run once before the card is shown. It hooks the buttons and pointer events, activates
    /// the GameObject, and hides the card through zero alpha with interaction and raycasts off.
    /// </summary>
    public void init()
    {
        btn_rename.onClick.AddListener(StartRenameCentered);
        btn_bury.onClick.AddListener(OnBuryClicked);
        btn_sacrifice.onClick.AddListener(GrabHeroForSacrifice);
        btn_kickout.onClick.AddListener(KickOutHero);
        btn_bless.onClick.AddListener(OnBlessButtonClicked);
        btn_bar.onClick.AddListener(OnBarButtonClicked);
        adult_bg.GetComponent<InfoMouseEvent>().OnEnterChanged += OnAdultBgEnter;
        adult_bg.GetComponent<InfoMouseEvent>().OnExitChanged += OnAdultBgExit;
        child_bg.GetComponent<InfoMouseEvent>().OnEnterChanged += OnChildBgEnter;
        child_bg.GetComponent<InfoMouseEvent>().OnExitChanged += OnChildBgExit;
        adult_bg.GetComponent<InfoMouseEvent>().OnPointerDownChanged += OnAdultPointerDown;
        adult_bg.GetComponent<InfoMouseEvent>().OnPointerUpChanged += OnAdultPointerUp;
        child_bg.GetComponent<InfoMouseEvent>().OnPointerDownChanged += OnChildPointerDown;
        child_bg.GetComponent<InfoMouseEvent>().OnPointerUpChanged += OnChildPointerUp;
        rename_input.GetComponent<RenameController>().init(heroName);
        // The object stays active from here on and visibility is carried by alpha, so LateUpdate
        // keeps running while the card looks closed.
        gameObject.SetActive(true);
        canvasGroup = GetComponent<CanvasGroup>();
        if (canvasGroup == null)
        {
            canvasGroup = gameObject.AddComponent<CanvasGroup>();
        }
        canvasGroup.alpha = 0f;
        canvasGroup.interactable = false;
        canvasGroup.blocksRaycasts = false;
        if (blessCountImage == null)
        {
            blessCountImage = btn_bless.GetComponent<Image>();
        }
        // Only the bless-button hover subscription is guarded; it reuses an existing
        // InfoMouseEvent or adds one.
        if (!_isGenePointerHandlerInitialized)
        {
            genePointerHandler = btn_bless.gameObject.GetComponent<InfoMouseEvent>();
            if (genePointerHandler == null)
            {
                genePointerHandler = btn_bless.gameObject.AddComponent<InfoMouseEvent>();
            }
            genePointerHandler.OnEnterChanged += OnGenePointerEnter;
            genePointerHandler.OnExitChanged += OnGenePointerExit;
            _isGenePointerHandlerInitialized = true;
        }
    }
    #endregion 初始化与显示

    #region 个性面板更新
    /// <summary>
    /// Runs three jobs each frame: it turns a portrait press into a grab once held long enough,
    /// keeps a visible card positioned and refreshed, and reacts to the debug keys.
    /// </summary>
    public void LateUpdate()
    {
        if (_isMouseDown && cur_hero != null)
        {
            float holdElapsedTime = Time.time - _mouseDownTime; // 按住时间
            #region 检查鼠标是否依然按住
            // A release that the pointer-up callback did not handle is caught here. A hold the
            // hero had begun is ended through ReleaseThrow, and the press is dropped without going
            // on to the visibility work below in this frame.
            if (!Input.GetMouseButton(0))
            {
                if (cur_hero.isMouseDown)
                {
                    cur_hero.ReleaseThrow(false);
                }
                _isMouseDown = false;
                return;
            }
            #endregion 检查鼠标是否依然按住
            // For a press at 10.00 s, nothing happens until 10.15 s, when the elapsed time reaches
            // the threshold and the grab is attempted.
            if (holdElapsedTime >= MouseHoldThreshold)
            {
                // A dead hero cancels the press without being grabbed.
                if (cur_hero.heroUnit != null && cur_hero.heroUnit.isDead)
                {
                    _isMouseDown = false; // 重置长按状态
                    return;
                }
                // Heroes inside a house are not grabbed from the card.
                if (cur_hero.heroUnit == null || !cur_hero.heroUnit.isInHouse)
                {
                    // The hold is only started if the hero is not already in one.
                    if (!cur_hero.isMouseDown)
                    {
                        cur_hero.BeginMouseHold(true);
                        PlayerController playerController = MainController.Instance.playerController;
                        if (playerController != null)
                        {
                            // The player controller records the pressed hero. Across the two
                            // branches, GrabGobj is set whenever the hero is not in the bar,
                            // whether or not it is housed.
                            playerController.mouseDownHero = cur_hero.gameObject;
                            if (!cur_hero.heroUnit.isInHouse && !cur_hero.heroUnit.isInBar)
                            {
                                playerController.GrabGobj = cur_hero.gameObject;
                            }
                            else if (!cur_hero.heroUnit.isInBar)
                            {
                                playerController.GrabGobj = cur_hero.gameObject;
                            }
                        }
                        cur_hero.mousePortraitDownTime = Time.time - 0.54f;
                    }
                }
            }
        }
        // Alpha above zero is the visible state set by ShowHeroInfo.
        if (canvasGroup != null && canvasGroup.alpha > 0f)
        {
            if (cur_hero == null)
            {
                ClosePanel();
                return;
            }
            // The card follows the hero in the world, or stays pinned above the slot element when
            // opened from a slot.
            if (!_isFromSlot)
            {
                PositionPanelBelowHero();
            }
            else
            {
                PositionPanelAboveElement();
            }
            TickInteractCircle();
            refreshFrameCount++;
            if (refreshFrameCount >= RefreshInterval)
            {
                refreshFrameCount = 0;
                RefreshPanel();
            }
        }
        #region Debug模式下的属性增加
        // The debug keys need only isOpenDebugMode, while the debug buttons in RefreshPanel also
        // need isDebugMode.
        if (MainController.Instance.isOpenDebugMode && Input.GetKeyDown(KeyCode.T))
        {
            OnBtnDebugAgeAddClick();
        }
        if (MainController.Instance.isOpenDebugMode && Input.GetKeyDown(KeyCode.Y))
        {
            OnBtnDebugLvAddClick();
        }
        if (MainController.Instance.isOpenDebugMode && Input.GetKeyDown(KeyCode.U))
        {
            OnBtnDebugSpFullClick();
        }
        #endregion Debug模式下的属性增加
    }

    /// <summary>
    /// Refreshes immediately, outside the every-third-frame schedule, after an action changes the
    /// hero.
    /// </summary>
    public void RequestRefresh()
    {
        RefreshPanel();
    }

    /// <summary>
    /// Rewrites the card from cur_hero. Button and background visibility is set on every call.
    /// Name, age, level, attack and HP text go through the shown* caches, so unchanged values are
    /// not reassigned; the three sliders are written on every call.
    /// </summary>
    private void RefreshPanel()
    {
        if (cur_hero == null)
        {
            return;
        }
        #region Debug按钮显隐判断
        if (MainController.Instance.isDebugMode && MainController.Instance.isOpenDebugMode)
        {
            btn_debug_age_add.SetActive(true);
            btn_debug_lv_add.SetActive(true);
            btn_debug_sp_full.SetActive(true);
            btn_debug_gene_add.SetActive(true);
        }
        else
        {
            btn_debug_age_add.SetActive(false);
            btn_debug_lv_add.SetActive(false);
            btn_debug_sp_full.SetActive(false);
            btn_debug_gene_add.SetActive(false);
        }
        #endregion Debug按钮显隐判断
        #region 成人或小孩的底图替换
        // Child and adult use separate backgrounds, both tinted by quality, and adult_content is
        // hidden for children.
        if (cur_hero.heroUnit.isChild)
        {
            adult_bg.SetActive(false);
            child_bg.SetActive(true);
            adult_content.SetActive(false);
            child_bg.transform.Find("Image_NodeBG").gameObject.GetComponent<Image>().color = ColorPalette.ColorForQuality(cur_hero.heroUnit.quality);
            child_bg.transform.Find("Image_bg").gameObject.GetComponent<Image>().color = ColorPalette.ColorForQuality(cur_hero.heroUnit.quality);
        }
        else
        {
            adult_bg.SetActive(true);
            child_bg.SetActive(false);
            adult_content.SetActive(true);
            adult_bg.transform.Find("Image_NodeBG").gameObject.GetComponent<Image>().color = ColorPalette.ColorForQuality(cur_hero.heroUnit.quality);
            adult_bg.transform.Find("Image_bg").gameObject.GetComponent<Image>().color = ColorPalette.ColorForQuality(cur_hero.heroUnit.quality);
        }
        #endregion 成人或小孩的底图替换

        #region 名字
        // When custom_name equals StringTable.GetString114(), the heroName key is localised
        // instead; otherwise the custom name is shown as is.
        string l18N_customName = cur_hero.heroUnit.custom_name == StringTable.GetString114() ? MainController.Instance.i18N_Controller.I18N_Get(cur_hero.heroUnit.heroName, heroName) : cur_hero.heroUnit.custom_name;
        string quality = cur_hero.heroUnit.quality;
        // Quality is cached next to the name because it sets the name's colour.
        if (l18N_customName != shownName || quality != shownQuality)
        {
            heroName.GetComponent<TextMeshProUGUI>().text = l18N_customName;
            shownName = l18N_customName;
            heroName.GetComponent<TextMeshProUGUI>().color = ColorPalette.ColorForQuality(quality);
            shownQuality = quality;
        }
        #endregion
        #region 岁数
        // An age of 999 or more is shown as ∞. The unit word after the number comes from the
        // localisation key cs_22038.
        string age = cur_hero.heroUnit.age >= 999 ? "∞" : cur_hero.heroUnit.age.ToString();
        if (age != shownAge)
        {
            heroAge.GetComponent<TextMeshProUGUI>().text = $"{age} {MainController.Instance.i18N_Controller.I18N_Get("cs_22038", null)}";
            shownAge = age;
        }
        #endregion

        // Heroic spirits and slot views get none of the management buttons, and children also lose
        // the sacrifice button.
        if (cur_hero.heroUnit.isHeroicSpirit || _isFromSlot)
        {
            btn_rename.gameObject.SetActive(false);
            btn_sacrifice.gameObject.SetActive(false);
            btn_bury.gameObject.SetActive(false);
            btn_kickout.gameObject.SetActive(false);
        }
        else
        {
            btn_rename.gameObject.SetActive(true);
            if (cur_hero.heroUnit.isChild)
            {
                btn_sacrifice.gameObject.SetActive(false);
            }
            else
            {
                btn_sacrifice.gameObject.SetActive(true);
            }
            btn_bury.gameObject.SetActive(true);
            btn_kickout.gameObject.SetActive(true);
        }

        #region Bless
        // If the altar or its unit can't be read, the level stays at 8, which selects the quality
        // rule below.
        int altarLevel = 8;
        if (TownMng.Instance != null && TownMng.Instance.altar != null)
        {
            AltarController ac = TownMng.Instance.altar.GetComponent<AltarController>();
            if (ac != null && ac.altarUnit != null)
            {
                altarLevel = ac.altarUnit.level;
            }
        }
        bool isShowBtnBless = false;
        // Below altar level 8, the button only appears for heroes already blessed, and then
        // disabled. From level 8 on, it appears for any adult whose CanonicalQuality parses to 6
        // or more. CanonicalQuality must return an integer string here.
        if (altarLevel < 8)
        {
            isShowBtnBless = cur_hero.heroUnit.isBlessed;
        }
        else
        {
            isShowBtnBless = Int32.Parse(cur_hero.heroUnit.CanonicalQuality(cur_hero.heroUnit.quality)) >= 6 && !cur_hero.heroUnit.isChild;
        }
        if (isShowBtnBless)
        {
            btn_bless.gameObject.SetActive(true);
            if (blessCountImage == null)
            {
                blessCountImage = btn_bless.transform.Find("Bg_count").GetComponent<Image>();
            }
            if (blessCountImage != null)
            {
                blessCountImage.sprite = cur_hero.heroUnit.isBlessed ? gene_bless_count_bg_bless : gene_bless_count_bg_normal;
            }
            // 祝福按钮在已祝福时禁用
            btn_bless.interactable = !cur_hero.heroUnit.isBlessed;
        }
        else
        {
            btn_bless.gameObject.SetActive(false);
        }
        // For a blessed hero the counts are rewritten on every pass, but the panel is hidden
        // unless the button is being hovered; the slot branch further down can show it again.
        if (cur_hero.heroUnit.isBlessed)
        {
            ShowBlessCounts();
            if (gene_bless_count_bg != null && !isBlessCountHovered)
            {
                gene_bless_count_bg.SetActive(false);
            }
        }
        else
        {
            isBlessCountHovered = false;
            if (gene_bless_count_bg != null)
            {
                gene_bless_count_bg.SetActive(false);
            }
        }
        #endregion
        #region 祝福效果
        // The blessed outline sprite is only applied to the adult background.
        if (cur_hero.heroUnit.isBlessed)
        {
            adult_bg.transform.Find("Image_NodeBG").gameObject.GetComponent<Image>().sprite = outline_bg_bless;
        }
        else
        {
            adult_bg.transform.Find("Image_NodeBG").gameObject.GetComponent<Image>().sprite = outline_bg_normal;
        }
        #endregion
        #region 推荐按钮
        // The bar button needs the decoration found by StringTable.CachedString3335() to exist and
        // the hero not to be a heroic spirit; OnBarButtonClicked makes the finer checks.
        if (TownMng.Instance.FindDecorate(Strings.StringTable.CachedString3335()) != null && !cur_hero.heroUnit.isHeroicSpirit)
        {
            btn_bar.gameObject.SetActive(true);
        }
        else
        {
            btn_bar.gameObject.SetActive(false);
        }
        #endregion

        // When opened from a slot, the count panel follows the blessed flag regardless of hover,
        // overriding the hide above.
        if (_isFromSlot)
        {
            if (cur_hero.heroUnit.isBlessed)
            {
                gene_bless_count_bg.SetActive(true);
            }
            else
            {
                gene_bless_count_bg.SetActive(false);
            }
        }
        #region Level
        string cur_lv_Str = cur_hero.heroUnit.level.ToString();
        if (cur_lv_Str != shownLevel)
        {
            heroLevel.GetComponent<TextMeshProUGUI>().text = cur_lv_Str;
            shownLevel = cur_lv_Str;
        }
        #endregion
        #region Atk
        string atkStr = cur_hero.heroUnit.Attack.ToString();
        if (atkStr != shownAttack)
        {
            heroAtk.GetComponent<TextMeshProUGUI>().text = atkStr;
            shownAttack = atkStr;
        }
        #endregion
        #region HP
        // The slider is hp over the scaled stat named by StringTable.StringAt761(), so 45 of 60
        // gives 0.75.
        heroHp.GetComponent<Slider>().value = cur_hero.heroUnit.hp / cur_hero.heroUnit.ComputeScaledStat(StringTable.StringAt761());
        // Shield is added to the HP text only; the slider ignores it. With hp 40, shield 15 and
        // max 60, the text reads "55/60" with 55 in green.
        float buffChange = ShieldBuffExtensions.GetShieldAmount(cur_hero.heroUnit);
        bool isHpUp = buffChange > 0; // 是否有护盾加成
        string currentHPText;
        if (isHpUp)
        {
            int hp_cur = Mathf.FloorToInt(cur_hero.heroUnit.hp + buffChange); // 当前生命值
            int hp_max = Mathf.FloorToInt(cur_hero.heroUnit.ComputeScaledStat(StringTable.StringAt761())); // 生命上限
            currentHPText = $"<color=#00FF33>{hp_cur.ToString()}</color>/{hp_max.ToString()}";
        }
        else
        {
            currentHPText = Mathf.FloorToInt(cur_hero.heroUnit.hp).ToString() + "/" + Mathf.FloorToInt(cur_hero.heroUnit.ComputeScaledStat(StringTable.StringAt761())).ToString();
        }

        if (currentHPText != shownHpText || isHpUp != shownHpUp)
        {
            t_heroHp.GetComponent<TextMeshProUGUI>().text = currentHPText;
            shownHpText = currentHPText;
            shownHpUp = isHpUp;
        }
        #endregion
        #region SP
        // Stamina and coin are shown as ratios: 30 of 100 stamina gives 0.3. The coin is cast to
        // float so the division is never integer division.
        heroSp.GetComponent<Slider>().value = cur_hero.heroUnit.stamina / cur_hero.heroUnit.MaxStamina;
        #endregion
        #region Coin
        heroCoin.GetComponent<Slider>().value = (float)cur_hero.heroUnit.coin / cur_hero.heroUnit.ProductionRate;
        #endregion
    }
    #endregion 个性面板更新

    /// <summary>
    /// Writes one bless count per gene key into t_a to t_d, skipping any text that is not assigned.
    /// </summary>
    private void ShowBlessCounts()
    {
        if (cur_hero == null || cur_hero.heroUnit == null)
        {
            return;
        }
        if (t_a != null)
        {
            t_a.text = cur_hero.heroUnit.GetBlessCount(StringTable.un()).ToString();
        }
        if (t_b != null)
        {
            t_b.text = cur_hero.heroUnit.GetBlessCount(StringTable.uo()).ToString();
        }
        if (t_c != null)
        {
            t_c.text = cur_hero.heroUnit.GetBlessCount(StringTable.up()).ToString();
        }
        if (t_d != null)
        {
            t_d.text = cur_hero.heroUnit.GetBlessCount(StringTable.uq()).ToString();
        }
    }

    #region 悬停
    /// <summary>
    /// Hovering the bless button shows the count panel only for blessed heroes. isBlessCountHovered
    /// is set so that RefreshPanel leaves the panel open meanwhile.
    /// </summary>
    private void OnGenePointerEnter()
    {
        if (cur_hero == null || cur_hero.heroUnit == null)
        {
            return;
        }
        // 检查是否祝福
        if (!cur_hero.heroUnit.isBlessed)
        {
            return;
        }
        isBlessCountHovered = true;
        ShowBlessCounts();
        // 显示祝福计数背景
        if (gene_bless_count_bg != null)
        {
            gene_bless_count_bg.SetActive(true);
        }
    }

    private void OnGenePointerExit()
    {
        // Leaving always clears the hover flag and hides the panel, whatever the hero's state.
        isBlessCountHovered = false;
        // 隐藏祝福计数背景
        if (gene_bless_count_bg != null)
        {
            gene_bless_count_bg.SetActive(false);
        }
    }
    #endregion 悬停

    #region 切换英灵面板
    /// <summary>
    /// Binds a hero and makes the card visible. The order matters. The previous hero's tree heal is
    /// disabled before cur_hero is replaced. Slot state is reset here so ShowHeroReadOnlyAnchored
    /// can set it afterwards. The refresh and icon rebuilds run after cur_hero is set, because they
    /// read it.
    /// </summary>
    public void ShowHeroInfo(HeroManager heroManager)
    {
        _isFromSlot = false;
        uiElement = null;
        if (cur_hero != null)
        {
            // Tree heal follows the shown hero: it is disabled on the old one here and refreshed
            // on the new one below.
            cur_hero.DisableTreeHeal();
        }
        cur_hero = heroManager;
        debug_hero = cur_hero;
        isBlessCountHovered = false;
        if (gene_bless_count_bg != null)
        {
            gene_bless_count_bg.SetActive(false);
        }
        if (canvasGroup != null)
        {
            canvasGroup.alpha = 1f;
            canvasGroup.interactable = true;
            canvasGroup.blocksRaycasts = true;
        }
        else
        {
            // Without a CanvasGroup, which means init has not run yet, the object is activated
            // instead.
            gameObject.SetActive(true);
        }
        RequestRefresh();
        RebuildAbilityIconsOnShow();
        RebuildGeneIconsPlain();
        heroManager.RefreshTreeHeal();
        // Registers the card with the screen guide arrow; ClosePanel removes it again.
        UIController.Instance.ScreenGuidArrow.GetComponent<SceneGuidArrow>().AddTarget(gameObject);
        if (PnHeroManager.Instance != null)
        {
            // PnHeroManager's row outlines are refreshed on both show and close, so they can mark
            // the hero currently shown.
            PnHeroManager.Instance.RefreshRowOutlines();
        }
    }

    public void ShowHeroReadOnlyAnchored(HeroManager heroManager, bool isFromSlot, Transform uiElement)
    {
        // Runs the normal show first, which clears _isFromSlot and uiElement; both are then set
        // here. That refresh ran as a non-slot view and may have turned the management buttons on,
        // so a slot view hides them again below and turns off the interact circle.
        ShowHeroInfo(heroManager);
        #region 从卡位打开信息面板的处理
        _isFromSlot = isFromSlot;
        this.uiElement = uiElement; // 保存 UI 元素引用
        if (isFromSlot)
        {
            if (heroManager.heroUnit.isBlessed)
            {
                gene_bless_count_bg.SetActive(true);
            }
            else
            {
                gene_bless_count_bg.SetActive(false);
            }
            btn_rename.gameObject.SetActive(false);
            btn_sacrifice.gameObject.SetActive(false);
            btn_bury.gameObject.SetActive(false);
            btn_kickout.gameObject.SetActive(false);
            interact_circle.SetActive(false);
        }
        #endregion 从卡位打开信息面板的处理
    }

    /// <summary>
    /// Hides the card through the CanvasGroup, matching the show path, and clears cur_hero.
    /// Clearing it stops LateUpdate's follow and refresh. The linked UI closes with the card: the
    /// confirm popup, the general info tooltip and the guide arrow target.
    /// </summary>
    public void ClosePanel()
    {
        if (cur_hero != null)
        {
            cur_hero.DisableTreeHeal();
        }
        // The rename input is hidden so it does not reappear on the next hero.
        rename_input.SetActive(false);
        if (canvasGroup != null)
        {
            canvasGroup.alpha = 0f;
            canvasGroup.interactable = false;
            canvasGroup.blocksRaycasts = false;
        }
        else
        {
            gameObject.SetActive(false);
        }
        cur_hero = null;
        // Any confirm popup still open is closed together with the card.
        UIController.Instance.pnPopupComfirm.GetComponent<PnPopupComfirm>().Close();
        if (PnHeroManager.Instance != null)
        {
            PnHeroManager.Instance.RefreshRowOutlines();
        }
        UIController.Instance.pnGeneralInfo.GetComponent<PnGeneralInfo>().ClosePanel();
        UIController.Instance.ScreenGuidArrow.GetComponent<SceneGuidArrow>().RemoveTarget(gameObject);
        isBlessCountHovered = false;
        if (gene_bless_count_bg != null)
        {
            gene_bless_count_bg.SetActive(false);
        }
    }

    public void CloseGeneralInfoFromButton()
    {
        UIController.Instance.pnGeneralInfo.GetComponent<PnGeneralInfo>().ClosePanel();
    }

    public void PositionPanelBelowHero()
    {
        // Closes the card if there is no hero to follow.
        if (cur_hero == null)
        {
            ClosePanel();
            return;
        }
        if (cur_hero.heroUnit.isChild)
        {
            // The position is computed by CommonUtility.ComputeOffsetPosition from the hero's
            // mouse_move_down_node and the objects camera and render texture transforms. Children
            // are placed a further 30 units lower.
            transform.position = CommonUtility.ComputeOffsetPosition(transform, cur_hero.transform.Find("UI/OverHeadUIRoot/mouse_move_down_node"), MainController.Instance.ObjectsCamera.transform, MainController.Instance.RenderTexture.transform) + new Vector3(0, -30f, 0);
            return;
        }
        transform.position = CommonUtility.ComputeOffsetPosition(transform, cur_hero.transform.Find("UI/OverHeadUIRoot/mouse_move_down_node"), MainController.Instance.ObjectsCamera.transform, MainController.Instance.RenderTexture.transform);
    }

    public void PositionPanelAboveElement()
    {
        if (uiElement == null)
        {
            return;
        }
        // The card sits 50 units above the slot element in world space; without an element it
        // keeps its last position.
        transform.position = uiElement.position + new Vector3(0f, 50f, 0f);
    }
    #endregion 切换英灵面板

    #region 鼠标事件
    public void OnAdultBgEnter()
    {
        // Hovering a portrait shows its child found by StringTable.vny(), and leaving hides it
        // again.
        adult_bg.transform.Find(StringTable.vny()).gameObject.SetActive(true);
    }

    public void OnAdultBgExit()
    {
        adult_bg.transform.Find(StringTable.vny()).gameObject.SetActive(false);
    }

    public void OnChildBgEnter()
    {
        child_bg.transform.Find(StringTable.vny()).gameObject.SetActive(true);
    }

    public void OnChildBgExit()
    {
        child_bg.transform.Find(StringTable.vny()).gameObject.SetActive(false);
    }

    public void OnAdultPointerDown()
    {
        // 检查是否是鼠标左键按下
        if (Input.GetMouseButtonDown(0))
        {
            BeginPress();
        }
    }

    public void OnAdultPointerUp()
    {
        // 检查是否是鼠标左键抬起
        if (Input.GetMouseButtonUp(0))
        {
            ReleaseHeroPress();
        }
    }

    public void OnChildPointerDown()
    {
        // 检查是否是鼠标左键按下
        if (Input.GetMouseButtonDown(0))
        {
            BeginPress();
        }
    }

    public void OnChildPointerUp()
    {
        // 检查是否是鼠标左键抬起
        if (Input.GetMouseButtonUp(0))
        {
            ReleaseHeroPress();
        }
    }

    /// <summary>
    /// Starts timing a press. It is ignored with no hero, for a housed hero, or while a press is
    /// already being timed, so the first down time is kept.
    /// </summary>
    public void BeginPress()
    {
        if (cur_hero == null)
        {
            return;
        }
        if (cur_hero.heroUnit != null && cur_hero.heroUnit.isInHouse)
        {
            return;
        }
        if (_isMouseDown)
        {
            return;
        }
        _isMouseDown = true;
        _mouseDownTime = Time.time;
    }

    /// <summary>
    /// Ends a timed press. If the button still reads as held, it returns and leaves LateUpdate to
    /// finish. A release under 0.15 s counts as a click, and only a hold already begun is released.
    /// A longer press releases any grab, lets the player controller run OnMouseRelease if it still
    /// points at this hero, and then clears GrabGobj.
    /// </summary>
    public void ReleaseHeroPress()
    {
        if (!_isMouseDown || cur_hero == null)
        {
            return;
        }
        if (Input.GetMouseButton(0))
        {
            return;
        }
        if (Time.time - _mouseDownTime < MouseHoldThreshold)
        {
            if (cur_hero.isMouseDown)
            {
                cur_hero.ReleaseThrow(false);
            }
        }
        else
        {
            if (cur_hero.isGrab || cur_hero.isMouseDown)
            {
                cur_hero.ReleaseThrow(false);
            }
            PlayerController playerController = MainController.Instance.playerController;
            if (playerController != null)
            {
                if (playerController.mouseDownHero == cur_hero.gameObject || playerController.GrabGobj == cur_hero.gameObject)
                {
                    playerController.OnMouseRelease();
                }
                // GrabGobj is cleared even when it points at another object.
                playerController.GrabGobj = null;
            }
        }
        _isMouseDown = false;
    }

    /// <summary>
    /// Starts the interact circle. A zero timer with isHolding set lets TickInteractCircle fill
    /// content_interactiveArea, while the child found by StringTable.vqf() stays hidden until
    /// completion.
    /// </summary>
    public void ShowInteractCircle()
    {
        interact_circle.SetActive(true);
        holdTimer = 0f;
        isHolding = true;
        interact_circle.transform.Find("content_interactiveArea").gameObject.SetActive(true);
        interact_circle.transform.Find(StringTable.vqf()).gameObject.SetActive(false);
        mouseEnter_interactable = false;
    }

    public void CompleteInteractCircle()
    {
        // On completion the fill area is swapped for the StringTable.vqf() child, and the card is
        // marked as ready to interact.
        interact_circle.transform.Find("content_interactiveArea").gameObject.SetActive(false);
        interact_circle.transform.Find(StringTable.vqf()).gameObject.SetActive(true);
        mouseEnter_interactable = true;
    }

    public void ResetInteractCircleFirst()
    {
        // Hides the circle and stops its timer, leaving the StringTable.vqf() child active for the
        // next use.
        interact_circle.SetActive(false);
        isHolding = false;
        interact_circle.transform.Find("content_interactiveArea").gameObject.SetActive(false);
        interact_circle.transform.Find(StringTable.vqf()).gameObject.SetActive(true);
        mouseEnter_interactable = false;
    }

    /// <summary>
    /// At 60 fps each frame adds about 0.0167 s, so fillAmount reaches 1 after about 12 frames, at
    /// which point the timer is clamped to holdDuration.
    /// </summary>
    public void TickInteractCircle()
    {
        if (isHolding)
        {
            // 长按时显示动画进度
            holdTimer += Time.deltaTime;
            interact_circle.transform.Find("content_interactiveArea").GetComponent<Image>().fillAmount = holdTimer / holdDuration;

            // 判断是否完成长按
            if (holdTimer >= holdDuration)
            {
                holdTimer = holdDuration; // 固定为最大时间
                CompleteInteractCircle();
            }
        }
    }
    #endregion 鼠标事件

    #region 卡位与信息界面的其他工具
    /// <summary>
    /// Sends the hero to the altar. The checks run in order: hero present, alive, not already in
    /// the altar, and an altar that exists. addInAltar then decides whether the hero is accepted.
    /// Only after that does the hero leave its house, enter the grab state and get placed at the
    /// altar position.
    /// </summary>
    public void GrabHeroForSacrifice()
    {
        if (cur_hero == null || cur_hero.heroUnit == null)
        {
            UnityEngine.Debug.LogError(StringTable.tsg());
            return;
        }
        if (cur_hero.heroUnit.isDead)
        {
            UIController.Instance.PopUpDialog(MainController.Instance.i18N_Controller.I18N_Get("41131", null), StringTable.GetString154(), null, 0f);
            return;
        }
        if (cur_hero.heroUnit.isInAltar)
        {
            UIController.Instance.PopUpDialog(MainController.Instance.i18N_Controller.I18N_Get(StringTable.tsi(), null), StringTable.GetString154(), null, 0f);
            return;
        }
        if (TownMng.Instance == null || TownMng.Instance.altar == null)
        {
            UnityEngine.Debug.LogError("TownMng.Instance or TownMng.Instance.altar is null");
            return;
        }
        AltarController ac = TownMng.Instance.altar.GetComponent<AltarController>();
        if (ac == null)
        {
            UnityEngine.Debug.LogError("AltarController is null");
            return;
        }
        // Nothing is changed on the hero until the altar accepts it.
        bool canEnter = ac.addInAltar(cur_hero.gameObject);
        if (!canEnter)
        {
            return;
        }
        // LeaveHouse is called only for housed heroes, and its result decides whether the
        // house-exit layer mask is set.
        if (cur_hero.heroUnit.isInHouse && cur_hero.LeaveHouse(true, false))
        {
            Collider col = cur_hero.GetComponent<Collider>();
            if (col != null)
            {
                col.excludeLayers = 1 << 8;
            }
        }
        cur_hero.fsm.startActiveState(NpcBehavior.grab);
        // The final mask excludes layers 8 and 9 ((1<<8) | (1<<9) = 768) whether or not the house
        // branch ran, and that branch had set only layer 8.
        cur_hero.GetComponent<Collider>().excludeLayers = (1 << 8) | (1 << 9);
        ac.placeHeroInAltarPosition(cur_hero.gameObject);
    }

    /// <summary>
    /// 从营地队列里移除这个英灵
    /// </summary>
    public void KickOutHero()
    {
        // Evicts the hero from its assigned building, leaving the house first if the hero is
        // inside. Without an assigned building it shows a dialog and stops. The ability icons are
        // then rebuilt through UIController's pnHeroInfo.
        if (cur_hero.AssignedBuilding == null)
        {
            UIController.Instance.PopUpDialog(MainController.Instance.i18N_Controller.I18N_Get(StringTable.tru(), null), StringTable.GetString154(), null, 0f);
            return;
        }
        if (cur_hero.heroUnit.isInHouse)
        {
            cur_hero.LeaveHouse(true, false);
        }
        cur_hero.AssignedBuilding.EvictHeroResident(cur_hero.heroUnit);
        UIController.Instance.PopUpDialog(MainController.Instance.i18N_Controller.I18N_Get("80138", null), StringTable.se(), null, 0f);
        UIController.Instance.pnHeroInfo.GetComponent<PnHeroInfo>().RebuildAbilityIconsOnShow();
    }

    /// <summary>
    /// 点击按钮后，显示改名输入组件
    /// </summary>
    public void StartRenameCentered()
    {
        // Shows the rename input and centres the name text horizontally by setting its local x to
        // 0 while keeping y and z.
        rename_input.SetActive(true);
        heroName.transform.localPosition = new Vector3(0f, heroName.transform.localPosition.y, heroName.transform.localPosition.z);
        rename_input.GetComponent<RenameController>().ShowRenameFor(cur_hero);
    }

    /// <summary>
    /// 埋葬英灵
    /// </summary>
    public void OnBuryClicked()
    {
        if (cur_hero == null)
        {
            UnityEngine.Debug.LogError(StringTable.trn());
        }
        // Bury only asks for confirmation here; onBtnBury does the work when the popup's confirm
        // action runs.
        UIController.Instance.pnPopupComfirm.GetComponent<PnPopupComfirm>().Show(MainController.Instance.i18N_Controller.I18N_Get("40064", null), StringTable.jad(), onBtnBury, null, 510f);
    }

    private void onBtnBury()
    {
        // Uses cur_hero as it is when the popup is confirmed, then calls Die and closes the card.
        UnityEngine.Debug.Log(StringTable.tpv());
        cur_hero.Die();
        ClosePanel();
    }

    /// <summary>
    ///  将英雄带去酒馆推荐
    /// </summary>
    public void OnBarButtonClicked()
    {
        // Seats the hero at the bar decoration after a chain of checks, each ending in a dialog or
        // a log: hero present and alive, not already in the bar, a bar found with a DecorateBar
        // that is built, and staff room left. It then frees the hero from the altar and its house
        // before seating it.
        if (cur_hero == null || cur_hero.heroUnit == null)
        {
            UnityEngine.Debug.LogError("heroInfo or heroUnit is null");
            return;
        }
        if (cur_hero.heroUnit.isDead)
        {
            UIController.Instance.PopUpDialog(MainController.Instance.i18N_Controller.I18N_Get(StringTable.tqn(), null), StringTable.GetString154(), null, 0f);
            return;
        }
        if (cur_hero.heroUnit.isInBar)
        {
            UIController.Instance.PopUpDialog(MainController.Instance.i18N_Controller.I18N_Get("66032", null), StringTable.se(), null, 0f);
            return;
        }
        GameObject obj = TownMng.Instance.FindDecorate(Strings.StringTable.CachedString3335());
        if (obj == null)
        {
            UIController.Instance.PopUpDialog(MainController.Instance.i18N_Controller.I18N_Get("66029", null), StringTable.GetString154(), null, 0f);
            return;
        }
        DecorateBar bar = obj.GetComponent<DecorateBar>();
        if (bar == null)
        {
            UnityEngine.Debug.LogError("DecorateBar script is null");
            return;
        }
        if (!bar.data.is_build)
        {
            UIController.Instance.PopUpDialog(MainController.Instance.i18N_Controller.I18N_Get("66029", null), StringTable.GetString154(), null, 0f);
            return;
        }
        int staffNum = 0;
        // DataLabel is parsed as the staff limit, and an empty or non-numeric label skips this
        // check. A label of "3" with three residents counts as full.
        if (!string.IsNullOrEmpty(bar.DataLabel) && int.TryParse(bar.DataLabel, out staffNum) && bar.Residents.Count >= staffNum)
        {
            UIController.Instance.PopUpDialog(MainController.Instance.i18N_Controller.I18N_Get("66020", null), StringTable.GetString154(), null, 0f);
            return;
        }
        if (cur_hero.heroUnit.isInAltar && TownMng.Instance != null && TownMng.Instance.altar != null)
        {
            AltarController ac = TownMng.Instance.altar.GetComponent<AltarController>();
            if (ac != null)
            {
                ac.removeInAltar(cur_hero.gameObject);
            }
        }
        if (cur_hero.heroUnit.isInHouse && cur_hero.AssignedBuilding != null)
        {
            cur_hero.LeaveHouse(true, false);      // SitInDecorateBar then takes it off the residents
        }
        cur_hero.SitInDecorateBar(bar);
        UIController.Instance.PopUpDialog(MainController.Instance.i18N_Controller.I18N_Get("66035", null), StringTable.se(), null, 0f);
        ClosePanel();
    }
    #endregion 卡位与信息界面的其他工具

    #region 英雄交互之祝福
    /// <summary>
    /// 点击了祝福按钮
    /// </summary>
    public void OnBlessButtonClicked()
    {
        // Blessing goes through a confirm popup. The hero is captured in localHero, so the
        // confirmed action blesses the hero shown at click time even if the card has switched
        // since.
        if (cur_hero == null || cur_hero.heroUnit == null)
        {
            UnityEngine.Debug.LogError(StringTable.trn());
            return;
        }
        HeroManager localHero = cur_hero;
        PnPopupComfirm popup = UIController.Instance.pnPopupComfirm.GetComponent<PnPopupComfirm>();
        string message = MainController.Instance.i18N_Controller.I18N_Get("40038", null);
        string title = StringTable.jad();
        // 先创建确认按钮事件
        Action onClickBlessBtn = () =>
        {
            if (localHero == null || localHero.heroUnit == null)
            {
                UnityEngine.Debug.LogError("cur_hero or heroUnit is null");
                return;
            }
            // 检查祭坛上的另一个英雄是否已经祝福
            if (localHero.heroUnit.isInAltar && TownMng.Instance != null && TownMng.Instance.altar != null)
            {
                AltarController ac = TownMng.Instance.altar.GetComponent<AltarController>();
                if (ac != null)
                {
                    // 获取祭坛上的两个英雄
                    GameObject otherHeroObj = null;
                    // The partner is whichever altar slot does not hold this hero; a hero found in
                    // neither slot gets no partner check.
                    if (ac.hero1 != null && ac.hero1 == localHero.gameObject)
                    {
                        otherHeroObj = ac.hero2;
                    }
                    else if (ac.hero2 != null && ac.hero2 == localHero.gameObject)
                    {
                        otherHeroObj = ac.hero1;
                    }
                    if (otherHeroObj != null)
                    {
                        HeroManager otherHero = otherHeroObj.GetComponent<HeroManager>();
                        if (otherHero != null && otherHero.heroUnit != null && otherHero.heroUnit.isBlessed)
                        {
                            UIController.Instance.PopUpDialog(MainController.Instance.i18N_Controller.I18N_Get("40050", null), StringTable.GetString154(), null, 0f);
                            return;
                        }
                    }
                }
            }
            UnityEngine.Debug.Log("确认祝福按钮被点击");
            // Setting isBlessed is the whole blessing. The light effect and the achievement report
            // follow only when their managers exist, and then the card is refreshed.
            localHero.heroUnit.isBlessed = true;
            if (FXController.Instance != null && localHero.transform != null)
            {
                FXController.Instance.SpawnAtTransformWithDepth(FXController.Instance.fx_bless_light, localHero.transform, 15f);
            }
            if (SteamAchievementMng.Instance != null)
            {
                SteamAchievementMng.Instance.ReportHeroBlessed();
            }
            RequestRefresh();
        };
        popup.Show(message, title, onClickBlessBtn, null, 0f);
    }
    #endregion 英雄交互之祝福

    #region 技能与基因
    /// <summary>
    /// Reuses pooled icons. All are hidden first, then one per ability is reactivated or created in
    /// order, and hover handlers are attached only when an icon is created. Because those handlers
    /// look the key up by object, reassigning the key on each rebuild keeps a reused icon's tip
    /// matched to its current ability.
    /// </summary>
    public void RebuildAbilityIconsOnShow()
    {
        if (cur_hero == null || cur_hero.heroUnit == null)
        {
            return;
        }
        foreach (GameObject go in abilityItemList)
        {
            if (go != null)
            {
                go.SetActive(false);
            }
        }
        int i = 0;
        foreach (SpecialAbility sa in cur_hero.heroUnit.abilityUnits)
        {
            GameObject itemGo;
            if (i < abilityItemList.Count && abilityItemList[i] != null)
            {
                // 复用现有的
                itemGo = abilityItemList[i];
                itemGo.SetActive(true);
            }
            else
            {
                // 创建新的
                itemGo = Instantiate(specialAbilityIcon_prefab, specialAbilityContentTrans);
                abilityItemList.Add(itemGo);
                // 添加悬停事件
                InfoMouseEvent mouseEvent = itemGo.GetComponent<InfoMouseEvent>();
                if (mouseEvent == null)
                {
                    mouseEvent = itemGo.AddComponent<InfoMouseEvent>();
                }
                mouseEvent.OnEnterChanged += () =>
                {
                    if (abilityItemKeys.ContainsKey(itemGo))
                    {
                        ShowAbilityTip(abilityItemKeys[itemGo], itemGo.transform);
                    }
                };
                mouseEvent.OnExitChanged += () => { UIController.Instance.pnGeneralInfo.GetComponent<PnGeneralInfo>().ClosePanel(); };
            }
            // Without a sourceId the key is just the ability id; otherwise it is the id, the
            // StringTable.fuy() separator and the sourceId, which ShowAbilityTip splits apart
            // again.
            string itemKey = string.IsNullOrEmpty(sa.sourceId) ? sa.id : sa.id + StringTable.fuy() + sa.sourceId;
            abilityItemKeys[itemGo] = itemKey;
            // 设置特技图标的Image的sprite
            Transform spriteTrans = itemGo.transform.Find("Sprite");
            if (spriteTrans != null)
            {
                Image spriteImage = spriteTrans.GetComponent<Image>();
                if (spriteImage != null)
                {
                    // 从缓存获取图标
                    if (!_abilityIconCache.ContainsKey(sa.StatLabel))
                    {
                        // Each StatLabel path is loaded once and reused. Resources.Load returns
                        // null for a missing path, and that null is cached as well.
                        _abilityIconCache[sa.StatLabel] = Resources.Load<Sprite>(sa.StatLabel);
                    }
                    spriteImage.sprite = _abilityIconCache[sa.StatLabel];
                    spriteImage.SetNativeSize(); // 设置尺寸为原始尺寸
                }
            }
            i++;
        }
    }

    /// <summary>
    /// Turns a stored icon key back into an ability. It splits the key, reads the AbilityDatabase
    /// entry for the localised title, then finds the matching SpecialAbility on the hero, first by
    /// id and source and then by id alone.
    /// </summary>
    private void ShowAbilityTip(string itemKey, Transform anchor)
    {
        if (cur_hero == null || cur_hero.heroUnit == null)
        {
            UnityEngine.Debug.LogWarning(StringTable.voe());
            return;
        }
        if (string.IsNullOrEmpty(itemKey))
        {
            UnityEngine.Debug.LogWarning(StringTable.vof());
            return;
        }
        string abilityId = itemKey;
        string sourceId = null;
        if (itemKey.Contains(StringTable.fuy()))
        {
            // The key is split on '|'; the first part is the id and the second, if present, the
            // source.
            string[] parts = itemKey.Split('|');
            abilityId = parts[0];
            sourceId = parts.Length > 1 ? parts[1] : null;
        }
        AbilityData abilityData = AbilityDatabase.Get(abilityId);
        if (abilityData == null)
        {
            UnityEngine.Debug.LogWarning(StringTable.vog() + abilityId);
            return;
        }
        string format = MainController.Instance.i18N_Controller.I18N_Get(abilityData.GetTitle(), null);
        SpecialAbility ability = null;
        if (string.IsNullOrEmpty(sourceId))
        {
            ability = cur_hero.heroUnit.abilityUnits.Find(a => a.id == abilityId && string.IsNullOrEmpty(a.sourceId));
        }
        else
        {
            ability = cur_hero.heroUnit.abilityUnits.Find(a => a.id == abilityId && a.sourceId == sourceId);
        }
        // If no ability matches both id and source, any ability with the same id is taken.
        if (ability == null)
        {
            ability = cur_hero.heroUnit.abilityUnits.Find(a => a.id == abilityId);
        }
        if (ability == null)
        {
            UnityEngine.Debug.LogWarning(StringTable.voh() + abilityId + StringTable.voi() + sourceId);
            return;
        }
        UnityEngine.Debug.Log(StringTable.voj() + ability.id + StringTable.vok() + ability.sourceId + StringTable.gjx() + ability.Description + StringTable.vol() + ability.LocalizedName);
        string chance = ability.chance.ToString();
        string abilityName = ability.LocalizedName;
        // The localised title is used as a format string: {0} receives the chance and {1} the
        // ability name.
        string text = string.Format(format, chance, abilityName);
        UnityEngine.Debug.Log(StringTable.vom() + format + StringTable.GetString138() + chance + StringTable.GetString138() + abilityName);
        UIController.Instance.pnGeneralInfo.GetComponent<PnGeneralInfo>().ShowAtTarget(false, false, text, StringTable.GetString114(), new Vector3(0f, 0f, 0f), anchor);
    }

    /// <summary>
    /// Shows one icon per recognised character of RaceLabel, ignoring case. x and y share one
    /// sprite, and any other character is skipped without using a pool slot. For "AbXz" it gives
    /// three icons: a, b and xy.
    /// </summary>
    public void RebuildGeneIconsPlain()
    {
        if (cur_hero == null || cur_hero.heroUnit == null)
        {
            return;
        }
        foreach (GameObject go in geneItemList)
        {
            if (go != null)
            {
                go.SetActive(false);
            }
        }
        int index = 0;
        string genes = cur_hero.heroUnit.RaceLabel;
        for (int n = 0; n < genes.Length; n++)
        {
            Sprite geneSprite = null;
            switch (char.ToLowerInvariant(genes[n]))
            {
                case 'a':
                    geneSprite = gene_a;
                    break;
                case 'b':
                    geneSprite = gene_b;
                    break;
                case 'c':
                    geneSprite = gene_c;
                    break;
                case 'd':
                    geneSprite = gene_d;
                    break;
                case 'e':
                    geneSprite = gene_e;
                    break;
                case 'f':
                    geneSprite = gene_f;
                    break;
                case 'x':
                    geneSprite = gene_xy;
                    break;
                case 'y':
                    geneSprite = gene_xy;
                    break;
            }
            if (geneSprite != null)
            {
                GameObject geneGo;
                // Pool slots are filled from index 0 in order, and a new icon is created only when
                // the pool runs out.
                if (index < geneItemList.Count && geneItemList[index] != null)
                {
                    geneGo = geneItemList[index];
                    geneGo.SetActive(true);
                }
                else
                {
                    geneGo = Instantiate(gene_icon_prefab, gene_contentTrans);
                    geneItemList.Add(geneGo);
                }
                geneGo.GetComponent<Image>().sprite = geneSprite;
                index++;
            }
        }
    }
    #endregion 技能与基因

    #region Debug模式下的属性增加
    /// <summary>
    /// Debug helpers that act on debug_hero. They are reached from the debug buttons, and the age,
    /// level and stamina helpers also from the T, Y and U keys in LateUpdate.
    /// </summary>
    public void OnBtnDebugAgeAddClick()
    {
        if (debug_hero != null)
        {
            debug_hero.heroUnit.age++;
            RequestRefresh();
        }
    }

    public void OnBtnDebugSpFullClick()
    {
        // Sets stamina to MaxStamina, so the SP slider reads 1 on the refresh.
        debug_hero.heroUnit.stamina = debug_hero.heroUnit.MaxStamina;
        RequestRefresh();
    }

    public void OnBtnDebugLvAddClick()
    {
        // Level-up stops at the assigned building's MaxHeroLevel, the same limit the building info
        // tooltip shows.
        if (debug_hero.heroUnit.level >= debug_hero.AssignedBuilding.buildingUnit.MaxHeroLevel)
        {
            UIController.Instance.PopUpDialog(MainController.Instance.i18N_Controller.I18N_Get("00023", null), StringTable.GetString154(), null, 0f);
            return;
        }
        debug_hero.LevelUp();
        RequestRefresh();
    }

    public void OnBtnDebugGeneAddClick()
    {
        if (debug_hero != null)
        {
            // Calls the altar's addTimesPlusTo with 10 for the debug hero, then refreshes the
            // card.
            TownMng.Instance.altar.GetComponent<AltarController>().addTimesPlusTo(debug_hero.gameObject, 10);
            RequestRefresh();
        }
    }
    #endregion Debug模式下的属性增加
}
