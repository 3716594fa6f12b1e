/*
 * Drives one card in the monthly monster bar: it shows the monster's sprite, combined cost and
 * lock overlay, tracks a red-dot notification for the card, and on click either claims a pending
 * unlock or spawns the monster. Card state lives in TownMng.Instance.MonsterUnlockStates as a
 * two-flag list per monster_id: InitCard seeds {false, true}, MarkUnlockedWithRedDot sets {true,
 * true} once the unlock condition holds, and ClaimUnlock sets {false, false}. InitCard must run
 * before clicks or hovers, since it fetches pnMonster and hooks the mouse events. Update polls the
 * condition twice a second, and RefreshMonsterView redraws the card from the flags.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class BarMonsterPurchase : MonoBehaviour
{
    public string monster_id;
    private Sprite img_monster_sprite;
    public GameObject red_point;
    public GameObject img_monster;
    public GameObject monster_cost;
    private PnMonster pnMonster;

    /// <summary>
    /// Guards RegisterRedDotListener, which both Start and InitCard call, so the card subscribes to
    /// the red-dot event only once.
    /// </summary>
    bool isRedDotRegistered = false;

    bool isInited = false;


    /// <summary>
    /// Starts true, so a card counts as locked until RefreshMonsterView sets it from the flags.
    /// </summary>
    private bool isLocked = true;

    /// <summary>
    /// Set by ClaimUnlock; once true, Update stops polling and RefreshMonsterView no longer redraws
    /// the card.
    /// </summary>
    public bool isUnlocked = false;
    /// <summary>
    /// Per-card sprite cache keyed by monster_id and filled by RefreshMonsterView; InitCard loads
    /// its sprite without storing it here.
    /// </summary>
    private Dictionary<string, Sprite> st_lt_monsterImgSprite = new Dictionary<string, Sprite>();
    private float lastCheckTime = 0f;

    public string condition_id;

    /// <summary>
    /// Setting the flag also swaps the overlay: true hides the lock icon and shows the mask, false
    /// does the reverse. Both child paths must exist under img_monster, or Find returns null and
    /// the setter throws.
    /// </summary>
    public bool IsLocked
    {
        get
        {
            return isLocked;
        }
        set
        {
            isLocked = value;
            if (value)
            {
                transform.Find("img_monster/tps_lock_icon").gameObject.SetActive(false);
                transform.Find("img_monster/img_monsterMask").gameObject.SetActive(true);
                return;
            }
            transform.Find("img_monster/tps_lock_icon").gameObject.SetActive(true);
            transform.Find("img_monster/img_monsterMask").gameObject.SetActive(false);
        }
    }

    public void OnClick()
    {
        if (!TownMng.Instance.MonsterUnlockStates.ContainsKey(monster_id))
        {
            Debug.LogError("怪物" + monster_id + "在月度怪物数据中没有记录");
            return;
        }
        // Ignores the click while a monster is held, or while the flags are still the seeded
        // {false, true}, meaning the condition has not been met yet.
        if (pnMonster.isHold || (!TownMng.Instance.MonsterUnlockStates[monster_id][0] && TownMng.Instance.MonsterUnlockStates[monster_id][1]))
        {
            Debug.Log("抓取状态：" + pnMonster.isHold.ToString() + "解锁状态：" + TownMng.Instance.MonsterUnlockStates[monster_id][0].ToString() + "解锁条件状态：" + TownMng.Instance.MonsterUnlockStates[monster_id][1].ToString());
            return;
        }
        // {true, true} means the condition was met and the unlock is pending, so the click claims
        // it instead of buying.
        if (TownMng.Instance.MonsterUnlockStates[monster_id][0])
        {
            Debug.Log("月度怪物限时解锁，不需要购买直接调用解锁接口。");
            ClaimUnlock();
            return;
        }
        // 检查是否为手动放置模式
        if (!MenuDataManager.Instance.autoGenMonsterData.is_auto_gen_mode)
        {
            // Reached only with flags {false, false}, after a claim. In manual mode each spawn
            // needs a remaining summon count; at zero the player gets a tip and nothing spawns.
            if (MenuDataManager.Instance.genMonsterData.gen_count_remain <= 0)
            {
                // 没有票了，提示买票
                UIController.Instance.ShowTips(MainController.Instance.i18N_Controller.TryTranslate(ConstKey.ckp, null), ConstKey.ckq, null, 0f);
                return;
            }

            // 创建怪物但不放入坑位，让玩家拖拽放置
            UIController.Instance.uIMainMenu.GetComponent<UIMainMenu>().ShowSummonCount();
            string hintText18T = MainController.Instance.i18N_Controller.TryTranslate(ConstKey.ckr, null);
            string hintText19T = ConstKey.cks;
            float textYT = 480f;
            UIController.Instance.pnPopupComfirm.GetComponent<PnPopupComfirm>().Show(hintText18T, hintText19T, null, null, textYT);

            // 直接创建怪物
            GameObject createdMonster = TownMng.Instance.SpawnMonster(monster_id, false, Strings.StringTable.ww());

            // 将怪物设置为已购买状态
            createdMonster.GetComponent<MonsterManager>().isPurchase = true;
            // The new monster is marked as bought and grabbed, then handed to the player
            // controller as GrabGobj so the player drags it into place rather than it filling a
            // slot.
            createdMonster.GetComponent<MonsterManager>().isGrab = true;

            // 退出月度面板
            UIController.Instance.uIMainMenu.GetComponent<UIMainMenu>().HidePanel();

            // 设置抓取状态
            pnMonster.isHold = true;

            // 关闭掉落信息面板
            UIController.Instance.pnDropInfo.GetComponent<PnDropInfo>().ClosePanel();

            // 设置玩家控制器的抓取对象
            MainController.Instance.playerController.GrabGobj = createdMonster;
        }
        else
        {
            // In auto mode the monster goes straight into a slot through PnMonster.
            Debug.Log(monster_id + "是月度赠送，且月度卡已激活，创建怪物！");
            pnMonster.ReplaceSlotMonster(monster_id);
        }
    }

    public void Start()
    {
        // condition_id is built from monster_id, so monster_id must be set before Start runs. A
        // missing unlock condition is created here so that CheckConditionSatisfied can find one.
        condition_id = ConstKey.ebg + monster_id;
        if (UnlockConditionMng.Instance.FindMonsterData(monster_id) == null)
        {
            Debug.Log("解锁条件不存在，新生成条件。");
            UnlockConditionMng.Instance.AddCondition(monster_id, condition_id);
        }
        // If RedDotManager is not ready or monster_id is empty, registration is skipped here and
        // retried by InitCard.
        RegisterRedDotListener();

    }

    void Update()
    {
        // 如果距离上次检查超过0.5秒
        if (Time.time - lastCheckTime >= 0.5f)
        {
            // Throttles the check to at most once per half second. While the card stays locked and
            // unclaimed, MarkUnlockedWithRedDot fires again on each pass until ClaimUnlock sets
            // isUnlocked.
            lastCheckTime = Time.time; // 更新最后检查时间
            // 检查条件并执行刷新
            if (CheckConditionSatisfied() && !isUnlocked)
            {
                MarkUnlockedWithRedDot();
            }
        }
    }

    /// <summary>
    /// 解锁条件检测
    /// </summary>
    public bool CheckConditionSatisfied()
    {
        // 检查怪物是否在解锁条件字典中
        if (!IsLocked || UnlockConditionMng.Instance.FindMonsterData(monster_id).IsUnlocked())
        {
            // True as soon as the card is shown unlocked; otherwise the result comes from the
            // condition registered in Start, so FindMonsterData must not return null here.
            return true;
        }
        // 条件未达成
        return false;
    }

    /// <summary>
    /// Moves a locked card into the pending-claim state {true, true}, lights its red dot and
    /// redraws it. Does nothing for cards already shown unlocked or for cards absent from
    /// MonsterUnlockStates.
    /// </summary>
    public void MarkUnlockedWithRedDot()
    {
        if (!IsLocked)
        {
            return;
        }

        if (!TownMng.Instance.MonsterUnlockStates.ContainsKey(monster_id))
        {
            Debug.LogWarning(Strings.StringTable.txn() + monster_id + Strings.StringTable.tyu());
            return;
        }

        TownMng.Instance.MonsterUnlockStates[monster_id] = new List<bool> { true, true };

        if (RedDotManager.Instance != null && !string.IsNullOrEmpty(monster_id))
        {
            string redDotPath = ConstKey.ebt + monster_id;
            RedDotManager.Instance.TriggerRedDot(redDotPath);
        }

        RefreshMonsterView();
    }

    /// <summary>
    /// Redraws the card from the two flags: index 0 toggles img_mark and index 1 decides IsLocked.
    /// Skipped once isUnlocked is set, which is why ClaimUnlock calls it before setting that flag,
    /// to get one last redraw with {false, false}.
    /// </summary>
    public void RefreshMonsterView()
    {
        if (isUnlocked)
        {
            return;
        }

        // 检查必要的数据存在性
        if (!TownMng.Instance.MonsterUnlockStates.ContainsKey(monster_id))
        {
            Debug.LogWarning(Strings.StringTable.txn() + monster_id + Strings.StringTable.tyw());
            return;
        }

        // 根据解锁状态设置标记显示
        if (TownMng.Instance.MonsterUnlockStates[monster_id][0])
        {
            GameObject mark = transform.Find("img_monster/img_mark").gameObject;
            mark.SetActive(true);
        }
        else
        {
            transform.Find("img_monster/img_mark").gameObject.SetActive(false);
        }

        // 根据解锁条件状态，设置条件标志和怪物标记的状态
        if (TownMng.Instance.MonsterUnlockStates[monster_id][1])
        {
            IsLocked = true;
            transform.Find("img_monster/tps_lock_icon").gameObject.SetActive(false);
            transform.Find("img_monster/img_monsterMask").gameObject.SetActive(true);
        }
        else
        {
            IsLocked = false;
            transform.Find("img_monster/tps_lock_icon").gameObject.SetActive(true);
            transform.Find("img_monster/img_monsterMask").gameObject.SetActive(false);
        }

        // 设置鬼火数量文本
        monster_cost.GetComponent<TextMeshProUGUI>().text = ConstKey.ebp + (int.Parse(MonsterDataLookup.Get(monster_id).GetPrice()) + int.Parse(MonsterDataLookup.Get(monster_id).GetSlotPrice())).ToString();

        // 设置怪物图片
        if (st_lt_monsterImgSprite.TryGetValue(monster_id, out img_monster_sprite))
        {
            img_monster.GetComponent<Image>().sprite = img_monster_sprite;
        }
        else
        {
            // Cache miss: loads the sprite from Resources once and keeps it for later refreshes of
            // this card.
            img_monster_sprite = Resources.Load<Sprite>(MonsterDataLookup.Get(monster_id).GetSpritePath());
            st_lt_monsterImgSprite[monster_id] = img_monster_sprite;
            img_monster.GetComponent<Image>().sprite = img_monster_sprite;
        }

        // 设置怪物图片尺寸
        img_monster.GetComponent<Image>().SetNativeSize();

        // 更新怪物图片状态
        RefreshRedDot();
    }

    /// <summary>
    /// 初始化
    /// </summary>
    public void InitCard()
    {
        // InitCard runs at most once per card; a second call is ignored, so the mouse handlers
        // below are never added twice.
        if (isInited)
        {
            return;
        }
        // A monster_id equal to ConstKey.ej is rejected, and the card stays uninitialised.
        if (monster_id == ConstKey.ej)
        {
            Debug.LogError(ConstKey.eu);
            return;
        }

        // 根据怪物图片设置位置，与怪物等级1，2前置坑图片等尺寸对应，以及根据怪物等级1等设置左下角鬼火消耗数。
        pnMonster = UIController.Instance.pnMonster.GetComponent<PnMonster>();

        img_monster_sprite = Resources.Load<Sprite>(MonsterDataLookup.Get(monster_id).GetSpritePath());
        img_monster.GetComponent<Image>().sprite = img_monster_sprite;
        img_monster.GetComponent<Image>().SetNativeSize();
        // 获取图片的宽高
        float imageWidth = img_monster_sprite.rect.width;
        float imageHeight = img_monster_sprite.rect.height;
        // 获取轴心点
        Vector2 pivot = img_monster_sprite.pivot;
        // 计算轴心点的百分比
        Vector2 normalizedPivot = new Vector2(pivot.x / imageWidth, pivot.y / imageHeight);
        // Converts the sprite's pixel pivot into the 0..1 range that RectTransform expects; for
        // example, a 64x128 sprite pivoted at (32, 16) gives (0.5, 0.125). With anchoredPosition
        // zeroed next, every monster's pivot lands on the same anchor point, whatever its size.
        RectTransform rectTransform = img_monster.GetComponent<RectTransform>();
        // 设置轴心点
        rectTransform.pivot = normalizedPivot;
        img_monster.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);

        // Shows ConstKey.ebp followed by price plus slot price, so "30" and "20" give 50.
        // int.Parse throws if either value is not an integer. RefreshMonsterView writes the same
        // text.
        monster_cost.GetComponent<TextMeshProUGUI>().text = ConstKey.ebp + (int.Parse(MonsterDataLookup.Get(monster_id).GetPrice()) + int.Parse(MonsterDataLookup.Get(monster_id).GetSlotPrice())).ToString();

        this.GetComponent<InfoMouseEvent>().OnEnterChanged += OnMouseEnter;
        this.GetComponent<InfoMouseEvent>().OnExitChanged += OnMouseExit;

        // TryAdd keeps any state already stored for this monster, so re-creating the card does not
        // reset a met or claimed unlock.
        TownMng.Instance.MonsterUnlockStates.TryAdd(monster_id, new List<bool> { false, true });
        isInited = true;

        RegisterRedDotListener();
    }

    /// <summary>
    /// 红点处理
    /// </summary>
    private void RefreshRedDot()
    {
        // Mirrors the manager's active state for this card's path onto red_point, when one is
        // assigned.
        if (RedDotManager.Instance != null && !string.IsNullOrEmpty(monster_id))
        {
            string redDotPath = ConstKey.ebt + monster_id;
            bool hasRedPoint = RedDotManager.Instance.IsRedDotActive(redDotPath);
            if (red_point != null)
            {
                red_point.SetActive(hasRedPoint);
            }
        }
    }

    /// <summary>
    /// OnRedDotChanged is static and shared by every card, so each card filters for its own path.
    /// </summary>
    private void HandleRedDotChanged(string pathCom)
    {
        if (pathCom == ConstKey.ebt + monster_id)
        {
            RefreshRedDot();
        }
    }

    /// <summary>
    /// 鼠标指向回调
    /// </summary>
    public void OnMouseEnter()
    {
        // Which panel opens depends on IsLocked: locked cards open the lock panel with
        // condition_id, and other cards open the drop panel.
        if (IsLocked)
        {
            // 锁定悬停
            UIController.Instance.pnLockInfo.GetComponent<PnLockInfo>().ReopenPanel();
            UIController.Instance.pnLockInfo.GetComponent<PnLockInfo>().monster_id = monster_id;
            UIController.Instance.pnLockInfo.GetComponent<PnLockInfo>().RefreshCondition(condition_id, monster_id);
        }
        else
        {
            // 战斗掉落悬停
            UIController.Instance.pnDropInfo.GetComponent<PnDropInfo>().monster_id = monster_id;
            UIController.Instance.pnDropInfo.GetComponent<PnDropInfo>().ActivatePanel();
            UIController.Instance.pnDropInfo.GetComponent<PnDropInfo>().RefreshMonster(monster_id);
        }
    }

    /// <summary>
    /// 鼠标移出回调
    /// </summary>
    public void OnMouseExit()
    {
        // Closes both panels, whichever one OnMouseEnter opened.
        UIController.Instance.pnLockInfo.GetComponent<PnLockInfo>().ClosePanel();
        UIController.Instance.pnDropInfo.GetComponent<PnDropInfo>().ClosePanel();
    }

    private void RegisterRedDotListener()
    {
        if (isRedDotRegistered)
        {
            return;
        }
        if (RedDotManager.Instance != null && !string.IsNullOrEmpty(monster_id))
        {
            // Every red-dot path in this class is ConstKey.ebt plus monster_id. The path is
            // registered with ConstKey.ebw, and the card joins the manager's bar list, which
            // OnDestroy undoes.
            string redDotPath = ConstKey.ebt + monster_id;
            // 往红点队列发送本组件解锁信息
            RedDotManager.Instance.RegisterRedDot(redDotPath, ConstKey.ebw);
            // 获取红点处理，以本组件为监听对象
            RedDotManager.Instance.AddMonsterBar(this);
            RedDotManager.OnRedDotChanged += HandleRedDotChanged;
            // The flag is set only after a successful registration, so a later call can retry.
            isRedDotRegistered = true;
            RefreshRedDot();
        }
    }

    /// <summary>
    /// 判断怪物是否可解锁，并解锁。
    /// </summary>
    public void ClaimUnlock()
    {
        if (!TownMng.Instance.MonsterUnlockStates.ContainsKey(monster_id))
        {
            Debug.LogWarning("月度怪物数据中没有怪物" + monster_id + "请检查是否在Resources/Staticdata/OtherData/CrystalMonsterStaticData中配置该怪物，并配置工具保存该配置文件。");
            return;
        }
        // Only a pending unlock with index 0 true can be claimed; otherwise nothing changes.
        if (!TownMng.Instance.MonsterUnlockStates[monster_id][0])
        {
            return;
        }

        // {false, false} sends later clicks down the spawn path in OnClick.
        TownMng.Instance.MonsterUnlockStates[monster_id] = new List<bool> { false, false };

        // 红点检测
        if (RedDotManager.Instance != null && !string.IsNullOrEmpty(monster_id))
        {
            string redDotPath = ConstKey.ebt + monster_id;
            RedDotManager.Instance.MarkRedDotSeen(redDotPath);
        }

        RefreshMonsterView();

        isUnlocked = true;
        // Re-running the hover handlers swaps an open lock panel for the drop panel, since
        // IsLocked is now false.
        OnMouseExit();
        OnMouseEnter();
    }

    /// <summary>
    /// 销毁对象时取消监听红点。
    /// </summary>
    private void OnDestroy()
    {
        // The static event would otherwise keep a delegate that calls into this destroyed card.
        RedDotManager.OnRedDotChanged -= HandleRedDotChanged;
        if (RedDotManager.Instance != null)
        {
            RedDotManager.Instance.UnregisterMonsterBar(this);
        }
    }
}
