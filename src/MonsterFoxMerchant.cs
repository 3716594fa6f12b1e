/*
 * The fox merchant is a monster that runs away when hit, drops fruit as its health falls, and
 * leaves by itself after 180 seconds alive. TakeDamage compares the current health ratio with a
 * stored baseline and spawns one fruit for each whole 5% step lost. LateUpdate runs the lifetime
 * timer; when it expires it sets leftOnTimeout, so PlayDeathAnimation picks the destroy-only path
 * instead of the reward path. Both paths end in DestroySelf, which sends the monster toward the
 * altar and removes it from the town list and the scene after one second.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Strings;

public class MonsterFoxMerchant : MonsterManager
{
    /// <summary>
    /// SpawnRandomFruit picks one of these ids uniformly for each threshold crossed.
    /// </summary>
    private readonly string[] fruitIds = { "20020", "20030", "20031" };
    /// <summary>
    /// Counts seconds alive in LateUpdate and is compared against deathDelay.
    /// </summary>
    private float deathTimer = 0;
    private const float deathDelay = 180;
    private const float sickTrapChance = 0.2f; // 死亡后生成临时传送门的概率
    private bool leftOnTimeout = false; // 标记是否处于金币状态
    /// <summary>
    /// Only ever lowered in whole thresholdStep amounts, so leftover damage below one step carries
    /// into the next hit.
    /// </summary>
    private float prevBossHpRatio = 1f; // 上一次记录的 Boss 血量比例
    private const float thresholdStep = 5f / 100f; // 血量降低5%的触发间隔

    public override void PlayDeathAnimation()
    {
        // Set only by the LateUpdate timeout, so a normal kill takes the reward branch.
        if (leftOnTimeout)
        {
            // Credits 状态下播放死亡动画后直接销毁
            GetComponent<CapsuleCollider>().excludeLayers = 768;
            AnimatorHelp.PlayAnimation(StringTable.FoxMerchantDeathAnim(), OnCreditsDeathFinished, true);
        }
        else
        {
            // Card 状态下播放死亡动画后掉落奖励
            GetComponent<CapsuleCollider>().excludeLayers = 768;
            AnimatorHelp.PlayAnimation(StringTable.FoxMerchantDeathAnim(), OnCardDeathFinished, true);
        }
    }

    private void OnCreditsDeathFinished()
    {
        DestroySelf();
    }

    private void OnCardDeathFinished()
    {
        DropRewards();
        // Random.value lies in [0, 1], so this passes on about one card death in five.
        if (UnityEngine.Random.value < sickTrapChance)
        {
            SpawnSickTrap();
        }
        DestroySelf();
    }

    private void SpawnSickTrap()
    {
        if (TownMng.Instance == null)
        {
            Debug.LogError("TownMng未初始化，无法生成临时传送门");
            return;
        }

        // 生成临时传送门
        TownMng.Instance.SpawnItem("20029", 1, transform.position, monsterUnit.id.ToString(), "SickTrap");
        Debug.Log("FoxMerchant 生成临时传送门：500秒后自毁");
    }

    private void SpawnRandomFruit()
    {
        if (TownMng.Instance == null)
        {
            Debug.LogError("TownMng未初始化，无法生成水果");
            return;
        }

        string fruitId = fruitIds[UnityEngine.Random.Range(0, fruitIds.Length)];
        // For example, HotLevel 120 gives floor(2.4) = 2 fruits, and any HotLevel below 50 gives
        // 0, which the next line raises to 1.
        int amount = Mathf.FloorToInt(TownMng.Instance.HotLevel / 50f); // 根据热度生成数量
        if (amount <= 0) amount = 1;

        TownMng.Instance.SpawnItem(fruitId, amount, transform.position, monsterUnit.id.ToString(), "Normal");
        Debug.Log($"FoxMerchant 生成水果 {fruitId} x{amount}");
    }

    public override void TakeDamage(float damage, GameObject hitter = null, float horForce = 1f,
        float verForce = 0, Vector3 pos = default, string damageType = "normal", bool isCritical = false)
    {
        if (monsterUnit == null || monsterUnit.isDead) return;

        // 调用基类受伤逻辑
        base.TakeDamage(damage, hitter, horForce, verForce, pos, damageType, isCritical);

        // Boss 死亡检查
        if (monsterUnit.isDead) return;

        // 受击立即撤退
        if (hitter != null && monsterFSM != null && monsterFSM.currentState != monsterFSM.states[MonsterState.escape])
        {
            // The check against the current state stops repeated hits from re-entering escape, and
            // hits with no hitter never trigger it.
            monsterFSM.SetState(MonsterState.escape);
        }

        // 当血量降至5%、10%、15%...时触发水果生成
        float currentBossHpRatio = monsterUnit.hp / monsterUnit.maxHp;
        // Example: with a baseline of 1.0, a hit down to 0.87 gives 0.13 / 0.05 = 2.6, so 2 fruits
        // spawn and the baseline becomes 0.90 rather than 0.87.
        if (prevBossHpRatio - currentBossHpRatio >= thresholdStep)
        {
            // 一次性补齐所有缺失的阈值生成
            int thresholdsPassed = Mathf.FloorToInt((prevBossHpRatio - currentBossHpRatio) / thresholdStep);
            for (int i = 0;i < thresholdsPassed;i++)
            {
                SpawnRandomFruit();
            }
            // 更新记录的血量比例（按对齐到最近阈值）
            prevBossHpRatio -= thresholdsPassed * thresholdStep;   // the last threshold passed
        }
    }

    protected override void LateUpdate()
    {
        base.LateUpdate();

        // 怪物死亡或未初始化时不触发
        if (monsterUnit == null || monsterUnit.isDead) return;

        // 累加计时器
        deathTimer += Time.deltaTime;

        // 达到死亡时间时强制死亡
        if (deathTimer >= deathDelay)
        {
            // isDead makes later LateUpdate calls return early, so the forced death runs only
            // once.
            leftOnTimeout = true; // 标记为金币状态
            monsterUnit.hp = 0; // 确保血量归零
            monsterUnit.isDead = true;
            buffManager?.ClearActiveBuffs();
            col.enabled = false;
            GetComponent<CapsuleCollider>().excludeLayers = 768;
            PlayDeathAnimation();
        }
    }

    public override void InitializeMonster(string tag = "0")
    {
        base.InitializeMonster(tag);
        this.monsterType = MonsterKind.fox;
        // 基于血量计算阈值记录
        ResetHealthRatio();
        // 重置死亡计时器
        deathTimer = 0;
        leftOnTimeout = false;
        // 初始化Boss血量记录
        prevBossHpRatio = 1f;
        // 重置计时器和状态标记
        deathTimer = 0;
        leftOnTimeout = false;
    }

    public override void DestroySelf()
    {
        // 改变目标并强制撤退
        target = TownMng.Instance.altar;
        monsterFSM.SetState(MonsterState.escape);

        // 清理出怪队列
        TownMng.Instance.monsters.Remove(this.gameObject);

        // 延迟死亡特效，撤退完成后消失
        Invoke("PlayDestroyFX", 1);
        Destroy(this.gameObject, 1);
    }

    public void PlayDestroyFX()
    {
        if (FXController.Instance != null && FXController.Instance.fx_monster_born != null)
        {
            FXController.Instance.SpawnAtTransformWithDepth(FXController.Instance.fx_monster_born, transform.Find(StringTable.FxPointName()).transform, 15f);
        }
    }

    public override void RestoreFromSave(MonsterSaveData data)
    {
        base.RestoreFromSave(data);
        // Sets the baseline to the restored health, so fruit thresholds are counted from that
        // ratio onward.
        ResetHealthRatio();     // the fruit of the health it lost before the save is paid
    }

    public void ResetHealthRatio()
    {
        // The maxHp check prevents division by zero and falls back to a full-health baseline.
        if (monsterUnit != null && monsterUnit.maxHp > 0)
        {
            prevBossHpRatio = monsterUnit.hp / monsterUnit.maxHp;
        }
        else
        {
            prevBossHpRatio = 1f;
        }
    }

}
