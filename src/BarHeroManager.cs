/*
 * Drives one row of a scrolling hero list: it shows a hero's name, portrait, genes and two stat
 * lines, and wires six action buttons (rename, send to altar, move out, bury, bar, bless) to that
 * hero. The list calls ScrollCellIndex to fill a row. That call either binds a new hero through
 * InitHero, which registers listeners and runs every refresh step, or refreshes the current one
 * through SetHero. ScrollCellReturn detaches listeners and clears the hero when the row is
 * recycled. While a hero is bound, Update calls SetHero about once a second, so button visibility,
 * the portrait tint and the stats follow changes made elsewhere. Every action ends by asking the
 * panel to rebuild its hero list.
 */
using Strings;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The refresh helpers share the hero, pnManager and portrait_script fields, so InitHero must set
/// them before calling those helpers.
/// </summary>
public class BarHeroManager : MonoBehaviour
{
    /// <summary>
    /// Null means the row is unbound. Only InitHero assigns it. ScrollCellReturn and ClearDisplay
    /// reset it to null, which also stops the timed refresh in Update.
    /// </summary>
    private HeroManager hero;          // 小人信息
    /// <summary>
    /// Taken from PnHeroManager.Instance in InitHero, not from the panel found in ScrollCellIndex.
    /// RefreshDisplay returns early while it is null, and the other users only skip their panel
    /// calls.
    /// </summary>
    private PnHeroManager pnManager;    // 酒吧UI
    public GameObject portrait;

    /// <summary>
    /// Cached from the portrait object in InitHero. RefreshPortraitState does nothing until it is
    /// set.
    /// </summary>
    private BtnPortrait portrait_script;
    public TextMeshProUGUI t_name;
    public Transform gene_content;


    public GameObject bg_outline;
    public GameObject bg;
    public GameObject SleepState;
    // 按钮组件
    public Button btn_rename;
    public Button btn_scrf;
    public Button btn_kickout;
    public Button btn_bury;
    public Button btn_bar;
    public Button btn_bless;
    // 属性显示
    public TextMeshProUGUI state_name1;
    public TextMeshProUGUI state_value1;
    public TextMeshProUGUI state_name2;
    public TextMeshProUGUI state_value2;

    // 祝福相关
    private Image bless_count_bg_image; // 祝福计数背景Image
    /// <summary>
    /// Kept so ScrollCellReturn can unsubscribe the same handlers that RegisterBlessEvents added.
    /// </summary>
    private InfoMouseEvent bless_mouse_event; // 鼠标事件组件
    /// <summary>
    /// Guards against subscribing the hover handlers twice for one binding. ScrollCellReturn clears
    /// it only when btn_bless is assigned.
    /// </summary>
    private bool bless_event_registered = false; // 是否已注册鼠标事件

    public GameObject rename_input;
    // 属性变化检测
    private const float checkInterval = 1f; // 检查间隔时间
    /// <summary>
    /// Seconds since the last timed refresh. It is set back to zero rather than reduced by the
    /// interval, so any overshoot is dropped: 0.98 plus a 0.05 frame gives 1.03, refreshes, and
    /// restarts at 0, not 0.03.
    /// </summary>
    private float checkTimer = 0f;    // 计时器
    /// <summary>
    /// Calls SetHero with the hero already bound, which always takes its in-place refresh branch,
    /// so nothing is re-subscribed here.
    /// </summary>
    void Update()
    {
        if (hero != null)
        {
            // 累加计时器
            checkTimer += Time.deltaTime;

            // 检查是否达到检查间隔时间
            if (checkTimer >= checkInterval)
            {
                checkTimer = 0f; // 重置计时器
                                 // 刷新UI
                SetHero(hero);
            }
        }
    }

    // 注册祝福鼠标事件
    void RegisterBlessEvents()
    {
        // RegisterBlessEvents runs on every InitHero call, but the flag limits it to one
        // subscription until ScrollCellReturn clears the flag.
        if (btn_bless == null || bless_event_registered)
            return;

        // Reuses an InfoMouseEvent already on the bless button and adds one only when none exists,
        // so repeated bindings never stack components.
        bless_mouse_event = btn_bless.gameObject.GetComponent<InfoMouseEvent>();
        if (bless_mouse_event == null)
        {
            bless_mouse_event = btn_bless.gameObject.AddComponent<InfoMouseEvent>();
        }
        bless_mouse_event.OnEnterChanged += BlessMouseEnter;
        bless_mouse_event.OnExitChanged += BlessMouseExit;
        bless_event_registered = true;
    }

    // 加护按钮回调
    void Bless()
    {
        // Bless shows a confirmation first and changes nothing until the player confirms.
        if (hero == null || hero.heroUnit == null)
        {
            Debug.LogError("英雄信息为空");
            return;
        }
        // The confirm callback uses this captured reference, not the field. If the row is rebound
        // to another hero before the player confirms, the blessing still goes to the hero that was
        // clicked.
        HeroManager target = hero;

        // 显示加护确认弹窗
        UIController.Instance.pnPopupComfirm.GetComponent<PnPopupComfirm>().Show(MainController.Instance.i18N_Controller.GetString("BARHERO-1", null), "BarHero-206", () =>
        {
            // Checked again because the hero may be gone by the time the popup is confirmed.
            if (target == null || target.heroUnit == null)
            {
                Debug.LogError("英雄信息为空");
                return;
            }

            // 在祭坛上时，另一位已加护则不能再加护
            if (target.heroUnit.isInAltar && TownMng.Instance != null && TownMng.Instance.altar != null)
            {
                AltarController altarController = TownMng.Instance.altar.GetComponent<AltarController>();
                if (altarController != null)
                {
                    GameObject partner = null;
                    if (altarController.hero1 != null && altarController.hero1 == target.gameObject)
                    {
                        partner = altarController.hero2;
                    }
                    else if (altarController.hero2 != null && altarController.hero2 == target.gameObject)
                    {
                        partner = altarController.hero1;
                    }

                    if (partner != null)
                    {
                        HeroManager partnerHero = partner.GetComponent<HeroManager>();
                        if (partnerHero != null && partnerHero.heroUnit != null && partnerHero.heroUnit.isBlessed)
                        {
                            // Refused when the partner is already blessed, so at most one of the
                            // two heroes on the altar can be blessed through this path.
                            UIController.Instance.ShowFadeMessage(MainController.Instance.i18N_Controller.GetString("BARHERO-60", null), StringTable.GetString154(), null, 0f);
                            return;
                        }
                    }
                }
            }

            Debug.Log("已加护");
            // Effects and the achievement report are optional: each runs only if its singleton
            // exists. The flag itself is set before them.
            target.heroUnit.isBlessed = true;
            if (FXController.Instance != null && target.transform != null)
            {
                FXController.Instance.SpawnAtTransformWithDepth(FXController.Instance.fx_bless_light, target.transform, 15f);
            }
            if (SteamAchievementMng.Instance != null)
            {
                SteamAchievementMng.Instance.ReportHeroBlessed();
            }
            // Buttons are refreshed only if this row still shows the blessed hero. Otherwise they
            // would be recomputed for a different hero.
            if (hero == target)
            {
                AdjustButtonState();
            }

            if (pnManager != null)
            {
                pnManager.RefreshHeroList();
            }
        }, null, 0f);
    }

    // 刷新基因显示
    void RefreshGenes()
    {
        // RefreshGenes returns before touching the gene children when the gene string is null or
        // empty, so those children keep their previous active state.
        if (hero == null || hero.heroUnit == null || gene_content == null)
            return;

        string gene_str = hero.heroUnit.contraband_map;
        if (string.IsNullOrEmpty(gene_str))
            return;

        // 刷新四个Text中的基因显示
        string[] genes = { "mei", "ku", "ren", "qi" };
        foreach (string gene in genes)
        {
            Transform geneTransform = gene_content.Find(gene);
            if (geneTransform != null)
            {
                // Each child named after a key is shown when the hero's gene string contains that
                // key as a substring. For example, "kuqi" turns on ku and qi and turns off mei and
                // ren.
                geneTransform.gameObject.SetActive(gene_str.Contains(gene));
            }
        }
    }

    // 游玩回调
    void ToggleBar()
    {
        // ToggleBar works both ways: a hero already in the bar returns to its spot, and any other
        // living hero is seated in the bar after capacity checks.
        if (hero == null || hero.heroUnit == null)
        {
            Debug.LogError("英雄信息为空");
            return;
        }

        // 检查是否死亡
        if (hero.heroUnit.isDead)
        {
            UIController.Instance.ShowFadeMessage(MainController.Instance.i18N_Controller.GetString("BARHERO-2", null), StringTable.GetString154(), null, 0f);
            return;
        }

        // When ReturnToBarSpot reports failure, no message is shown and nothing is refreshed, but
        // the method still returns here.
        if (hero.heroUnit.isInBar)
        {
            // 从酒吧回到原位
            if (hero.ReturnToBarSpot(true))
            {
                UIController.Instance.ShowFadeMessage(MainController.Instance.i18N_Controller.GetString("BARHERO-3", null), "paidSuccess", null, 0f);
                if (UIController.Instance != null && UIController.Instance.pnHeroInfo != null)
                {
                    PnHeroInfo heroInfo = UIController.Instance.pnHeroInfo.GetComponent<PnHeroInfo>();
                    if (heroInfo != null)
                    {
                        heroInfo.ClosePanel();
                    }
                }
                if (pnManager != null)
                {
                    pnManager.RefreshHeroList();
                }
            }
            return;
        }

        // The bar is looked up by its decoration key. A missing bar and an unbuilt bar show the
        // same message.
        GameObject bar = TownMng.Instance.FindDecorate(StringTable.CachedString3335());
        if (bar == null)
        {
            UIController.Instance.ShowFadeMessage(MainController.Instance.i18N_Controller.GetString("BARHERO-4", null), StringTable.GetString154(), null, 0f);
            return;
        }

        // 获取酒吧中的DecorateBar组件
        DecorateBar barLogic = bar.GetComponent<DecorateBar>();
        if (barLogic == null)
        {
            Debug.LogError("酒吧上挂载的脚本不对");
            return;
        }

        // 检查酒吧是否为已建造状态
        if (!barLogic.data.is_build)
        {
            // 酒吧不是建造状态，提示玩家
            UIController.Instance.ShowFadeMessage(MainController.Instance.i18N_Controller.GetString("BARHERO-4", null), StringTable.GetString154(), null, 0f);
            return;
        }
        // 检查酒吧是否已达到最大人数
        int capacity = 0;
        // Capacity comes from the bar's DataLabel text. With "4" and four residents the bar counts
        // as full. An empty or non-numeric label skips the capacity check.
        if (!string.IsNullOrEmpty(barLogic.DataLabel) && int.TryParse(barLogic.DataLabel, out capacity))
        {
            if (barLogic.Residents.Count >= capacity)
            {
                UIController.Instance.ShowFadeMessage(MainController.Instance.i18N_Controller.GetString("BARHERO-6", null), StringTable.GetString154(), null, 0f);
                return;
            }
        }


        // 如果在祭坛上，先下坛
        if (hero.heroUnit.isInAltar && TownMng.Instance != null && TownMng.Instance.altar != null)
        {
            // The hero is taken off the altar and out of the house before being seated, so it
            // never stays listed in two places.
            AltarController altarController = TownMng.Instance.altar.GetComponent<AltarController>();

            if (altarController != null)
            {
                altarController.DownAltar(hero.gameObject);
            }
        }

        // 如果在阁楼上，先下楼
        if (hero.heroUnit.isInHouse && hero.AssignedBuilding != null)
        {
            hero.LeaveHouse(true, false);      // SitInDecorateBar then takes it off the residents
        }

        // The hero-info panel is closed after either bar transition, so it does not keep showing a
        // hero whose location just changed.
        hero.SitInDecorateBar(barLogic);
        UIController.Instance.ShowFadeMessage(MainController.Instance.i18N_Controller.GetString("BARHERO-7", null), "paidSuccess", null, 0f);
        if (UIController.Instance != null && UIController.Instance.pnHeroInfo != null)
        {
            PnHeroInfo heroInfo = UIController.Instance.pnHeroInfo.GetComponent<PnHeroInfo>();
            if (heroInfo != null)
            {
                heroInfo.ClosePanel();
            }
        }
        if (pnManager != null)
        {
            pnManager.RefreshHeroList();
        }
    }

    // 列表单元回收
    public void ScrollCellReturn()
    {
        // 重置所有按钮监听器
        if (btn_rename != null)
            btn_rename.onClick.RemoveAllListeners();
        // Recycling detaches every button listener, so a pooled row never fires callbacks for the
        // hero it showed before. Each button is null-checked here, unlike in SetHero and
        // ScrollCellIndex.
        if (btn_scrf != null)
            btn_scrf.onClick.RemoveAllListeners();
        if (btn_kickout != null)
            btn_kickout.onClick.RemoveAllListeners();
        if (btn_bury != null)
            btn_bury.onClick.RemoveAllListeners();
        if (btn_bar != null)
            btn_bar.onClick.RemoveAllListeners();
        if (btn_bless != null)
        {
            btn_bless.onClick.RemoveAllListeners();

            // 清理鼠标事件
            if (bless_mouse_event != null)
            {
                // The hover handlers are removed from the same component they were added to.
                // Dropping the reference lets the next RegisterBlessEvents look the component up
                // again.
                bless_mouse_event.OnEnterChanged -= BlessMouseEnter;
                bless_mouse_event.OnExitChanged -= BlessMouseExit;
                bless_mouse_event = null;
            }
            // Resetting the flag allows the next InitHero to register the hover handlers again.
            bless_event_registered = false;
        }


        // 重置状态
        hero = null;
    }

    // 埋葬按钮回调
    void Bury()
    {
        // Like Bless, Bury captures the hero and acts only inside the confirmation callback, so
        // rebinding the row before confirming does not change which hero dies.
        if (hero == null || hero.heroUnit == null)
        {
            Debug.LogError("英雄信息为空");
            return;
        }
        HeroManager target = hero;

        // 显示埋葬确认弹窗
        UIController.Instance.pnPopupComfirm.GetComponent<PnPopupComfirm>().Show(MainController.Instance.i18N_Controller.GetString("BARHERO-50", null), "BarHero-206", () =>
        {
            if (target == null)
            {
                Debug.LogError("英雄信息为空");
                return;
            }
            Debug.Log("已埋葬");
            // Once the hero dies, the list rebuild lets this row be rebound or cleared.
            target.Die();

            if (pnManager != null)
            {
                pnManager.RefreshHeroList();
            }
        }, null, 510f);
    }

    // 使用情况显示属性
    void RefreshDisplay()
    {
        // RefreshDisplay needs pnManager because the second stat line depends on the panel's sort
        // mode. Without pnManager it leaves the stat texts unchanged.
        if (hero == null || hero.heroUnit == null || pnManager == null)
            return;

        // 根据排序方式设置state_value1、state_name2和state_value2
        switch (pnManager.SortMode)
        {
            // In every mode, the first value line shows the age followed by two localized suffix
            // strings. Only the second name and value pair changes with the mode. state_name1 is
            // never written here.
            case 0:
                if (state_value1 != null)
                    state_value1.text = hero.heroUnit.age.ToString() + StringTable.GetString138() + MainController.Instance.i18N_Controller.GetString("BARHERO-14", null);
                if (state_name2 != null)
                    state_name2.text = MainController.Instance.i18N_Controller.GetString("BARHERO-15", null);
                if (state_value2 != null)
                    state_value2.text = ((int)hero.heroUnit.bathos).ToString();
                break;
            // Modes 1 to 4 produce the same output: the same label key and the power value cast to
            // int, which truncates 12.9 to 12.
            case 1:
                if (state_value1 != null)
                    state_value1.text = hero.heroUnit.age.ToString() + StringTable.GetString138() + MainController.Instance.i18N_Controller.GetString("BARHERO-14", null);
                if (state_name2 != null)
                    state_name2.text = MainController.Instance.i18N_Controller.GetString("BARHERO-17", null);
                if (state_value2 != null)
                    state_value2.text = ((int)hero.heroUnit.power).ToString();
                break;
            case 2:
                if (state_value1 != null)
                    state_value1.text = hero.heroUnit.age.ToString() + StringTable.GetString138() + MainController.Instance.i18N_Controller.GetString("BARHERO-14", null);
                if (state_name2 != null)
                    state_name2.text = MainController.Instance.i18N_Controller.GetString("BARHERO-17", null);
                if (state_value2 != null)
                    state_value2.text = ((int)hero.heroUnit.power).ToString();
                break;
            case 3:
                if (state_value1 != null)
                    state_value1.text = hero.heroUnit.age.ToString() + StringTable.GetString138() + MainController.Instance.i18N_Controller.GetString("BARHERO-14", null);
                if (state_name2 != null)
                    state_name2.text = MainController.Instance.i18N_Controller.GetString("BARHERO-17", null);
                if (state_value2 != null)
                    state_value2.text = ((int)hero.heroUnit.power).ToString();
                break;
            case 4:
                if (state_value1 != null)
                    state_value1.text = hero.heroUnit.age.ToString() + StringTable.GetString138() + MainController.Instance.i18N_Controller.GetString("BARHERO-14", null);
                if (state_name2 != null)
                    state_name2.text = MainController.Instance.i18N_Controller.GetString("BARHERO-17", null);
                if (state_value2 != null)
                    state_value2.text = ((int)hero.heroUnit.power).ToString();
                break;
            case 5:
                if (state_value1 != null)
                    state_value1.text = hero.heroUnit.age.ToString() + StringTable.GetString138() + MainController.Instance.i18N_Controller.GetString("BARHERO-14", null);
                if (state_name2 != null)
                    state_name2.text = MainController.Instance.i18N_Controller.GetString("BARHERO-25", null);
                if (state_value2 != null)
                    state_value2.text = ((int)hero.heroUnit.posi).ToString();
                break;
            // The luck value uses the "0.#" format, keeping at most one decimal and dropping a
            // trailing zero: 2.0 shows as "2" and 2.46 as "2.5".
            case 6:
                if (state_value1 != null)
                    state_value1.text = hero.heroUnit.age.ToString() + StringTable.GetString138() + MainController.Instance.i18N_Controller.GetString("BARHERO-14", null);
                if (state_name2 != null)
                    state_name2.text = MainController.Instance.i18N_Controller.GetString("BARHERO-27", null);
                if (state_value2 != null)
                    state_value2.text = hero.heroUnit.getLuck(StringTable.GetString294()).ToString("0.#");
                break;
            // This luck value is multiplied by 100 before formatting and gets a percent sign, so
            // 0.35 is shown as a value of about 35 followed by "%".
            case 7:
                if (state_value1 != null)
                    state_value1.text = hero.heroUnit.age.ToString() + StringTable.GetString138() + MainController.Instance.i18N_Controller.GetString("BARHERO-14", null);
                if (state_name2 != null)
                    state_name2.text = MainController.Instance.i18N_Controller.GetString("BARHERO-29", null);
                if (state_value2 != null)
                    state_value2.text = (hero.heroUnit.getLuck(StringTable.StringAt760()) * 100f).ToString(StringTable.GetString349()) + "%";
                break;
            // Any mode outside 0 to 7 falls back to the same display as mode 5.
            default:
                if (state_value1 != null)
                    state_value1.text = hero.heroUnit.age.ToString() + StringTable.GetString138() + MainController.Instance.i18N_Controller.GetString("BARHERO-14", null);
                if (state_name2 != null)
                    state_name2.text = MainController.Instance.i18N_Controller.GetString("BARHERO-25", null);
                if (state_value2 != null)
                    state_value2.text = ((int)hero.heroUnit.posi).ToString();
                break;
        }
    }

    // 重命名回调
    void Rename()
    {
        // Rename assumes rename_input and t_name are assigned, since neither is null-checked here.
        // The name's x offset is set to 0 before the input opens over it.
        if (hero == null || hero.heroUnit == null)
            return;

        // 激活输入字段
        rename_input.SetActive(true);
        // 调整t_name的显示位置
        t_name.transform.localPosition = new Vector3(0f, t_name.transform.localPosition.y, t_name.transform.localPosition.z);
        // 调用RenameController启动输入字段
        rename_input.GetComponent<RenameController>().ShowRenameFor(hero);
    }

    // 从阁楼搬出
    void Kickout()
    {
        // Kickout moves the hero out of its assigned building. A hero with no building only gets a
        // message.
        if (hero == null || hero.heroUnit == null)
            return;

        if (hero.AssignedBuilding == null)
        {
            UIController.Instance.ShowFadeMessage(MainController.Instance.i18N_Controller.GetString("BARHERO-58", null), StringTable.GetString154(), null, 0f);
            return;
        }

        // If the hero is physically inside, it leaves the house before the resident entry is
        // removed. A hero assigned to a house but not inside skips straight to eviction.
        if (hero.heroUnit.isInHouse)
        {
            hero.LeaveHouse(true, false);
        }
        hero.AssignedBuilding.EvictHeroResident(hero.heroUnit);
        UIController.Instance.ShowFadeMessage(MainController.Instance.i18N_Controller.GetString("BARHERO-59", null), "paidSuccess", null, 0f);
        if (UIController.Instance != null && UIController.Instance.pnHeroInfo != null)
        {
            PnHeroInfo heroInfo = UIController.Instance.pnHeroInfo.GetComponent<PnHeroInfo>();
            if (heroInfo != null)
            {
                // The info panel rebuilds its ability icons instead of closing, which differs from
                // the bar transitions.
                heroInfo.RebuildAbilityIconsOnShow();
            }
        }
        if (pnManager != null)
        {
            pnManager.RefreshHeroList();
        }
    }

    // 清空显示
    void ClearDisplay()
    {
        // 设置名称
        if (t_name != null)
        {
            // ClearDisplay blanks the name and both stat lines with one shared string. It leaves
            // listeners, the portrait and gene children as they are, and only unbinds the hero
            // field.
            t_name.text = StringTable.GetString114();
        }

        // 设置状态1名称
        if (state_name1 != null)
        {
            state_name1.text = StringTable.GetString114();
        }

        // 设置状态1值
        if (state_value1 != null)
        {
            state_value1.text = StringTable.GetString114();
        }

        // 设置状态2名称
        if (state_name2 != null)
        {
            state_name2.text = StringTable.GetString114();
        }

        // 设置状态2值
        if (state_value2 != null)
        {
            state_value2.text = StringTable.GetString114();
        }

        // 清理状态
        hero = null;
    }

    // 更新portrait的图片显示
    public void RefreshPortraitState()
    {
        // RefreshPortraitState needs both the portrait object and the component cached by
        // InitHero. Before the first InitHero it returns without changes.
        if (portrait == null || portrait_script == null || hero == null || hero.heroUnit == null)
            return;

        // 设置图片显示
        if (portrait_script.img != null)
        {
            // 校验is_in_bar以决定是否可展示
            Image image = portrait_script.img.GetComponent<Image>();
            if (image != null)
            {
                // While the hero is in the bar, the portrait stops receiving raycasts and its
                // hover-info component is disabled, so it cannot be clicked or inspected.
                bool isInBar = hero.heroUnit.isInBar;
                image.raycastTarget = !isInBar;
                // 在酒吧中使用灰色，否则用白色
                if (isInBar)
                {
                    // Gray at half brightness marks a hero in the bar. Both branches keep the
                    // current alpha, so any fade on the image survives.
                    image.color = new Color(0.5f, 0.5f, 0.5f, image.color.a);
                }
                else
                {
                    image.color = new Color(1f, 1f, 1f, image.color.a);
                }
            }
            var image_info = portrait_script.img.GetComponent<InfoMouseEvent>();
            // is_in_bar时禁用InfoMouseEvent
            if (image_info != null)
            {
                image_info.enabled = !hero.heroUnit.isInBar;
            }
        }

        // 设置阁楼休息标识
        if (SleepState != null)
        {
            // The sleep marker follows isInHouse on every refresh, including the timed one in
            // Update.
            SleepState.SetActive(hero.heroUnit.isInHouse);
        }
    }

    // 列表单元刷新
    public void ScrollCellIndex(int idx)
    {
        // 获取PnHeroManager实例
        PnHeroManager _pn = GetComponentInParent<PnHeroManager>();
        // The panel is looked up on a parent first, with a scene-wide search as fallback. If
        // neither finds one, the row is left exactly as it was.
        if (_pn == null)
        {
            _pn = FindObjectOfType<PnHeroManager>();
        }

        if (_pn != null)
        {
            // 使用GetHero方法获取指定索引的英灵
            HeroManager _hero = _pn.GetHero(idx);
            if (_hero != null)
            {
                // 如果不是同一个英灵，清空事件
                if (hero != _hero)
                {
                    // Listeners are removed before InitHero re-adds them. Without this, a recycled
                    // row shown for a new hero would fire both the old and the new callbacks.
                    btn_rename.onClick.RemoveAllListeners();
                    btn_scrf.onClick.RemoveAllListeners();
                    btn_kickout.onClick.RemoveAllListeners();
                    btn_bury.onClick.RemoveAllListeners();
                    btn_bar.onClick.RemoveAllListeners();
                    btn_bless.onClick.RemoveAllListeners();
                    InitHero(_hero);
                }
                else
                {
                    // For the same hero, only the displayed state is refreshed, so listener lists
                    // stay unchanged.
                    SetHero(_hero);
                }

                // 刷新背景显示
                RefreshOutline();
                return;
            }

            // A null hero from GetHero blanks the row and hides its selection outline.
            ClearDisplay();

            // 关闭背景
            if (bg_outline != null)
            {
                bg_outline.SetActive(false);
            }
        }
    }

    // 祝福鼠标移出事件
    void BlessMouseExit()
    {
        // Hiding the bless count is not conditional, so leaving the button always hides it, even
        // when entering it did nothing.
        if (pnManager != null)
        {
            pnManager.SetBlessCountVisible(false);
        }
    }

    // 获取英雄管理器
    public HeroManager CurrentHero { get { return hero; } }

    // 祝福鼠标进入事件
    void BlessMouseEnter()
    {
        // BlessMouseEnter shows the bless count only for a bound, blessed hero. Gene labels are
        // filled before the count is made visible.
        if (hero == null || hero.heroUnit == null)
        {
            return;
        }

        // 只有已加护的英灵才显示
        if (!hero.heroUnit.isBlessed)
        {
            return;
        }

        if (pnManager != null)
        {
            pnManager.UpdateGeneLabels(hero);
            pnManager.SetBlessCountVisible(true);
        }
    }

    // 调整按钮显示状态
    void AdjustButtonState()
    {
        // AdjustButtonState decides button visibility in a fixed order: in the bar, then heroic
        // spirit, then normal. It then decides the bless and bar buttons separately.
        if (hero == null || hero.heroUnit == null)
            return;

        // A hero in the bar gets only the bar button. The early return skips the bless and
        // bar-decoration checks below.
        if (hero.heroUnit.isInBar)
        {
            // 在酒吧中：只显示游玩按钮，隐藏其他按钮
            if (btn_rename != null) btn_rename.gameObject.SetActive(false);
            if (btn_scrf != null) btn_scrf.gameObject.SetActive(false);
            if (btn_bury != null) btn_bury.gameObject.SetActive(false);
            if (btn_kickout != null) btn_kickout.gameObject.SetActive(false);
            if (btn_bless != null) btn_bless.gameObject.SetActive(false);

            if (btn_bar != null) btn_bar.gameObject.SetActive(true);
            return;
        }
        else if (hero.heroUnit.isHeroicSpirit)
        {
            // 如果是英灵：隐藏改名、升天、埋葬、搬出按钮
            if (btn_rename != null) btn_rename.gameObject.SetActive(false);
            // A heroic spirit keeps the bless and bar buttons. They are still decided by the
            // checks below, not hidden here.
            if (btn_scrf != null) btn_scrf.gameObject.SetActive(false);
            if (btn_bury != null) btn_bury.gameObject.SetActive(false);
            if (btn_kickout != null) btn_kickout.gameObject.SetActive(false);
        }
        else
        {
            // 普通状态：显示所有按钮
            if (btn_rename != null) btn_rename.gameObject.SetActive(true);
            if (btn_bury != null) btn_bury.gameObject.SetActive(true);
            if (btn_kickout != null) btn_kickout.gameObject.SetActive(true);
            // The altar button is hidden for children, while rename, bury and move-out stay
            // visible.
            if (btn_scrf != null) btn_scrf.gameObject.SetActive(!hero.heroUnit.isChild);
        }

        // 检查祝福条件
        int altarLevel = 8; // 默认8级
        // Level 8 is used whenever no altar or altar data is found, so blessing then depends on
        // quality and age alone.
        if (TownMng.Instance != null && TownMng.Instance.altar != null)
        {
            AltarController altarController = TownMng.Instance.altar.GetComponent<AltarController>();
            if (altarController != null && altarController.altarUnit != null)
            {
                altarLevel = altarController.altarUnit.level;
            }
        }
        bool isBlessable = false;
        // Below level 8 the bless button appears only for heroes already blessed, where it is
        // shown but not clickable. At level 5 an unblessed hero gets no button. At level 8 an
        // adult whose quality parses to 7 gets a clickable button.
        if (altarLevel < 8)
        {
            // 8级祭坛以下：只显示已加护的英灵
            isBlessable = hero.heroUnit.isBlessed;
        }
        else
        {
            // 8级祭坛：品质6级以上且不是孩童的可以祝福
            isBlessable = (int.Parse(hero.heroUnit.CanonicalQuality(hero.heroUnit.quality)) >= 6) && !hero.heroUnit.isChild;
        }

        if (btn_bless != null)
        {
            if (isBlessable)
            {
                btn_bless.gameObject.SetActive(true);
                // 设置祝福计数背景
                if (bless_count_bg_image == null)
                {
                    // Found once and cached per row: the "bg_num" child's Image is tried first,
                    // then the button's own Image.
                    bless_count_bg_image = btn_bless.transform.Find("bg_num")?.GetComponent<Image>();
                    if (bless_count_bg_image == null)
                    {
                        bless_count_bg_image = btn_bless.GetComponent<Image>(); // 备用方案
                    }
                }
                if (bless_count_bg_image != null && pnManager != null)
                {
                    // The sprite follows the blessed flag on every refresh, so it updates
                    // immediately after Bless calls AdjustButtonState.
                    bless_count_bg_image.sprite = hero.heroUnit.isBlessed ? pnManager.gene_bless_count_bg_bless : pnManager.gene_bless_count_bg_normal;
                }
                // Once blessed, the button stays visible but cannot be clicked, which blocks a
                // second blessing from this row.
                btn_bless.interactable = !hero.heroUnit.isBlessed; // 被祝福后不能再祝福
            }
            else
            {
                btn_bless.gameObject.SetActive(false);
            }
        }
        if (btn_bar != null)
        {
            // The bar button is shown only when a bar decoration exists, whether or not it is
            // built. ToggleBar checks the built state when clicked.
            if (TownMng.Instance != null && TownMng.Instance.FindDecorate(StringTable.CachedString3335()) != null)
            {
                btn_bar.gameObject.SetActive(true);
            }
            else
            {
                btn_bar.gameObject.SetActive(false);
            }
        }
    }

    // 状态显示
    public void RefreshOutline()
    {
        // RefreshOutline marks the row as selected when its hero is the one the hero-info panel
        // currently shows. Without that panel, every row counts as unselected.
        if (bg_outline == null)
            return;

        // 检查是否是当前选择的英灵
        bool isCurrentHero = false;
        if (UIController.Instance != null && UIController.Instance.pnHeroInfo != null)
        {
            PnHeroInfo _pnInfo = UIController.Instance.pnHeroInfo.GetComponent<PnHeroInfo>();
            if (_pnInfo != null && _pnInfo.cur_hero != null && hero != null)
            {
                isCurrentHero = (_pnInfo.cur_hero == hero);
            }
        }

        // 设置背景显示状态
        bg_outline.SetActive(isCurrentHero);

        // 设置背景灰度
        if (bg != null)
        {
            Image bgImage = bg.GetComponent<Image>();
            if (bgImage != null)
            {
                if (isCurrentHero)
                {
                    // A selected row gets a darker bluish-gray background, and every other row is
                    // reset to white, so a row that loses the selection is restored on its next
                    // refresh.
                    bgImage.color = new Color(0.65f, 0.67f, 0.68f);
                }
                else
                {
                    bgImage.color = new Color(1f, 1f, 1f);
                }
            }
        }
    }

    // 刷新选中英雄信息
    public void SetHero(HeroManager _hero)
    {
        // SetHero has two paths. The same hero is refreshed in place, so no listeners are touched.
        // A different hero is fully rebound through InitHero.
        if (_hero == hero)
        {
            // 重新初始化显示
            if (_hero.heroUnit.custom_name == StringTable.GetString114())
            {
                t_name.text = MainController.Instance.i18N_Controller.GetString(_hero.heroUnit.heroName, null);
            }
            else
            {
                t_name.text = _hero.heroUnit.custom_name;
            }

            // 设置名称颜色
            if (t_name != null && _hero.heroUnit != null)
            {
                t_name.color = ColorPalette.ColorForQuality(_hero.heroUnit.quality);
            }

            // 更新图片显示
            RefreshPortraitState();

            // 刷新按钮显示
            AdjustButtonState();

            // 刷新背景显示
            RefreshOutline();

            // 刷新属性显示
            RefreshDisplay();
            return;
        }
        // These buttons are not null-checked, so all six must be assigned whenever SetHero binds a
        // different hero.
        btn_rename.onClick.RemoveAllListeners();
        btn_scrf.onClick.RemoveAllListeners();
        btn_kickout.onClick.RemoveAllListeners();
        btn_bury.onClick.RemoveAllListeners();
        btn_bar.onClick.RemoveAllListeners();
        btn_bless.onClick.RemoveAllListeners();
        InitHero(_hero);
    }

    // 初始化方法
    public void InitHero(HeroManager heroManager)
    {
        // 获取PnHeroManager实例
        pnManager = PnHeroManager.Instance;

        // InitHero binds the hero field before any refresh call, because every helper reads the
        // field, not the parameter.
        hero = heroManager;

        // A custom name equal to the table string means none was set, and the localized base name
        // is shown instead.
        if (heroManager.heroUnit.custom_name == StringTable.GetString114())
        {
            t_name.text = MainController.Instance.i18N_Controller.GetString(heroManager.heroUnit.heroName, null);
        }
        else
        {
            t_name.text = heroManager.heroUnit.custom_name;
        }

        // 设置名称颜色
        if (t_name != null && heroManager.heroUnit != null)
        {
            t_name.color = ColorPalette.ColorForQuality(heroManager.heroUnit.quality);
        }


        // 激活绑定
        if (rename_input != null)
        {
            // The rename controller is given the name label each time a hero is bound.
            rename_input.GetComponent<RenameController>().init(t_name.gameObject);
        }

        // 图片显示及资源信息
        portrait_script = portrait.GetComponent<BtnPortrait>();
        // The portrait component is cached and pointed at the hero before RefreshPortraitState,
        // which returns early without it.
        portrait_script.target = heroManager.gameObject;
        portrait_script.SetPortrait(heroManager.heroUnit.guid, false);
        RefreshPortraitState();

        // 注册按钮回调
        btn_rename.onClick.AddListener(Rename);
        btn_scrf.onClick.AddListener(SendToAltar);
        btn_kickout.onClick.AddListener(Kickout);
        btn_bury.onClick.AddListener(Bury);
        btn_bar.onClick.AddListener(ToggleBar);
        // Listeners are added without removal. Callers remove them first, as SetHero and
        // ScrollCellIndex do, to avoid duplicates.
        btn_bless.onClick.AddListener(Bless);
        // 刷新基因显示
        RefreshGenes();
        // Buttons are decided before hover events are registered, and both before the outline and
        // stats are refreshed. Each step depends only on the fields set above.
        AdjustButtonState();
        // 注册祝福图标的鼠标事件
        RegisterBlessEvents();
        // 刷新背景显示
        RefreshOutline();
        // 刷新属性显示
        RefreshDisplay();
    }

    // 英灵升天
    void SendToAltar()
    {
        // SendToAltar rejects dead heroes and heroes already on the altar before looking up the
        // altar.
        if (hero == null || hero.heroUnit == null)
        {
            Debug.LogError("英雄信息为空");
            return;
        }

        if (hero.heroUnit.isDead)
        {
            UIController.Instance.ShowFadeMessage(MainController.Instance.i18N_Controller.GetString("BARHERO-56", null), StringTable.GetString154(), null, 0f);
            return;
        }

        // 检查是否在祭坛上
        if (hero.heroUnit.isInAltar)
        {
            UIController.Instance.ShowFadeMessage(MainController.Instance.i18N_Controller.GetString("BARHERO-57", null), StringTable.GetString154(), null, 0f);
            return;
        }

        // 获取祭坛
        if (TownMng.Instance == null || TownMng.Instance.altar == null)
        {
            Debug.LogError("祭坛未初始化");
            return;
        }

        AltarController altarController = TownMng.Instance.altar.GetComponent<AltarController>();
        if (altarController == null)
        {
            Debug.LogError("祭坛脚本未找到");
            return;
        }

        // 尝试上坛
        bool success = altarController.addAltar(hero.gameObject);
        // addAltar decides whether the hero may go up. On false the method returns before the
        // house, state machine and collider are touched.
        if (!success)
        {
            return;
        }

        // 上祭坛后判断是否从阁楼上下来
        if (hero.heroUnit.isInHouse && hero.LeaveHouse(true, false))
        {
            // 从阁楼上下来后，排除layer 8的碰撞检测
            Collider heroCol = hero.GetComponent<Collider>();
            if (heroCol != null)
            {
                // The mask 1 << 8 equals 256 and excludes collisions with layer 8 only.
                heroCol.excludeLayers = 1 << 8; // 256 (layer 8)
            }
        }

        // After the grab message, the collider mask is overwritten with (1 << 8) | (1 << 9), which
        // is 768. This replaces the 256 set above, so heroes that left a house and heroes that did
        // not end with the same mask before setAltar places them.
        hero.fsm.Send(NpcBehavior.grab);

        // 排除layer 8和layer 9的碰撞检测
        hero.GetComponent<Collider>().excludeLayers = (1 << 8) | (1 << 9); // 256 + 512

        // 将英灵放到祭坛上
        altarController.setAltar(hero.gameObject);
    }
}
