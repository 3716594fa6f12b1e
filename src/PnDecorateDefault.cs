/*
 * Drives a floating panel that tracks a chosen building on screen and shows its controls:
 * level-up, replace and recycle buttons with hover tooltips, a cooldown timer for some building
 * types, a goblin image and coin slider for building id 20012, resident portraits for bar
 * buildings and an egg-join toggle for backpack buildings. ShowBuildingInfo opens the full panel
 * and sets isOpen, while ShowBuildingAfterDelay shows a reduced view only when the full panel is
 * not open and can hide it again after a delay. LateUpdate repositions the panel and refreshes the
 * goblin and timer views every frame. Awake wires the three main buttons, and init must be called
 * separately to load sprites and wire the info, egg toggle and egg hint controls. GrabHero starts
 * a hero drag, which Update ends on left mouse release before refreshing the residents.
 */
using System.Collections;
using System.Collections.Generic;
using Strings;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PnDecorateDefault : MonoBehaviour
{
    public GameObject LevelUp_Button;
    public GameObject Replace_Button;
    public GameObject Recycle_Button;
    public GameObject Resident_prefab;
    public GameObject Resident_Content;
    public GameObject Resident_ScrollVeiw;
    /// <summary>
    /// Shown only while both debug flags on MainController are set, and re-checked every frame in
    /// LateUpdate.
    /// </summary>
    public GameObject btn_debug_cd_finish;
    public GameObject img_goblin;
    public GameObject egg_join;
    public Toggle toggle_egg_join;
    public GameObject egg_hint;
    public GameObject img_egg_hint;
    public Button btn_info;

    /// <summary>
    /// Both goblin sprites are replaced by Resources.Load when init runs, so values assigned in the
    /// Inspector do not survive init.
    /// </summary>
    public Sprite img_goblin_sprite;
    public Sprite img_goblin_sprite_gray;
    public GameObject coin_slider;
    public GameObject t_name;
    public TextMeshProUGUI timer_text;
    public GameObject building;
    /// <summary>
    /// Portrait instances under Resident_Content; entry i shows residentIds[i] or an empty slot,
    /// and RefreshResidents grows or trims this list to the bar's slot count.
    /// </summary>
    public List<GameObject> residents_frame = new List<GameObject>();

    /// <summary>
    /// Holds the whole minutes of the cooldown display, not the auto-hide delay passed to
    /// ShowBuildingAfterDelay.
    /// </summary>
    private int lifeTime;
    /// <summary>
    /// Pending auto-hide started by ShowBuildingAfterDelay; null when none is running.
    /// </summary>
    private Coroutine coroutine;

    /// <summary>
    /// Set only at the end of ShowBuildingInfo and cleared by ClosePanel; while true,
    /// ShowBuildingAfterDelay leaves the panel as it is.
    /// </summary>
    public bool isOpen;

    /// <summary>
    /// Drag state shared by GrabHero, Update and ReleaseGrabbedHero.
    /// </summary>
    private bool isGrabbingHero;
    private HeroManager grabbedHero;

    void Awake()
    {
        // The level-up click does more than refresh: RefreshAfterLevelUp performs the upgrade
        // through PnDecorate first.
        LevelUp_Button.GetComponent<Button>().onClick.AddListener(RefreshAfterLevelUp);
        Replace_Button.GetComponent<Button>().onClick.AddListener(OnReplaceClicked);
        Recycle_Button.GetComponent<Button>().onClick.AddListener(OnRecycleClicked);

        // Hover enter and exit events from InfoMouseEvent open and close the matching tooltip for
        // each button.
        LevelUp_Button.GetComponent<InfoMouseEvent>().OnEnterChanged += ShowLevelUpInfo;
        LevelUp_Button.GetComponent<InfoMouseEvent>().OnExitChanged += CloseLevelUpPanels;

        Replace_Button.GetComponent<InfoMouseEvent>().OnEnterChanged += ShowReplaceHint;
        Replace_Button.GetComponent<InfoMouseEvent>().OnExitChanged += CloseReplaceInfo;

        Recycle_Button.GetComponent<InfoMouseEvent>().OnEnterChanged += ShowRecycleInfo;
        Recycle_Button.GetComponent<InfoMouseEvent>().OnExitChanged += CloseRecycleInfo;
    }

    void Update()
    {
        // Release happens only on the frame the left button goes up while a grab started by
        // GrabHero is still recorded.
        if (isGrabbingHero && grabbedHero != null && Input.GetMouseButtonUp(0))
        {
            ReleaseGrabbedHero();
        }
    }

    public void LateUpdate()
    {
        if (building != null)
        {
            // Positioning in LateUpdate uses the building's location after other scripts have
            // moved it this frame.
            FollowBuildingTransform();

            if (building.GetComponent<DecorateController>().data.id == 20012)
            {
                img_goblin.SetActive(true);

                if (building.GetComponent<DecorateTaxStation>().theif != null)
                {
                    img_goblin.GetComponent<Image>().sprite = img_goblin_sprite;
                    coin_slider.SetActive(true);
                    // The float cast avoids integer division: stealTotalCoin 30 against a second
                    // steal setting of "120" gives 0.25, where int division would give 0.
                    coin_slider.GetComponent<Slider>().value
                        = (float)building.GetComponent<DecorateTaxStation>().data.stealTotalCoin / int.Parse(building.GetComponent<DecorateTaxStation>().data.GetStealSettings()[1]);
                }
                else
                {
                    img_goblin.GetComponent<Image>().sprite = img_goblin_sprite_gray;
                    coin_slider.GetComponent<Slider>().value = 0;
                    coin_slider.SetActive(false);
                }
            }
            else
            {
                img_goblin.SetActive(false);
                coin_slider.SetActive(false);
            }
        }

        if (MainController.Instance.isDebugMode && MainController.Instance.isOpenDebugMode)
        {
            btn_debug_cd_finish.SetActive(true);
        }
        else
        {
            btn_debug_cd_finish.SetActive(false);
        }

        if (building != null)
        {
            // Only these four building types show a cooldown timer.
            if (building.GetComponent<DecorateController>() is DecorateMagicTower
            || building.GetComponent<DecorateController>() is DecorateSlimePaotai
            || building.GetComponent<DecorateController>() is DecorateField
            || building.GetComponent<DecorateController>() is DecorateTownBuff)
            {
                // Example: cd_current 125 gives lifeTime 2 and seconds 5, which are passed to the
                // format string from ZZStrData entry 3258.
                lifeTime = Mathf.FloorToInt(building.GetComponent<DecorateController>().data.cd_current / 60);
                int seconds = Mathf.FloorToInt(building.GetComponent<DecorateController>().data.cd_current % 60);
                timer_text.text = string.Format(ZZStrData.Str(3258), lifeTime, seconds);

                // The timer is hidden once the cooldown reaches zero; LateUpdate never shows it
                // again, only ShowBuildingInfo does.
                if (building.GetComponent<DecorateController>().data.cd_current <= 0)
                {
                    timer_text.transform.parent.gameObject.SetActive(false);
                }
            }
        }
    }


    [System.Reflection.Obfuscation(Exclude = true)]
    public void OnBtnDebugCDFinish()
    {
        // Zeroing the cooldown lets the next LateUpdate hide the timer.
        building.GetComponent<DecorateController>().data.cd_current = 0;
    }

    [System.Reflection.Obfuscation(Exclude = true)]
    public void init()
    {
        img_goblin_sprite = Resources.Load<Sprite>("Small-RPG-GUI-Pack/Sprites/CustomSprite/interface/BuildingWindow_1/resident/monster_mail");
        img_goblin_sprite_gray = Resources.Load<Sprite>("Small-RPG-GUI-Pack/Sprites/CustomSprite/interface/BuildingWindow_1/resident/monster_none");

        // Each call adds these handlers again, so calling init more than once makes each hover or
        // toggle event run its handler several times.
        btn_info.GetComponent<InfoMouseEvent>().OnEnterChanged += ShowInfoPanel;
        btn_info.GetComponent<InfoMouseEvent>().OnExitChanged += CloseInfoPanel;
        toggle_egg_join.onValueChanged.AddListener(OnEggJoinToggled);

        img_egg_hint.GetComponent<InfoMouseEvent>().OnEnterChanged += ShowEggHintTooltip;//显示文本介绍。
        img_egg_hint.GetComponent<InfoMouseEvent>().OnExitChanged += CloseGeneralInfo;//关闭文本介绍。
    }

    public void CloseGeneralInfo()
    {
        UIController.instance.pnGeneralInfo.GetComponent<PnGeneralInfo>().ClosePanel();
    }

    public void ShowEggHintTooltip()
    {
        UIController.instance.pnGeneralInfo.GetComponent<PnGeneralInfo>().ShowHint(false, false, MainController.Instance.i18N_Controller.Get("egg_join_hint_title"),
              StringTable.GetString114(),
              img_egg_hint.transform.position);
    }

    /// <summary>
    /// If the full panel is open, the call only cancels any pending auto-hide and returns without
    /// retargeting. Otherwise it switches to the given building and shows the panel with level-up
    /// and replace hidden; a lifetime of 0 or less keeps it visible until something else hides it.
    /// </summary>
    public void ShowBuildingAfterDelay(BuildingController buolding, float lifetime = 0)
    {
        if (isOpen)
        {
            if (coroutine != null)
            {
                StopCoroutine(coroutine);
            }
            return;
        }

        building = buolding.gameObject;
        gameObject.SetActive(true);
        LevelUp_Button.SetActive(false);
        Replace_Button.SetActive(false);
        RefreshBuildingView();
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
        }
        // StartCoroutine needs an active object, so the delayed hide is only scheduled when the
        // panel is active in the hierarchy.
        if (lifetime > 0 && gameObject.activeInHierarchy)
        {
            coroutine = StartCoroutine(CoStartLateEnabled(lifetime));
        }
    }

    /// <summary>
    /// Hides the panel after the delay and clears the handle so later calls do not try to stop a
    /// finished coroutine; isOpen is left unchanged.
    /// </summary>
    IEnumerator CoStartLateEnabled(float lifeTime)
    {
        yield return new
        WaitForSeconds(lifeTime);
        gameObject.SetActive(false);
        this.coroutine = null;
    }

    /// <summary>
    /// Requires the building to carry DecorateBigBackpack; ShowBuildingInfo only shows the toggle
    /// for such buildings.
    /// </summary>
    public void OnEggJoinToggled(bool isOn)
    {
        if (isOn)
        {
            this.building.GetComponent<DecorateBigBackpack>().ActivateJoinEggMode();
        }
        else
        {
            this.building.GetComponent<DecorateBigBackpack>().DisableJoinEgg();
        }
    }

    public void ShowInfoPanel()
    {
        UIController.instance.pnDecorateInfo.GetComponent<PnDecorateInfo>().ShowAtAnchorAbove(building.GetComponent<DecorateController>().data, btn_info.transform);
    }

    public void CloseInfoPanel()
    {
        UIController.instance.pnDecorateInfo.GetComponent<PnDecorateInfo>().ClosePanel();
    }

    public void ShowLevelUpInfo()
    {
        // At or above max level a general hint is shown instead of the level-up preview;
        // GetMaxLevel returns text that is parsed here.
        if (building.GetComponent<DecorateController>().data.lv >= int.Parse(building.GetComponent<DecorateController>().data.GetMaxLevel()))
        {
            UIController.instance.pnGeneralInfo.GetComponent<PnGeneralInfo>().ShowHint(false, false, MainController.Instance.i18N_Controller.Translate("LevUpPanel"),
            StringTable.GetString114(), LevelUp_Button.transform.position);
        }
        else
        {
            UIController.instance.pnDecorateLvupInfo.GetComponent<PnDecorateLvupInfo>().Show(building.GetComponent<DecorateController>().data, LevelUp_Button.transform);
        }

    }

    public void CloseLevelUpPanels()
    {
        UIController.instance.pnGeneralInfo.GetComponent<PnGeneralInfo>().ClosePanel();
        UIController.instance.pnDecorateLvupInfo.GetComponent<PnDecorateLvupInfo>().ClosePanel();
        // Cleared here, and set back to true by RefreshAfterLevelUp right after it reopens the
        // tooltip, since the pointer is still over the button.
        LevelUp_Button.GetComponent<InfoMouseEvent>().IsPointerInside = false;
    }

    public void ShowReplaceHint()
    {
        UIController.instance.pnGeneralInfo.GetComponent<PnGeneralInfo>().ShowHint(false, false, MainController.Instance.i18N_Controller.Translate("ReplacePanel"), StringTable.GetString114(), Replace_Button.transform.position);
    }

    public void CloseReplaceInfo()
    {
        UIController.instance.pnGeneralInfo.GetComponent<PnGeneralInfo>().ClosePanel();
    }

    public void ShowRecycleInfo()
    {
        UIController.instance.pnGeneralInfo.GetComponent<PnGeneralInfo>().ShowHint(false, false, MainController.Instance.i18N_Controller.Translate("RecyclePanel"), StringTable.GetString114(), Recycle_Button.transform.position);
    }

    public void CloseRecycleInfo()
    {
        UIController.instance.pnGeneralInfo.GetComponent<PnGeneralInfo>().ClosePanel();
    }

    public void RefreshAfterLevelUp()
    {
        // The upgrade itself is delegated to the entry PnDecorate finds for this building, and the
        // view is refreshed afterwards.
        UIController.instance.pnDecorate.GetComponent<PnDecorate>().FindBarByIdThird(building.GetComponent<DecorateController>()).TryUpgradeFromPanel();
        if (building.GetComponent<DecorateController>() is DecorateBar)
        {
            RefreshResidents();
        }

        RefreshBuildingView();
        // Closing then reopening the tooltip makes it show data for the new level.
        CloseLevelUpPanels();
        ShowLevelUpInfo();
        LevelUp_Button.GetComponent<InfoMouseEvent>().IsPointerInside = true;
    }

    public void OnReplaceClicked()
    {
        UIController.instance.pnDecorate.GetComponent<PnDecorate>().FindBarByIdThird(building.GetComponent<DecorateController>()).OnBuild();
        UIController.instance.HideCellMask();
    }

    public void OnRecycleClicked()
    {
        // Recycling a bar is blocked while the bar_data held by MenuDataManager still lists
        // residents; an alert is shown instead.
        if (building.GetComponent<DecorateController>() is DecorateBar && MenuDataManager.Instance.bar_data.residents.Count > 0)
        {
            UIController.instance.ShowAlertHint(MainController.Instance.i18N_Controller.Get("LevUpPanel"),
           StringTable.GetString154(), null, 0.0f);
        }
        else
        {
            UIController.instance.pnDecorate.GetComponent<PnDecorate>().FindBarByIdThird(building.GetComponent<DecorateController>()).PlaceDecorateFromDetail();
            UIController.instance.HideCellMask();
        }
    }

    public void ClosePanel()
    {
        gameObject.SetActive(false);
        LevelUp_Button.SetActive(false);
        isOpen = false;
    }

    public void RefreshBuildingView()
    {
        if (building == null)
        {
            return;
        }

        FollowBuildingTransform();

        // Same goblin and coin slider logic as LateUpdate, run once so the panel is correct before
        // the next frame.
        if (building.GetComponent<DecorateController>().data.id == 20012)
        {
            img_goblin.SetActive(true);

            if (building.GetComponent<DecorateTaxStation>().theif != null)
            {
                img_goblin.GetComponent<Image>().sprite = img_goblin_sprite;
                coin_slider.SetActive(true);
                coin_slider.GetComponent<Slider>().value
                    = (float)building.GetComponent<DecorateTaxStation>().data.stealTotalCoin / int.Parse(building.GetComponent<DecorateTaxStation>().data.GetStealSettings()[1]);
            }
            else
            {
                img_goblin.GetComponent<Image>().sprite = img_goblin_sprite_gray;
                coin_slider.GetComponent<Slider>().value = 0;
                coin_slider.SetActive(false);
            }
        }
        else
        {
            img_goblin.SetActive(false);
            coin_slider.SetActive(false);
        }

        // Level-up is disabled if any check fails. Example: at lv 3 with a required cost of "500"
        // and CoinCount 450, the first test is true and the button is greyed out.
        if (TownMng.Instance.CoinCount < int.Parse(building.GetComponent<DecorateController>().data.GetRequiredCoins(building.GetComponent<DecorateController>().data.lv)) ||
            building.GetComponent<DecorateController>().data.lv >= int.Parse(building.GetComponent<DecorateController>().data.GetMaxLevel()) || 
            !TownMng.Instance.ValidateRequirements(building.GetComponent<DecorateController>().data.GetLevelUpRequirements(building.GetComponent<DecorateController>().data.lv)))
        {
            LevelUp_Button.GetComponent<Button>().interactable = false;//不可升级时按键变灰
        }
        else
        {
            LevelUp_Button.GetComponent<Button>().interactable = true;
        }
    }

    public void FollowBuildingTransform()
    {
        if (building == null)
        {
            return;
        }

        // Anchors the panel at the building's child named "pos", converting through the objects
        // camera and the render texture transforms.
        transform.position = CommonUtility.ComputeOffsetPosition(transform, building.transform.Find("pos"), MainController.Instance.ObjectsCamera.transform, MainController.Instance.RenderTexture.transform);
    }

    /// <summary>
    /// Does nothing when the hero or the player controller is null; otherwise it records the grab
    /// before handing the hero to the player so that Update can later release it.
    /// </summary>
    public void GrabHero(HeroManager hero)
    {
        if (hero == null)
        {
            return;
        }

        PlayerController player = MainController.Instance.playerController;
        if (player == null)
        {
            return;
        }

        isGrabbingHero = true;
        grabbedHero = hero;
        hero.OnSelected();
        hero.BeginMouseHold(true);
        player.BeginGrab(hero);
        player.GrabGobj = hero.gameObject;
    }

    private void ReleaseGrabbedHero()
    {
        if (!isGrabbingHero || grabbedHero == null)
        {
            return;
        }

        PlayerController player = MainController.Instance.playerController;
        if (player != null)
        {
            // Cancels only if the player is still holding this hero, so a grab of a different
            // object is left alone.
            if (player.mouseDownHero == grabbedHero.gameObject || player.GrabGobj == grabbedHero.gameObject)
            {
                player.CancelGrab();
            }
        }

        // A hero that is no longer in the bar after the drag changes the resident list, so the
        // portraits are rebuilt.
        if (grabbedHero.heroUnit != null && !grabbedHero.heroUnit.isInBar)
        {
            RefreshResidents();
        }

        isGrabbingHero = false;
        grabbedHero = null;
    }

    /// <summary>
    /// Fills one portrait slot. An empty id, or an id that TownMng cannot resolve to a hero with a
    /// heroUnit, resets the slot to the default sprite, a white frame and no target. Every slot
    /// with a BtnPortraitBar is activated at the end.
    /// </summary>
    private void RefreshResident_Slot(GameObject obj, string heroid)
    {
        if (obj == null)
        {
            return;
        }

        BtnPortraitBar btn_portrait = obj.GetComponent<BtnPortraitBar>();
        if (btn_portrait == null)
        {
            return;
        }

        // Set on every refresh so the portrait always refers back to this panel.
        btn_portrait.pnDecorateDefault = this.gameObject;

        if (!string.IsNullOrEmpty(heroid))
        {
            HeroManager target_hero = TownMng.Instance.GetHeroById(heroid);
            if (target_hero != null && target_hero.heroUnit != null)
            {
                btn_portrait.img.GetComponent<Image>().sprite = Resources.Load<Sprite>(target_hero.heroUnit.portrait_img_path);
                if (btn_portrait.quality_frame != null)
                {
                    btn_portrait.quality_frame.GetComponent<Image>().color = ColorPalette.ColorForQuality(target_hero.heroUnit.quality);
                }
                btn_portrait.target = target_hero.gameObject;
                if (btn_portrait.levelLabelObject != null)
                {
                    btn_portrait.levelLabelObject.GetComponent<TextMeshProUGUI>().text = target_hero.heroUnit.level.ToString();
                }
            }
            else
            {
                btn_portrait.img.GetComponent<Image>().sprite = Resources.Load<Sprite>("40010013");
                btn_portrait.target = null;
                if (btn_portrait.quality_frame != null)
                {
                    btn_portrait.quality_frame.GetComponent<Image>().color = ColorPalette.PureWhite;
                }
            }
        }
        else
        {
            btn_portrait.img.GetComponent<Image>().sprite = Resources.Load<Sprite>("40010013");
            btn_portrait.target = null;
            if (btn_portrait.quality_frame != null)
            {
                btn_portrait.quality_frame.GetComponent<Image>().color = ColorPalette.PureWhite;
            }
        }
        obj.SetActive(true);
    }

    //刷新居民头像

    public void RefreshResidents()
    {
        if (building == null)
        {
            return;
        }
        DecorateBar curBarData = building.GetComponent<DecorateBar>();
        if (curBarData == null)
        {
            return;
        }

        // DataLabel is parsed as the slot count; if it is not an integer, the error is logged and
        // the existing frames are left untouched.
        if (!int.TryParse(curBarData.DataLabel, out int maxResidents))
        {
            Debug.LogError(ZZStrData.Str(4537) + curBarData.DataLabel);
            return;
        }
        List<string> residentIds = curBarData.Residents;  // 获取已收集的英雄ID列表

        if (residents_frame.Count > 0)
        {
            // 刷新现有头像信息（最多 maxResidents 个）
            int updateCount = Mathf.Min(maxResidents, residents_frame.Count);
            for (int i = 0; i < updateCount; i++)
            {
                // Null entries are skipped here but stay in the list unless the trimming loop
                // below removes them.
                if (residents_frame[i] != null)
                {
                    string id = (i < residentIds.Count) ? residentIds[i] : null;
                    RefreshResident_Slot(residents_frame[i], id);
                }
            }

            // 添加多余头像（到maxResidents数量）
            for (int i = residents_frame.Count; i < maxResidents; i++)
            {
                GameObject residentInstance = Instantiate(Resident_prefab, Resident_Content.transform);
                residents_frame.Add(residentInstance);
                string id = (i < residentIds.Count) ? residentIds[i] : null;
                RefreshResident_Slot(residentInstance, id);
            }

            // 删除多余头像（如果现有数量大于maxResidents则删除）
            for (int i = residents_frame.Count - 1; i >= maxResidents; i--)
            {
                if (residents_frame[i] != null)
                {
                    Destroy(residents_frame[i]);
                }
                residents_frame.RemoveAt(i);
            }
        }
        else
        {
            // 冷启动
            for (int i = 0; i < maxResidents; i++)
            {
                GameObject residentInstance = Instantiate(Resident_prefab, Resident_Content.transform);
                residents_frame.Add(residentInstance);
                string id = (i < residentIds.Count) ? residentIds[i] : null;
                RefreshResident_Slot(residentInstance, id);
            }
        }
    }

    /// <summary>
    /// Opens the full panel for the given building, sets up the type-specific parts, then refreshes
    /// the shared view and marks the panel open.
    /// </summary>
    public void ShowBuildingInfo(DecorateController e)
    {
        building = e.gameObject;
        LevelUp_Button.SetActive(true);
        Replace_Button.SetActive(true);
        Recycle_Button.SetActive(true);
        gameObject.SetActive(true);

        if (e.data.id == 20012)
        {
            img_goblin.SetActive(true);
            // The slider is shown here unconditionally; RefreshBuildingView at the end hides it
            // again when no theif is present.
            coin_slider.SetActive(true);
        }
        else
        {
            img_goblin.SetActive(false);
            coin_slider.SetActive(false);
        }

        if (e is DecorateBar)
        {
            Resident_ScrollVeiw.SetActive(true);
            RefreshResidents();
        }
        else
        {
            Resident_ScrollVeiw.SetActive(false);
        }

        if (e is DecorateMagicTower
             || e is DecorateSlimePaotai
             || e is DecorateField
            || e is DecorateTownBuff)
        {
            // The timer parent is switched on here because LateUpdate only ever hides it.
            if (e.data.cd_current > 0)
            {
                timer_text.transform.parent.gameObject.SetActive(true);
                lifeTime = Mathf.FloorToInt(e.data.cd_current / 60);
                int seconds = Mathf.FloorToInt(e.data.cd_current % 60);
                timer_text.text = string.Format(ZZStrData.Str(3258), lifeTime, seconds);
            }
            else
            {
                timer_text.transform.parent.gameObject.SetActive(false);
            }
        }
        else
        {
            timer_text.transform.parent.gameObject.SetActive(false);
        }

        if (e is DecorateBigBackpack)
        {
            // The egg-join toggle is shown only when TownMng finds decorate "10012"; otherwise the
            // hint is shown instead.
            if (TownMng.Instance.FindDecorate("10012") != null)
            {
                egg_join.SetActive(true);
                // Setting isOn raises onValueChanged when the value changes, which calls
                // OnEggJoinToggled for this backpack if init has wired the listener.
                toggle_egg_join.isOn = e.GetComponent<DecorateBigBackpack>().JoinEggEnabled;
                egg_hint.SetActive(false);
            }
            else
            {
                egg_join.SetActive(false);
                egg_hint.SetActive(true);
            }
        }
        else
        {
            egg_join.SetActive(false);
            egg_hint.SetActive(false);
        }

        // Runs after building is set, so the level-up button state, the goblin sprite and the
        // position all match the new building.
        RefreshBuildingView();
        // Set last so that ShowBuildingAfterDelay stops changing the panel from now on.
        isOpen = true;
    }
}
