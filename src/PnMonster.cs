/*
 * Drives the monster-generation panel from shared game state. Each frame, Update copies the
 * generator's progress and counts from MenuDataManager.genMonsterData into the slider and labels,
 * then applies the auto toggle. The toggle switches between manual mode, which shows the level-up
 * button, and auto mode, which shows the slots and difficulty controls of autoGenMonsterData.
 * Start wires the clicks and InfoMouseEvent hover events to handlers that open or close the shared
 * info panels on UIController. Slot edits write to slot_monster_id and then redraw through
 * RefreshAllSlots, where the value returned by StringTable.GetString114() marks an empty slot.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Strings;
/// <summary>
/// 生怪面板
/// </summary>
public class PnMonster : MonoBehaviour
{
    public bool isHold;
    public Transform Content;
    public Slider GenProgress;
    public GameObject GenCountTotal;
    public GameObject GenCountRemain;
    public UnityEngine.UI.Button btnLevelUp;
    public Toggle toggle_auto;
    public GameObject slots;
    public GameObject gen_manual;
    public UnityEngine.UI.Button btn_clear;
    public UnityEngine.UI.Button btn_dif_up;
    public UnityEngine.UI.Button btn_dif_down;
    public TextMeshProUGUI txt_dif_level;
    public GameObject bg_dif;
    /// <summary>
    /// Paired by index with slot_monster_id: RefreshAllSlots reads slot_monster_id[i] for every i
    /// below GenSlots.Length, so the slot data must have at least this many entries.
    /// </summary>
    public GameObject[] GenSlots;
    public GameObject debug_gen_add_btn;

    /// <summary>
    /// Guards InitMonsterUnlockState so InitCard runs on the purchase bars only once per panel
    /// instance, even if Start logic is reached again.
    /// </summary>
    private bool isUnlockStateInited;

    void Start()
    {
        // Each hover target gets a pair of handlers: entering shows a tooltip and leaving closes
        // it. The unlock state is set up last, after every listener is attached.
        toggle_auto.GetComponent<InfoMouseEvent>().OnEnterChanged += ShowAutoToggleTooltip;
        toggle_auto.GetComponent<InfoMouseEvent>().OnExitChanged += CloseGeneralInfoOnExit;
        toggle_auto.onValueChanged.AddListener(OnToggleAutoChanged);
        btnLevelUp.onClick.AddListener(() => LevelUpGenerator());
        btnLevelUp.GetComponent<InfoMouseEvent>().OnEnterChanged += ShowLevelUpCostInfo;
        btnLevelUp.GetComponent<InfoMouseEvent>().OnExitChanged += CloseLevelUpInfoPanels;
        btn_clear.onClick.AddListener(() => OnClearButtonClicked());
        btn_dif_up.onClick.AddListener(() => IncreaseDifficulty());
        btn_dif_down.onClick.AddListener(() => OnDifficultyDownClicked());
        bg_dif.GetComponent<InfoMouseEvent>().OnEnterChanged += OpenMonsterInfoOnHover;
        bg_dif.GetComponent<InfoMouseEvent>().OnExitChanged += CloseMonsterInfoOnExit;
        gen_manual.GetComponent<InfoMouseEvent>().OnEnterChanged += ShowManualGenerationInfo;
        gen_manual.GetComponent<InfoMouseEvent>().OnExitChanged += CloseGeneralInfoOnManualExit;
        debug_gen_add_btn.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => AddRemainingGenCount());
        InitMonsterUnlockState();
    }

    public void OnEnable()
    {
        // Runs on every activation of the panel. On the first activation Unity calls OnEnable
        // before Start, so this refresh can happen before InitCard.
        RefreshPurchaseBars();
    }

    /** 升级按钮监听*/
    public void LevelUpGenerator()
    {
        // The cost comes from the table row indexed by the current level, and both the
        // affordability check and the spend parse that same row. RefreshPurchaseBars and
        // UpdateLevelUpButtonInteratable disable the button once the level or generation count
        // reaches the table's end.
        if (int.Parse(GenMonsterLevelTable.GetRows()[MenuDataManager.Instance.genMonsterData.level].GetCost()) <= TownMng.Instance.CoinCount)
        {
            TownMng.Instance.TrySpendCurrency(StringTable.GetString490(), int.Parse(GenMonsterLevelTable.GetRows()[MenuDataManager.Instance.genMonsterData.level].GetCost()), StringTable.GetString114());
            MenuDataManager.Instance.genMonsterData.IncrementLevel();
            UpdateGenInfo();
            // Closes the old tooltip and reopens it so it shows the next level's cost while the
            // pointer still rests on the button. IsPointerInside is then set so InfoMouseEvent
            // keeps treating the pointer as inside.
            CloseLevelUpInfoPanels();
            ShowLevelUpCostInfo();
            btnLevelUp.GetComponent<InfoMouseEvent>().IsPointerInside = true;
        }
        else
        {
            UIController.Instance.ShowTip(MainController.Instance.i18N_Controller.GetText("not_enough_resource", null), StringTable.GetString154(), null, 0f);
        }
    }

    /// <summary>
    /// 选中怪物卡（从背包里到槽位里）
    /// </summary>
    /// <param name="monsterId">怪物id</param>
    public void ReplaceSlotMonster(string monsterId)
    {
        // Rejects a monster that is already equipped, so one id never fills two slots.
        if (MenuDataManager.Instance.autoGenMonsterData.slot_monster_id.ContainsValue(monsterId))//如果已经包含这个键，那么直接返回
        {
            UIController.Instance.ShowTip(MainController.Instance.i18N_Controller.GetText("gen_monster_ALREADY_equipped", null), StringTable.GetString154(), null, 0f);
            return;
        }
        //先找有没有空的，优先填补，如果有的话，不会报替换警告
        if (!MenuDataManager.Instance.autoGenMonsterData.slot_monster_id.ContainsValue(StringTable.GetString114()))
        {
            // When no slot holds the empty marker, only this warning appears. The loop below then
            // finds nothing, so a full set such as {0:"a",1:"b"} stays unchanged.
            UIController.Instance.ShowTip(MainController.Instance.i18N_Controller.GetText("gen_monster_must_unequip", null), StringTable.GetString154(), null, 0f);
        }
        // Fills only the lowest-indexed empty slot, redraws, and returns, so each call equips at
        // most one slot.
        for (int i = 0; i < MenuDataManager.Instance.autoGenMonsterData.slot_monster_id.Count; i++)
        {
            if (MenuDataManager.Instance.autoGenMonsterData.slot_monster_id[i] == StringTable.GetString114())
            {
                MenuDataManager.Instance.autoGenMonsterData.slot_monster_id[i] = monsterId;
                RefreshAllSlots();
                return;
            }
        }

    }
    //高级自动生怪：难度减按钮，难度-1
    public void OnDifficultyDownClicked()
    {
        // Difficulty has a floor of 1. For example, 2 becomes 1, and pressing again at 1 shows the
        // limit tip, which uses the same key as the upper bound.
        if (MenuDataManager.Instance.autoGenMonsterData.dif_level > 1)
        {
            MenuDataManager.Instance.autoGenMonsterData.dif_level -= 1;
            UpdateDifficultyLabel();
        }
        else
        {
            UIController.Instance.ShowTip(MainController.Instance.i18N_Controller.GetText("max_diff_limit", null), StringTable.GetString154(), null, 0f);
        }
    }
    //鼠标进入：显示怪物信息面板
    public void OpenMonsterInfoOnHover()
    {
        UIController.Instance.pnMonsterInfo.GetComponent<PnMonsterInfo>().ShowAttrInfo();
    }
    //鼠标离开：关闭怪物信息面板
    public void CloseMonsterInfoOnExit()
    {
        UIController.Instance.pnMonsterInfo.GetComponent<PnMonsterInfo>().ClosePanel();
    }
    public void RefreshPurchaseBars()
    {
        // Iterating a Transform visits only direct children, so bars nested deeper are not
        // refreshed.
        foreach (Transform child in Content)
        {
            if (child.GetComponent<BarMonsterPurchase>() != null)
            {
                child.GetComponent<BarMonsterPurchase>().RefreshMonsterView();
            }
        }
        // Disables level-up once level reaches the row count, because LevelUpGenerator indexes the
        // rows by level. Update rewrites this flag every frame through UpdateGenInfo.
        if (MenuDataManager.Instance.genMonsterData.level >= GenMonsterLevelTable.GetRows().Count)
        {
            btnLevelUp.interactable = false;
        }
        else
        {
            btnLevelUp.interactable = true;
        }
    }
    //难度增加按钮
    public void IncreaseDifficulty()
    {

        // Three outcomes. Below the unlocked maximum, the level rises by one. At the unlocked
        // maximum but below the absolute maximum, the must-upgrade tip appears; for example, with
        // unlocked 3, max 5 and current 3. Otherwise the limit tip appears.
        if (MenuDataManager.Instance.autoGenMonsterData.dif_level < MenuDataManager.Instance.autoGenMonsterData.GetUnlockedMaxDifficulty())
        {
            MenuDataManager.Instance.autoGenMonsterData.dif_level += 1;
            UpdateDifficultyLabel();
        }
        else
        {
            if (MenuDataManager.Instance.autoGenMonsterData.dif_level < MenuDataManager.Instance.autoGenMonsterData.GetMaxDifficulty())
            {
                UIController.Instance.ShowTip(MainController.Instance.i18N_Controller.GetText("must_upgrade_max_diff", null), StringTable.GetString154(), null, 0f);
            }
            else
            {
                UIController.Instance.ShowTip(MainController.Instance.i18N_Controller.GetText("max_diff_limit", null), StringTable.GetString154(), null, 0f);
            }
        }
    }

    private void OnToggleAutoChanged(bool isOn)
    {
        // Refreshes the hint to the new state at once. isOn is not needed because the tooltip
        // reads toggle_auto.isOn itself.
        ShowAutoToggleTooltip();
    }


    public void CloseLevelUpInfoPanels()
    {
        // Closes both panels because ShowLevelUpCostInfo may have opened either one.
        UIController.Instance.pnCostInfo.GetComponent<PnCostInfo>().ClosePanel();
        UIController.Instance.pnGeneralInfo.GetComponent<PnGeneralInfo>().ClosePanel();
    }
    public void CloseGeneralInfoOnExit()
    {
        UIController.Instance.pnGeneralInfo.GetComponent<PnGeneralInfo>().ClosePanel();
    }

    private void InitMonsterUnlockState()
    {
        if (isUnlockStateInited) { return; }
        foreach (Transform child in Content)
        {
            if (child.GetComponent<BarMonsterPurchase>() != null)
            {
                child.GetComponent<BarMonsterPurchase>().InitCard();
            }
        }
        isUnlockStateInited = true;
    }

    private void UpdateGenInfo()
    {
        // The debug button is visible only when both debug flags are set.
        if (MainController.Instance.isDebugMode && MainController.Instance.isOpenDebugMode) debug_gen_add_btn.SetActive(true);
        else debug_gen_add_btn.SetActive(false);

        // A total time of zero is recalculated first, because the division below would otherwise
        // give infinity or NaN for the slider.
        if (MenuDataManager.Instance.genMonsterData.total_time == 0f)
        {
            MenuDataManager.Instance.genMonsterData.RecalculateTotalTime();
        }

        // The slider value is the elapsed fraction: 3 seconds into a 12-second cycle gives 0.25.
        GenProgress.value = MenuDataManager.Instance.genMonsterData.current_progress_time / MenuDataManager.Instance.genMonsterData.total_time;
        GenCountTotal.GetComponent<TextMeshProUGUI>().text = MenuDataManager.Instance.genMonsterData.MaxGenCount.ToString();
        GenCountRemain.GetComponent<TextMeshProUGUI>().text = MenuDataManager.Instance.genMonsterData.gen_count_remain.ToString();
        UpdateLevelUpButtonInteratable();
    }

    private void UpdateLevelUpButtonInteratable()
    {
        // Compares against the generation count in the last table row. For example, if that row
        // holds "10" and MaxGenCount is 10, the button is disabled. This runs every frame and so
        // overrides the level-based flag set in RefreshPurchaseBars.
        if (MenuDataManager.Instance.genMonsterData.MaxGenCount >= int.Parse(GenMonsterLevelTable.GetRows()[GenMonsterLevelTable.GetRows().Count - 1].GetGenCount()))
        {
            btnLevelUp.interactable = false;
        }
        else
        {
            btnLevelUp.interactable = true;
        }
    }

    /// <summary>
    /// 每帧刷新
    /// </summary>
    void Update()
    {
        // Gen info refreshes before the auto mode is applied. Because both run every frame, the
        // panel follows the toggle without a separate listener.
        UpdateGenInfo();
        ApplyAutoModeFromToggle();
    }

    #region UI_Events
    public void ShowAutoToggleTooltip()
    {
        // Picks one of three texts: disabled, on or off. All three are anchored at the position of
        // the toggle's Img_On child.
        if (toggle_auto.interactable == false)
        {
            UIController.Instance.pnGeneralInfo.GetComponent<PnGeneralInfo>().ShowHint(false, false, MainController.Instance.i18N_Controller.Translate("cannot_toggle_auto", null), StringTable.GetString114(), toggle_auto.transform.Find("Img_On").position);
        }
        else
        {
            if (toggle_auto.isOn)
            {
                UIController.Instance.pnGeneralInfo.GetComponent<PnGeneralInfo>().ShowHint(false, false, MainController.Instance.i18N_Controller.GetText("alert_turn_on_auto", null), StringTable.GetString114(), toggle_auto.transform.Find("Img_On").position);
            }
            else
            {
                UIController.Instance.pnGeneralInfo.GetComponent<PnGeneralInfo>().ShowHint(false, false, MainController.Instance.i18N_Controller.GetText("alert_turn_off_auto", null), StringTable.GetString114(), toggle_auto.transform.Find("Img_On").position);
            }
        }
    }

    public void ShowLevelUpCostInfo()
    {
        // Recomputes interactable first, so the branch reflects the current generation count and
        // not a stale flag.
        UpdateLevelUpButtonInteratable();
        if (btnLevelUp.interactable)
        {
            UIController.Instance.pnCostInfo.GetComponent<PnCostInfo>().ShowGenMonsterCost();
        }
        else if (MainController.Instance.isDemo)
        {
            UIController.Instance.pnGeneralInfo.GetComponent<PnGeneralInfo>().ShowHint(false, false, MainController.Instance.i18N_Controller.GetText(StringTable.DemoLevelLimitKey(), null), StringTable.GetString114(), btnLevelUp.transform.position);
        }
        else
        {
            UIController.Instance.pnGeneralInfo.GetComponent<PnGeneralInfo>().ShowHint(false, false, MainController.Instance.i18N_Controller.GetText(StringTable.MaxLevelReachedKey(), null), StringTable.GetString114(), btnLevelUp.transform.position);
        }
    }

    public void ShowManualGenerationInfo()
    {
        UIController.Instance.pnGeneralInfo.GetComponent<PnGeneralInfo>().ShowHint(false, false, MainController.Instance.i18N_Controller.Translate(StringTable.ManualGenerationInfoKey(), null), StringTable.GetString114(), gen_manual.transform.position);
    }

    public void CloseGeneralInfoOnManualExit()
    {
        UIController.Instance.pnGeneralInfo.GetComponent<PnGeneralInfo>().ClosePanel();
    }

    /// <summary>
    /// debug按钮，额外生成一个怪物
    /// </summary>
    public void AddRemainingGenCount()
    {
        // Adds one pending generation outside the normal timer and refreshes the labels
        // immediately.
        MenuDataManager.Instance.genMonsterData.gen_count_remain++;
        UpdateGenInfo();
    }
    /// <summary>
    /// 从槽位里移除怪物
    /// </summary>
    /// <param name="index"></param>
    public void RemoveMonsterFromSlot(int index)
    {
        // Writing the empty marker makes RefreshAllSlots hide this slot's image and outer ring.
        MenuDataManager.Instance.autoGenMonsterData.slot_monster_id[index] = StringTable.GetString114();
        RefreshAllSlots();
    }
    /// <summary>
    /// 槽位清理按钮
    /// </summary>
    public void OnClearButtonClicked()
    {
        // Clearing is refused in Boss and Defense modes; in every other mode all units in
        // TownMng.monsters are killed.
        if (TownMng.Instance.game_mode == WaveType.Boss || TownMng.Instance.game_mode == WaveType.Defense)
        {
            UIController.Instance.ShowTip(MainController.Instance.i18N_Controller.GetText("alert_clear_monster", null), StringTable.GetString154(), null, 0f);
        }
        else
        {
            TownMng.Instance.KillUnits(TownMng.Instance.monsters);
        }
    }

    public void ApplyAutoModeFromToggle()
    {
        // The toggle is the source of truth every frame: it writes is_auto_gen_mode and swaps
        // which controls are shown. SyncAutoToggle copies in the opposite direction, from the
        // saved mode to the toggle.
        if (toggle_auto.isOn)
        {
            MenuDataManager.Instance.autoGenMonsterData.is_auto_gen_mode = true;
            btnLevelUp.gameObject.SetActive(false);
            slots.SetActive(true);
            gen_manual.SetActive(false);
            RefreshAllSlots();
            UpdateDifficultyLabel();
        }
        else
        {
            MenuDataManager.Instance.autoGenMonsterData.is_auto_gen_mode = false;
            btnLevelUp.gameObject.SetActive(true);
            slots.SetActive(false);
            gen_manual.SetActive(true);
        }
        // The auto toggle can be used only while the altar unit's level is at least 1.
        if (TownMng.Instance.altar.GetComponent<AltarController>().altarUnit.level >= 1)
        {
            toggle_auto.interactable = true;
        }
        else
        {
            toggle_auto.interactable = false;
        }
    }

    /// <summary>
    /// 刷新生怪卡槽
    /// </summary>
    public void RefreshAllSlots()
    {
        for (int i = 0; i < GenSlots.Length; i++)
        {
            //判断字段是否为空字段
            if (MenuDataManager.Instance.autoGenMonsterData.slot_monster_id[i] != StringTable.GetString114())
            {
                // A filled slot shows the image child under Mask named by GetString211 and loads
                // its sprite from Resources at the prefix plus the monster id.
                GenSlots[i].transform.Find("Mask").Find(StringTable.GetString211()).gameObject.SetActive(true);
                //加载图片
                Sprite sp = Resources.Load<Sprite>(StringTable.MonsterSpritePathPrefix() + MenuDataManager.Instance.autoGenMonsterData.slot_monster_id[i]);
                GenSlots[i].transform.Find("Mask").Find(StringTable.GetString211()).GetComponent<Image>().sprite = sp;
                GenSlots[i].transform.Find("Mask").Find(StringTable.GetString211()).GetComponent<Image>().SetNativeSize();
                // Converts the sprite's pixel pivot into the normalized RectTransform pivot so the
                // art sits as authored. For example, a pivot of (64,32) on a 128x128 sprite
                // becomes (0.5,0.25).
                GenSlots[i].transform.Find("Mask").Find(StringTable.GetString211()).GetComponent<RectTransform>().pivot = new Vector2(sp.pivot.x / sp.rect.width, sp.pivot.y / sp.rect.height);
                GenSlots[i].transform.Find("Img_Bg_OutRing").gameObject.SetActive(true);

            }
            else
            {
                GenSlots[i].transform.Find("Mask").Find(StringTable.GetString211()).gameObject.SetActive(false);
                GenSlots[i].transform.Find("Img_Bg_OutRing").gameObject.SetActive(false);

            }
        }
    }

    /// <summary>
    /// 刷新生怪的难度等级的数值
    /// </summary>
    public void UpdateDifficultyLabel()
    {
        // Language index 0 shows the Roman numeral alone. Every other language prefixes the
        // translated label and the GetString138 separator.
        if (UIController.Instance.pnSetting.GetComponent<PnSetting>().settingData.language != 0)
        {
            txt_dif_level.text = MainController.Instance.i18N_Controller.GetText("gen_monster_diff", null) + StringTable.GetString138() + CommonUtility.IntStringToRoman(MenuDataManager.Instance.autoGenMonsterData.dif_level.ToString());
        }
        else
        {
            txt_dif_level.text = CommonUtility.IntToRoman(MenuDataManager.Instance.autoGenMonsterData.dif_level);
        }
    }

    public void SyncAutoToggle()
    {
        if (MenuDataManager.Instance.autoGenMonsterData.is_auto_gen_mode)
        {
            // Setting isOn fires onValueChanged when the value changes, so syncing can also open
            // the auto-toggle hint through OnToggleAutoChanged.
            toggle_auto.isOn = true;
            btnLevelUp.gameObject.SetActive(false);
            slots.SetActive(true);
            gen_manual.SetActive(false);
            RefreshAllSlots();
        }
        else
        {
            toggle_auto.isOn = false;
            btnLevelUp.gameObject.SetActive(true);
            slots.SetActive(false);
            gen_manual.SetActive(true);
        }
    }
    #endregion
}
