/*
 * Drives one dropped item in the world. Setup fills its data, sprite, quantity label and drop
 * animation, and starts the timers. After that, a mouse hover or the auto-pickup timer in Update
 * grants the item, or for the one id tested in OnMouseEnter unlocks a decorate entry. Items other
 * than that id are auto-picked at autoPickupTime, before mergeDelay runs out, so only that id
 * reaches the merge checks. When more than 50 items are tracked, TryMerge pairs two same-id items
 * by setting magnetTarget and canMagnet on both. UpdateMerge then moves them together, and DoMerge
 * replaces them with one item.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

/// <summary>
/// 用于控制物品
/// </summary>
public class ItemManager : MonoBehaviour
{
    public GameObject item;

    public SpriteRenderer img;

    public TMPro.TextMeshPro t_quantity;

    public AnimatorUtil animatorUtil;

    public ItemUnit itemUnit;


    /// <summary>
    /// Set in Setup; the auto-pickup time and the merge delay are both measured from it.
    /// </summary>
    float startTime;
    /// <summary>
    /// True while the item is paired for a merge; TryMerge sets it on both partners together, and
    /// Update then only runs UpdateMerge.
    /// </summary>
    bool canMagnet;
    bool canMerge;
    GameObject magnetTarget;

    /// <summary>
    /// Seconds after Setup before this item may start a merge or be chosen as a partner.
    /// </summary>
    float mergeDelay = 30f;
    float autoPickupTime = 3f;
    /// <summary>
    /// World distance between partners at which UpdateMerge calls DoMerge.
    /// </summary>
    float absorbRange = 30f;
    //融合参数
    float mergeRange = 200f;
    float mergeSpeed = 50f;
    float mergeCheckInterval = 0.5f;
    float lastMergeCheckTime;
    /// <summary>
    /// Copy of the item id from Setup; the `?? itemUnit.itemID` uses fall back to the data when it
    /// is null.
    /// </summary>
    string cachedItemId;
    /// <summary>
    /// Most other items a single TryMerge call examines, however long the list is.
    /// </summary>
    const int MergeCheckBudget = 30;
    /// <summary>
    /// Moved forward one place on each TryMerge call, so each scan starts at a different point in
    /// the shared list.
    /// </summary>
    int mergeCheckOffset;

    public void OnMouseEnter()
    {
        if (itemUnit.is_pick)
            return;
        // For this id, a hover can only unlock a decorate entry; it never calls PickedUp. If the
        // monster id is excluded or no decorate id is found, the item stays in the world.
        if(itemUnit.itemID == ContentTemp.aa.jfu)
        {
            if (itemUnit.monster_id != null && itemUnit.monster_id != ContentTemp.aa.ek && itemUnit.monster_id != ContentTemp.aa.jfv)
            {
                // 允许外部通过物品数据传入装饰配置ID
                string decorateId = itemUnit.decorateId;
                if (string.IsNullOrEmpty(decorateId))
                {
                    MonsterRecord monster = MonsterDataLookup.GetMonster(itemUnit.monster_id);
                    if (monster != null && monster.description != ContentTemp.aa.jfw)
                    {
                        // The decorate id is the first '|' segment of the description, so "12|..."
                        // gives "12".
                        decorateId = monster.description.Split('|')[0];
                    }
                }
                // 获取装饰数据
                if (!string.IsNullOrEmpty(decorateId))
                {
                    // Matches by the string form of each entry's id; no match logs an error and
                    // returns before the inventory refresh.
                    DecorateData decorate = MenuDataManager.Instance.decorateDataList.FirstOrDefault(d => d.id.ToString() == decorateId);
                    if (decorate == null)
                    {
                        Debug.LogError(ContentTemp.aa.jfx + decorateId);
                        return;
                    }
                    // 标记为已解锁
                    if (decorate.is_unlock == false)
                    {
                        decorate.is_unlock = true;

                        // 记录首次生效
                        string dropKey = itemUnit.monster_id + ContentTemp.aa.awm + decorateId;
                        if (!MenuDataManager.Instance.monsterDropDict.ContainsKey(dropKey))
                        {
                            MenuDataManager.Instance.monsterDropDict[dropKey] = false;
                        }
                        MenuDataManager.Instance.monsterDropDict[dropKey] = true;

                        // 触发红点
                        if (RedDotManager.Instance != null)  
                        {
                            string redDotId = ContentTemp.aa.jfy + decorateId;
                            RedDotManager.Instance.RegisterRedDot(redDotId, ContentTemp.aa.jfz);
                            RedDotManager.Instance.TriggerRedDot(redDotId);
                            Debug.Log(ContentTemp.aa.jga + decorateId + ContentTemp.aa.jgb);
                        }

                        Debug.Log(string.Format(ContentTemp.aa.jgc, itemUnit.monster_id, decorateId, decorate.is_unlock));
                        UIController.Instance.ShowMessage(
                        MainController.Instance.i18N_Controller.Translate(ContentTemp.aa.jgd),
                        ContentTemp.aa.jge,
                        null,
                        0f);

                        UIController.Instance.pnDecorate.GetComponent<PnDecorate>().RefreshBars();
                        // Unity's Destroy takes effect at the end of the frame, so the collect
                        // effect below can still use this transform.
                        DestroySelf();
                        ShowCollectEffect(CurrencyTable.GetItemData(itemUnit.itemID).item_type);
                    }
                    else
                    {
                        // An already unlocked decorate removes the drop with no message or effect.
                        DestroySelf();
                    }
                }
            }
        }
        else
        {
            PickedUp();

        }
        // Runs after every hover that gets past the is_pick check, even when nothing changed.
        UIController.Instance.pnInventory.GetComponent<PnInventory>().RefreshItemsPublic();

    }

    /// <summary>
    /// Must run before the first Update, since Update reads itemUnit without a null check.
    /// </summary>
    public void Setup(string _itemNo, int _quantity, Vector3 _instPos, string _monster_id, string _decorateId = "")
    {
        animatorUtil = ComponentExtensions.GetOrAddComponent<AnimatorUtil>(this.gameObject);
        animatorUtil._Animator = GetComponent<Animator>();

        // A numeric id below 15 keeps the prefab's sprite; "20" or a non-numeric id loads a sprite
        // from the item's path.
        if (!int.TryParse(_itemNo, out int itemNo) || itemNo >= 15)
        {
            img.sprite = Resources.Load<Sprite>(CurrencyTable.GetItemData(_itemNo).itemSpritePath);
        }

        SetQuantityText(_quantity);
        itemUnit = new ItemUnit(_itemNo, _quantity, _instPos,_monster_id, _decorateId);
        //设置item进场动画
        GetComponent<Animator>().enabled = true;
        PlayDropAnimation(_itemNo);
        // The guide-light items register with the screen arrow; DestroySelf removes the item from
        // it again.
        if (_itemNo == ItemNo.上引导光 || _itemNo == ItemNo.下引导光)
        {
            UIController.Instance.ScreenGuidArrow.GetComponent<SceneGuidArrow>().AddTarget(gameObject);
        }

        startTime = Time.time;
        cachedItemId = _itemNo;
    }

    /// <summary>
    /// Raises the shader value from 0 to 1 over dissolveSpeed seconds; with 0.5, it is 0.5 at 0.25
    /// s. The last set makes sure it ends at exactly 1.
    /// </summary>
    IEnumerator DissolveRoutine(Material material, float dissolveSpeed)
    {
        float start = Time.time;
        float end = start + dissolveSpeed;
        while (Time.time < end)
        {
            float value = (Time.time - start) / dissolveSpeed;
            material.SetFloat(ContentTemp.aa.ewy, value);

            yield return null;
        }
        material.SetFloat(ContentTemp.aa.ewy, 1f);

    }

    public void SetQuantityText(int _quantity)
    {
        // A quantity of 1 or less shows the fixed text instead of a number.
        if (_quantity > 1)
        {
            t_quantity.text = _quantity.ToString();
        }
        else
        {
            t_quantity.text = ContentTemp.aa.jgh;
        }
    }

    void PickedUp()
    {
        if (itemUnit == null || itemUnit.is_pick)
            return;

        string id = itemUnit.itemID;
        // These three ids are granted and removed at once with a collect effect, and is_pick is
        // never set for them.
        if (id == ItemNo.金币 || id == ItemNo.灵知之盐 || id == ContentTemp.aa.flq)
        {
            TownMng.Instance.GrantReward(id, itemUnit.Quantity, gameObject);
            DestroySelf();
            ShowCollectEffect(CurrencyTable.GetItemData(id).item_type);
            return;
        }

        // Set before granting, so hovers and Update ignore the item while the dissolve and tween
        // run; the tween's completion callback destroys it.
        itemUnit.is_pick = true;
        //存粮
        TownMng.Instance.GrantReward(id, itemUnit.Quantity, gameObject);
        //取消进场动画
        GetComponent<Animator>().enabled = false;

        FXController.Instance.SpawnAtTransformWithDepth(FXController.Instance.fx_item, transform, 15f);
        //播放溶解动画
        Dissolve();

        TweenHelper.RewindAndPlayTween(gameObject, ContentTemp.aa.jgl);
        TweenHelper.SetTweenCompleteCallback(gameObject, ContentTemp.aa.jgl, delegate () { DestroySelf(); });

        TweenHelper.RewindAndPlayTween(transform.Find(ContentTemp.aa.jgm).Find(ContentTemp.aa.jgn).gameObject, ContentTemp.aa.jgo);
    }


    /// <summary>
    /// Clears the partner's pairing, so the partner goes back to the normal Update path. Removing
    /// the item from TownMng.Instance.items keeps it out of later TryMerge scans.
    /// </summary>
    public void DestroySelf()
    {
        // 解绑双向磁吸
        if (canMagnet && magnetTarget != null)
        {
            ItemManager otherItem = magnetTarget.GetComponent<ItemManager>();
            if (otherItem != null)
            {
                otherItem.magnetTarget = null;
                otherItem.canMagnet = false;
            }
        }

        TownMng.Instance.items.Remove(gameObject);
        UIController.Instance.ScreenGuidArrow.GetComponent<SceneGuidArrow>().RemoveTarget(gameObject);
        Destroy(gameObject);
    }


    /// <summary>
    /// Picks a drop trigger by id; any id not matched here gets the fallback trigger.
    /// </summary>
    public void PlayDropAnimation(string _itemNo)
    {
        if (_itemNo == ItemNo.灵知之盐)
        {
            animatorUtil.SetAnimatorTrigger(ItemNo.上灵知动画, -1, 0f);
            return;
        }

        if (_itemNo == ItemNo.金币)
        {
            animatorUtil.SetAnimatorTrigger(ItemNo.上金币动画, -1, 0f);
            return;
        }

        if (_itemNo == ContentTemp.aa.flq)
        {
            animatorUtil.SetAnimatorTrigger(ContentTemp.aa.flr, -1, 0f);
            return;
        }


        if (_itemNo == ItemNo.加速)
        {
            animatorUtil.SetAnimatorTrigger(ItemNo.上加速动画, -1, 0f);
        }
        else
        {
            animatorUtil.SetAnimatorTrigger(ItemNo.排箫动画, -1, 0f);
        }

    }

    /// <summary>
    /// Callers pass the item type, not the item id; a type not listed here only logs an error.
    /// </summary>
    public void ShowCollectEffect(string _itemNo)
    {
        if (_itemNo == ContentTemp.aa.sw)
        {
            FXController.Instance.SpawnAtTransformWithDepth(FXController.Instance.fx_coin, transform, 15f);
        }
        else if (_itemNo == ContentTemp.aa.bnd)
        {
            FXController.Instance.SpawnAtTransformWithDepth(FXController.Instance.fx_honor, transform, 15f);
        }
        else if (_itemNo == ContentTemp.aa.hkq)
        {
            FXController.Instance.SpawnAtTransformWithDepth(FXController.Instance.fx_gem, transform, 15f);
        }
        else if (_itemNo == ContentTemp.aa.hkr)
        {
            FXController.Instance.SpawnAtTransformWithDepth(FXController.Instance.fx_treasure, transform, 15f);
        }
        else
        {
            Debug.LogError(ContentTemp.aa.jgp);
        }

    }

    private void Dissolve()
    {
        Transform childTran = transform.Find(ContentTemp.aa.jgq);

        // Reading renderer.material gives each renderer its own material instance, so each child
        // dissolves in its own coroutine.
        foreach (SpriteRenderer renderer in childTran.GetComponentsInChildren<SpriteRenderer>())
        {
            if (renderer != null && renderer.material != null)
            {
                renderer.material.SetFloat(ContentTemp.aa.ewy, 0.0f);
                StartCoroutine(DissolveRoutine(renderer.material, 0.5f));
            }
        }
    }

    public void Update()
    {
        // 自动消失逻辑
        if (itemUnit.itemID == ItemNo.灵知之盐 && itemUnit.drop_time + 600f * GameTime.GameTimeScale < GameTime.CurrentTime)
        {
            DestroySelf();
        }

        // 磁吸中：每帧必须更新运动
        if (itemUnit.is_pick || canMagnet)
        {
            if (canMagnet && magnetTarget != null)
            {
                UpdateMerge();
            }
            return;
        }

        // 自动拾取
        if ((cachedItemId ?? itemUnit.itemID) != ContentTemp.aa.jfu && Time.time - startTime >= autoPickupTime)
        {
            PickedUp();
            UIController.Instance.pnInventory.GetComponent<PnInventory>().RefreshItemsPublic();
            return;
        }

        if (!canMerge && Time.time - startTime >= mergeDelay)
        {
            canMerge = true;
        }

        // 磁吸检测：物品数量过多时按间隔检测是否融合
        if (canMerge && TownMng.Instance.items.Count > 50 && Time.time - lastMergeCheckTime >= mergeCheckInterval)
        {
            lastMergeCheckTime = Time.time;
            TryMerge(); // 检测是否融合
        }
    }

    void TryMerge()
    {
        // An item that is already paired never looks for a second partner.
        if ((magnetTarget != null || canMagnet) ) return;

        // Squared distances are compared, so 200 becomes 40000 and no square root is needed.
        float mergeDistSqr = mergeRange * mergeRange;
        Vector3 itemPos = transform.position;
        string myId = cachedItemId ?? itemUnit.itemID;

        int checkedCount = 0;
        int count = TownMng.Instance.items.Count;
        // Update only calls this with more than 50 items, so count is never zero here. With count
        // 60 and offset 59, the scan visits 59, 0, 1 and so on.
        mergeCheckOffset = (mergeCheckOffset + 1) % count;
        for (int i = 0; i < count && checkedCount < MergeCheckBudget; i++) // 硬性限制检测数量
        {
            int index = (mergeCheckOffset + i) % count;
            GameObject otherGo = TownMng.Instance.items[index];
            if (otherGo == gameObject) continue;
            checkedCount++;

            Vector3 otherPos = otherGo.transform.position;
            if ((itemPos - otherPos).sqrMagnitude > mergeDistSqr) continue;

            ItemManager otherItem = otherGo.GetComponent<ItemManager>();
            if (otherItem == null) continue;

            // 磁吸绑定
            if ((otherItem.cachedItemId ?? otherItem.itemUnit.itemID) != myId ||
                !otherItem.canMerge ||
                otherItem.canMagnet ||
                otherItem.magnetTarget != null)
                continue;

            magnetTarget = otherGo;
            canMagnet = true;
            otherItem.magnetTarget = gameObject;
            otherItem.canMagnet = true;
            break; // 找到1个就停止，绝不浪费
        }
    }

    void UpdateMerge()
    {
        if (magnetTarget == null)
        {
            canMagnet = false;
            return;
        }

        // The distance is measured before the move. Both partners move toward each other each
        // frame, and the first to come within absorbRange runs DoMerge.
        Vector3 direction = (magnetTarget.transform.position - transform.position).normalized;
        float distance = Vector3.Distance(transform.position, magnetTarget.transform.position);
        transform.position += direction * mergeSpeed * Time.deltaTime;

        if (distance <= absorbRange)
        {
            DoMerge();
        }
    }
    /// <summary>
    /// Spawns one item at the midpoint with the summed quantity, so 3 and 4 give 7, using this
    /// item's id, monster id and decorate id. target.DestroySelf clears this item's pairing, so its
    /// own DestroySelf then skips the unbinding.
    /// </summary>
    void DoMerge()
    {
        // 目标检查
        if (magnetTarget == null) return;
        ItemManager target = magnetTarget.GetComponent<ItemManager>();
        if (target == null) return;

        // 融合数量累加
        int totalQuantity = itemUnit.Quantity + target.itemUnit.Quantity;

        // 计算融合后世界坐标
        Vector3 mergePos = (transform.position + magnetTarget.transform.position) / 2f;

        // 生成融合后的物品
        TownMng.Instance.SpawnItem(itemUnit.itemID, totalQuantity, mergePos, itemUnit.monster_id, itemUnit.decorateId);

        // 解绑目标，销毁两个物品
        magnetTarget = null;
        target.DestroySelf();
        DestroySelf();
    }
}
