/*
 * Runs a town building that, once its cooldown ends, offers three card buttons, each holding a
 * pair of town buffs from TownMng, and applies the pair the player picks. Update counts
 * data.cd_current down every frame and hides the choices meanwhile. When it reaches zero, Update
 * shows the buttons and, unless isShow is set, calls RollNewCards to fill and save three new
 * pairs. ApplyCardChoiceA adds the chosen pair, clears and saves all three packs, and restarts the
 * cooldown. LoadData restores saved packs so a reload keeps the cards on offer. HighlightCard
 * enlarges a card and previews it for a short, renewable time.
 */
using System.Collections.Generic;
using UnityEngine;
using OPS.Obfuscator.Attribute;

public class DecorateTownBuff : DecorateController
{
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public GameObject choose_cards;
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public List<TownBuff> card1_townBuffs = new List<TownBuff>();
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public List<TownBuff> card2_townBuffs = new List<TownBuff>();
    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The class is a Unity class (MonoBehaviour/...) and the setting 'Obfuscate Public unity fields' is deactivated.")]
    public List<TownBuff> card3_townBuffs = new List<TownBuff>();

    /// <summary>
    /// The three Lighter flags are set by HighlightCard and read by Update to scale the matching
    /// button to 2. isShow marks that the current packs were rolled or restored, so Update does not
    /// reroll them while the timer sits at zero.
    /// </summary>
    bool card1Lighter, card2Lighter, card3Lighter,isShow;

    /// <summary>
    ///  卡牌冷却时间（秒）
    /// </summary>
    public float CooldownSeconds
    {
        get
        {
            // Entry 3 of the stats row is a value in minutes, and the result is in seconds: "2.5"
            // gives 60 * 2.5 = 150. An empty entry logs an error and falls back to 60 seconds. A
            // non-numeric entry makes float.Parse throw.
            string value = data.ReadEntryStatsA()[3];
            if (string.IsNullOrEmpty(value))
            {
                Debug.LogError("城镇buff卡牌冷却时间配置为空");
                return 60f;
            }
            return 60 * float.Parse(value);
        }
    }


    /// <summary>
    /// 开局重置buff，其他需要重置的内容
    /// </summary>
    /// <param name="_d"></param>
    /// <param name="createFX"></param>
    public override void LoadData(DecorateData _d, bool createFX = true)
    {
        base.LoadData(_d, createFX);
        Debug.Log("重置buff，其他需要重置的内容");

        //检查时间
        if (_d.cd_current == -1f)
        {
            //重置时间
            RestartCooldown();
        }

        //检查cardxxTownBuffs 不为空，有数据
        if (_d.is_build && _d.card1_townBuffs != null && _d.card1_townBuffs.Count > 0)
        {
            // Saved packs are restored only for a built building whose first pack is non-empty.
            // The lists are assigned by reference, so they are shared with _d. Setting isShow
            // stops Update from rolling over them.
            card1_townBuffs = _d.card1_townBuffs;
            card2_townBuffs = _d.card2_townBuffs;
            card3_townBuffs = _d.card3_townBuffs;

            isShow = true;

            Debug.Log($"更新数据 card1_townBuffs:{card1_townBuffs.Count},card2_townBuffs:{card2_townBuffs.Count},card3_townBuffs:{card3_townBuffs.Count}");

        }
    }

    /// <summary>
    ///  所有卡牌选中情况
    /// </summary>
    public void ApplyCardChoiceA(string _buttonName)
    {
        // The button name picks the pack, and entries 0 and 1 are both added, so a pack needs at
        // least two entries. Any other name applies nothing but still clears, saves and restarts
        // the cooldown.
        if (_buttonName == "btn_card1") // 士气+通用1
        {
            //买下购买卡
            TownMng.Instance.AddTownBuff(card1_townBuffs[0]);
            //买下通用卡
            TownMng.Instance.AddTownBuff(card1_townBuffs[1]);
            // Plays the apply effect on the clicked button's transform with depth 15.
            FXController.Instance.SpawnAtTransformWithDepth(FXController.Instance.fx_card_apply, choose_cards.transform.Find("btn_card1").transform, 15);
        }
        else if (_buttonName == "btn_card2")// 评级+通用1
        {
            //买下购买卡
            TownMng.Instance.AddTownBuff(card2_townBuffs[0]);
            //买下通用卡
            TownMng.Instance.AddTownBuff(card2_townBuffs[1]);
            FXController.Instance.SpawnAtTransformWithDepth(FXController.Instance.fx_card_apply, choose_cards.transform.Find("btn_card2").transform, 15);
        }
        else if (_buttonName == "btn_card3")// 概率+通用1
        {
            //买下购买卡
            TownMng.Instance.AddTownBuff(card3_townBuffs[0]);
            //买下通用卡
            TownMng.Instance.AddTownBuff(card3_townBuffs[1]);
            FXController.Instance.SpawnAtTransformWithDepth(FXController.Instance.fx_card_apply, choose_cards.transform.Find("btn_card3").transform, 15);
        }
        //重置卡牌
        card1_townBuffs.Clear();
        card2_townBuffs.Clear();
        card3_townBuffs.Clear();
        Save();

        SteamAchievementMng.Instance.CountTownBuffChoices();
        // 重置顾客点卡时间
        RestartCooldown();
    }

    /// <summary>
    /// 卡牌1、2、3选中后调用
    /// </summary>
    /// <param name="_buttonName"></param>
    public void HighlightCard(string _buttonName)
    {
        //打开备选卡窗口
        if (_buttonName == "btn_card1")
        {
            UIController.instance.pnTownBuffCard.GetComponent<PnTownBuffCard>().Open(card1_townBuffs[0], card1_townBuffs[1], true);
            card1Lighter = true;
            // Cancelling the pending call before invoking it again makes repeated calls extend the
            // highlight. The card shrinks and the panel closes 0.1 s after the last call, so calls
            // every frame at 60 fps keep it open.
            CancelInvoke("SetCard1LightBiggerFalse");
            Invoke("SetCard1LightBiggerFalse", 0.1f);
        }
        else if (_buttonName == "btn_card2")
        {
            UIController.instance.pnTownBuffCard.GetComponent<PnTownBuffCard>().Open(card2_townBuffs[0], card2_townBuffs[1], true);
            card2Lighter = true;
            CancelInvoke("SetCard2LightBiggerFalse");
            Invoke("SetCard2LightBiggerFalse", 0.1f);
        }
        else if (_buttonName == "btn_card3")
        {
            UIController.instance.pnTownBuffCard.GetComponent<PnTownBuffCard>().Open(card3_townBuffs[0], card3_townBuffs[1], true);
            card3Lighter = true;
            CancelInvoke("SetCard3LightBiggerFalse");
            Invoke("SetCard3LightBiggerFalse", 0.1f);
        }
    }

    /// <summary> card1鼠标移出区域 </summary>
    [NotObfuscatedCause("Because the method might be a method called through reflection.")]
    public void SetCard1LightBiggerFalse()
    {
        // Reached through Invoke by method name from HighlightCard, so renaming it without
        // changing that string leaves the card enlarged. The panel is shared, so this also closes
        // it when another card opened it in the meantime.
        card1Lighter = false;
        UIController.instance.pnTownBuffCard.GetComponent<PnTownBuffCard>().ClosePanel();
    }

    /// <summary> card2鼠标移出区域 </summary>
    [NotObfuscatedCause("Because the method might be a method called through reflection.")]
    public void SetCard2LightBiggerFalse()
    {
        card2Lighter = false;
        UIController.instance.pnTownBuffCard.GetComponent<PnTownBuffCard>().ClosePanel();
    }

    /// <summary> card3鼠标移出区域 </summary>
    [NotObfuscatedCause("Because the method might be a method called through reflection.")]
    public void SetCard3LightBiggerFalse()
    {
        card3Lighter = false;
        UIController.instance.pnTownBuffCard.GetComponent<PnTownBuffCard>().ClosePanel();
    }

    /// <summary>
    /// 重置顾客点卡时间
    /// </summary>
    public void RestartCooldown()
    {
        // Sets the full configured cooldown. The next Update sees a positive value, hides the
        // choices and clears isShow, so new cards are rolled once the timer runs out.
        data.cd_current = CooldownSeconds;
    }


    [NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
    public override void Update()
    {
        base.Update();
        //点卡倒计时冷却
        if (data.cd_current > 0)
        {
            // The same frame can bring the value to zero or below, and then the next block shows
            // the choices straight away.
            data.cd_current -= Time.deltaTime;
            choose_cards.SetActive(false);
            isShow = false;
        }
        //点卡倒计时结束，走选项重置
        if (data.cd_current <= 0)
        {
            // Clamped so the timer never stays negative while the choices are open.
            data.cd_current = 0;
            choose_cards.SetActive(true);
            //检索是否有卡牌在选项中，检索是否有卡牌buff存储了已选的卡牌buff，检索是否是进入游戏，随机产生卡牌
            if (!isShow)
            {
                // Rolls once per expired cooldown. isShow, set by RollNewCards or by a restored
                // save, keeps later frames from rolling again.
                RollNewCards();
            }
        }
        //卡1放大情况
        if (card1Lighter)
        {
            // Scales are reapplied every frame by looking up children by name, so choose_cards
            // must contain buttons named btn_card1 to btn_card3.
            this.choose_cards.transform.Find("btn_card1").localScale = new Vector3(2, 2, 2);
        }
        else
        {
            this.choose_cards.transform.Find("btn_card1").localScale = new Vector3(1, 1, 1);
        }
        //卡2放大情况
        if (card2Lighter)
        {
            this.choose_cards.transform.Find("btn_card2").localScale = new Vector3(2, 2, 2);
        }
        else
        {
            this.choose_cards.transform.Find("btn_card2").localScale = new Vector3(1, 1, 1);
        }
        //卡3放大情况
        if (card3Lighter)
        {
            this.choose_cards.transform.Find("btn_card3").localScale = new Vector3(2, 2, 2);
        }
        else
        {
            this.choose_cards.transform.Find("btn_card3").localScale = new Vector3(1, 1, 1);
        }
    }

    [NotObfuscatedCause("Because the method might be a method called through reflection.")]
    public override void RecycleBuilding()
    {
        base.RecycleBuilding();
    }

    private void Save()
    {
        // Stores copies of the lists, so a later Clear on the component's lists does not empty the
        // saved ones. Nothing is stored while data is null.
        if (data != null)
        {
            data.card1_townBuffs = new List<TownBuff>(card1_townBuffs);
            data.card2_townBuffs = new List<TownBuff>(card2_townBuffs);
            data.card3_townBuffs = new List<TownBuff>(card3_townBuffs);

            Debug.Log("保存城镇buff卡牌信息");
        }
    }

    /// <summary>
    /// 顾客每次点卡后刷新卡牌位置
    /// </summary>
    public void RollNewCards()
    {
        isShow = true;

        //1.清空所有卡包
        card1_townBuffs.Clear();
        card2_townBuffs.Clear();
        card3_townBuffs.Clear();
        //2.生成新卡包1
        TownBuff[] card1 = TownMng.Instance.GetSecondaryTownBuffs(1);
        if (card1 != null)
        {
            card1_townBuffs.Add(card1[0]);
            card1_townBuffs.Add(card1[1]);
        }
        //3.生成新卡包2
        TownBuff[] card2 = TownMng.Instance.GetSecondaryTownBuffs(1);
        if (card2 != null)
        {
            card2_townBuffs.Add(card2[0]);
            card2_townBuffs.Add(card2[1]);
        }
        //5.生成新卡包3
        TownBuff[] card3 = TownMng.Instance.GetSecondaryTownBuffs(1);
        if (card3 != null)
        {
            card3_townBuffs.Add(card3[0]);
            card3_townBuffs.Add(card3[1]);
        }
        //--assign cards
        Debug.Log("生成了新的卡片到选项中 卡包1：" + card1_townBuffs[0].Description + "和" + card1_townBuffs[1].Description);
        Debug.Log("生成了新的卡片到选项中 卡包2：" + card2_townBuffs[0].Description + "和" + card2_townBuffs[1].Description);
        Debug.Log("生成了新的卡片到选项中 卡包3：" + card3_townBuffs[0].Description + "和" + card3_townBuffs[1].Description);

        // Saved so that a reload shows these same three packs instead of rolling new ones.
        Save();
    }

    /// <summary>
    /// 查找城镇buff
    /// </summary>
    public TownBuff FindTownBuffStrict(string type)
    {
        //查找Buff 1
        TownBuff TownBuff = TownMng.Instance.PickRandomTownBuff(type, data.lv, -1f);
        if (TownBuff != null) Debug.Log($"成功查找到======城镇buff类别：{type}，id：{TownBuff.TBuffId}，名称：{TownBuff.Description}，等级：{data.lv}");
        else Debug.LogWarning($"查找失败===城镇buff类别：{type}，没有等级为{data.lv}的目标Buff");

        return TownBuff;
    }
}
