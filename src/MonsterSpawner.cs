/*
 * Times the appearance of two tracked monsters, one whose unit id matches CachedString3105 (kept
 * in obj_thief) and one matching CachedString3000 (kept in obj_merchant), and drops the first
 * one's loot. A per-frame tick looks for a match in the monster list. Only when none exists does
 * it advance a timer toward a random deadline, and once the deadline passes with the altar at
 * level 2 or more, it resets both and spawns. Spawning scales or sets health from the floor's
 * config row and places the monster near a random child of the area. Flags on the monster limit
 * each loot path to one drop.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MonsterSpawner
{
    /// <summary>
    /// Called from TickThiefSpawn after its timer and deadline are already reset, so any early
    /// return here means the next attempt waits for a freshly drawn deadline rather than retrying
    /// next frame.
    /// </summary>
    private void SpawnThiefInArea(Transform t_ar, int a_nfloorIndx)
    {
        if (TownMng.Instance == null) { Debug.LogError(Strings.StringTable.niw()); return; }
        if (t_ar == null) { Debug.LogError(Strings.StringTable.nix()); return; }
        // An area with no children offers no spawn point, and the random child pick below needs at
        // least one.
        if (t_ar.childCount == 0) { Debug.LogError(Strings.StringTable.niy()); return; }

        // The new object becomes the tracked obj_thief at once, so GetThief and
        // ProcessTrackedThiefLoot see it even if a later check here returns early.
        obj_thief = TownMng.Instance.SpawnMonster(Strings.StringTable.CachedString3105(), Strings.StringTable.ww());
        if (obj_thief == null) { Debug.LogError(Strings.StringTable.niz()); return; }

        MonsterManager manager = obj_thief.GetComponent<MonsterManager>();
        if (manager == null || manager.monsterUnit == null) { Debug.LogError(Strings.StringTable.nja()); return; }
        // Config rows are keyed by the floor index as a decimal string; floor 3 looks up "3".
        ConfigRow lc_data = ConfigTable.Get(a_nfloorIndx.ToString());
        if (lc_data == null) { Debug.LogError(string.Format(Strings.StringTable.njb(), a_nfloorIndx)); return; }
        // float.Parse throws on text that is not a number, which aborts the spawn after the
        // monster already exists.
        float ngap = float.Parse(lc_data.GetHpRate());
        // Scales the spawned unit's base hp by the rate: base 100 with rate "1.5" gives 150. Only
        // hp is changed here.
        manager.monsterUnit.hp = manager.monsterUnit.hp * ngap;
        // The int overload of Random.Range excludes its upper bound, so with 4 children the index
        // is 0 to 3.
        int randIndex = UnityEngine.Random.Range(0, t_ar.childCount);
        Transform spawnPoint = t_ar.GetChild(randIndex);
        if (spawnPoint == null) { Debug.LogError(string.Format(Strings.StringTable.njc(), randIndex)); return; }
        // Scatters the monster around the spawn point: whole-number x offsets from -200 to 199 and
        // y from -20 to 19 (int overloads), and a float z offset from -0.5 to 0.5.
        obj_thief.transform.position = spawnPoint.position + new Vector3(UnityEngine.Random.Range(-200, 200), UnityEngine.Random.Range(-20, 20), UnityEngine.Random.Range(-0.5f, 0.5f));
        // The birth effect is optional; without the controller or its prefab the spawn still
        // stands and only a warning is logged.
        if (FXController.Instance != null && FXController.Instance.fx_monster_born != null)
        {
            FXController.Instance.SpawnAtTransformWithDepth(FXController.Instance.fx_monster_born, obj_thief.transform, 15f);
        }
        else
            Debug.LogWarning(Strings.StringTable.njd());
    }

    /// <summary>
    /// Returns whatever was last stored in obj_thief, either by a spawn or by a thief tick that
    /// found a matching monster in the list.
    /// </summary>
    public GameObject GetThief()
    {
        return obj_thief;
    }
    private const string modelName = "2000";
    /// <summary>
    /// Bounds, in seconds of accumulated Time.deltaTime, for the random wait before a thief spawn.
    /// </summary>
    private const float MinSpawnTime = 120f;
    private const float MaxSpawnTime = 300f;
    /// <summary>
    /// Passed as the rate argument to townData.TrySpawnGoblin on every loot drop that reaches the
    /// end of DropThiefLoot.
    /// </summary>
    private const float GoblinEggDropRate = 0.05f;
    private const string modelName_merchant = "2001";
    /// <summary>
    /// Bounds, in seconds, for the random wait before a merchant spawn.
    /// </summary>
    private const float MinSpawnTime_merchant = 300f;
    private const float MaxSpawnTime_merchant = 1500f;
    private const float spawn_merchant_percentage = 0.2f;

    /// <summary>
    /// Seconds accumulated toward spawn_time_merchant while no merchant match is in the list; it
    /// pauses, rather than resets, while one is present.
    /// </summary>
    private float current_time_merchant = 0f;
    private float spawn_time_merchant = -1f;     // 这一轮的随机出现时间，出现后重抽
    /// <summary>
    /// Set by the merchant tick when its scan finds a match and by the merchant spawn.
    /// </summary>
    private GameObject obj_merchant = null;
    /// <summary>
    /// Same scheme as the merchant timer; ResetThiefTimer zeroes it without touching the pending
    /// deadline.
    /// </summary>
    private float current_time_thief = 0f;
    /// <summary>
    /// Negative means no deadline is pending; the tick draws one from 120 to 300 seconds the next
    /// time it runs without a match.
    /// </summary>
    private float spawn_time_thief = -1f;
    private GameObject obj_thief = null;

    /// <summary>
    /// Meant to run once per frame, since each call adds one Time.deltaTime. The scan stops at the
    /// first entry whose unit id equals CachedString3000 and tracks it; while one is present the
    /// timer neither advances nor resets.
    /// </summary>
    public void TickMerchantSpawn(List<GameObject> list_monster, GameObject obj_buiding, Transform parentTransform_monster, int nfloorIndx_monster)
    {
        // check need to spawn monster or not
        if (list_monster == null)
        {
            Debug.LogError(Strings.StringTable.nje());
            return;
        }
        bool foundMonster = false;
        foreach (var monster in list_monster)
        {
            if (monster != null)
            {
                var monsterManager = monster.GetComponent<MonsterManager>();
                if (monsterManager != null && monsterManager.monsterUnit != null && monsterManager.monsterUnit.id == Strings.StringTable.CachedString3000())
                {
                    foundMonster = true;
                    obj_merchant = monster;
                    break;
                }
            }
        }

        if (!foundMonster)
        {
            // The timer advances and a deadline is drawn before the building checks, so time keeps
            // accruing even on frames where the altar lookup fails.
            current_time_merchant += Time.deltaTime;
            // The float overload includes both bounds; a draw of 600 means the merchant appears
            // after about ten minutes without one present, provided the altar level allows it
            // then.
            if (spawn_time_merchant < 0f) spawn_time_merchant = UnityEngine.Random.Range(MinSpawnTime_merchant, MaxSpawnTime_merchant);
            if (obj_buiding == null)
            {
                Debug.LogError(Strings.StringTable.njf());
                return;
            }

            AltarController altarController = obj_buiding.GetComponent<AltarController>();
            if (altarController == null)
            {
                Debug.LogError(Strings.StringTable.njg());
                return;
            }

            if (altarController.altarUnit == null)
            {
                Debug.LogError(Strings.StringTable.njh());
                return;
            }
            
            // Both conditions must hold on the same frame; if the deadline has passed but the
            // altar is below level 2, the timer keeps growing and the spawn fires on the first
            // tick at level 2 or more.
            if (current_time_merchant >= spawn_time_merchant && altarController.altarUnit.level >= 2)
            {
                // Reset before the spawn call, so a spawn that bails out still starts a new wait
                // with a new random deadline.
                current_time_merchant = 0;
                spawn_time_merchant = -1f;
                // Spawn a new monster
                SpawnMerchantMonsterInArea(parentTransform_monster, nfloorIndx_monster);
               
            }
        }
    }

    /// <summary>
    /// Returns the last stored obj_merchant, set by the merchant tick's list scan or by a merchant
    /// spawn.
    /// </summary>
    public GameObject GetMerchant()
    {
        return obj_merchant;
    }

    /// <summary>
    /// Checks the tracked obj_thief on each call and, once its unit reports dead, routes to the
    /// death drop; the is_dropped_honor flag inside DropThiefLoot makes later calls drop nothing
    /// more.
    /// </summary>
    public void ProcessTrackedThiefLoot()
    {
        if (obj_thief != null)
        {
            MonsterTheif monsterTheif = obj_thief.GetComponent<MonsterTheif>();
            if (monsterTheif != null && monsterTheif.monsterUnit != null)
            {
                if (monsterTheif.monsterUnit.isDead)
                {
                    DropThiefLoot(monsterTheif, true);
                }
            }
        }
    }

    /// <summary>
    /// Two separate once-only paths: bWhenDead true uses the unit's is_dropped_honor flag, false
    /// uses the monster's hasDroppedLootOnLanding flag, so one monster can drop loot once on each
    /// path.
    /// </summary>
    public void DropThiefLoot(MonsterTheif monsterTheif, bool bWhenDead)
    {
        if (monsterTheif == null)
        {
            Debug.LogError(Strings.StringTable.nlf());
            return;
        }
        
        if (monsterTheif.monsterUnit == null )
        {
            Debug.LogError(Strings.StringTable.nlg());
            return;
        }

        if (bWhenDead)
        {
            if (monsterTheif.monsterUnit.is_dropped_honor)
            {
                return;
            }

            // The flag is set before the TownMng and config checks, so a drop that fails below is
            // still counted and never retried.
            monsterTheif.monsterUnit.is_dropped_honor = true;
        }
        else
        {
            if (monsterTheif.hasDroppedLootOnLanding)
            {
                return;
            }

            monsterTheif.hasDroppedLootOnLanding = true;
        }

        if (TownMng.Instance == null)
        {
            Debug.LogError(Strings.StringTable.nlh());
            return;
        }

        if (TownMng.Instance.townData == null)
        {
            Debug.LogError(Strings.StringTable.nli());
            return;
        }

        // Drawn once from 0 to 1; values up to 0.97 take the small reward range, the rest (about
        // 3%) the large one.
        float ndropType = UnityEngine.Random.value;
        int nRealLevel = TownMng.Instance.HotLevel;
        ConfigRow lc_data = ConfigTable.Get(TownMng.Instance.HotLevel.ToString());
        if (lc_data == null) { Debug.LogError(string.Format(Strings.StringTable.njb(), TownMng.Instance.HotLevel)); return; }
        // A level whose thief honor parses to 0 falls back one row, so level 10 with 0 uses row
        // "9". There is only one step of fallback; a zero there gives ranges of 0 and a count of
        // 0.
        if (int.Parse(lc_data.GetThiefHonor()) == 0)
        {
            nRealLevel = TownMng.Instance.HotLevel - 1;
            lc_data = ConfigTable.Get(nRealLevel.ToString());
            if (lc_data == null) { Debug.LogError(string.Format(Strings.StringTable.njb(), nRealLevel)); return; }
        }
        int nMaxValue = int.Parse(lc_data.GetThiefHonor());
        int rewradNumberMin;
        int rewradNumberMax;
        // Small range: a quarter to a half of nMaxValue, capped at 15 and 25. With 40 this is
        // Random.Range(10, 20), a count of 10 to 19; with 80 the caps give 15 to 24.
        if (ndropType <= 0.97f)
        {
            rewradNumberMin = nMaxValue / 4;
            rewradNumberMax = nMaxValue / 2;

            if (rewradNumberMin > 15)
                rewradNumberMin = 15;

            if (rewradNumberMax > 25)
                rewradNumberMax = 25;
            
        }
        else
        {
            // Large range: nMaxValue to 1.5 times it, capped at 100 and 150. With 40 this is 40 to
            // 59; with 200 both caps apply, giving 100 to 149.
            rewradNumberMin = nMaxValue;
            rewradNumberMax = Mathf.FloorToInt(nMaxValue * 1.5f);

            if (rewradNumberMin > 100)
                rewradNumberMin = 100;

            if (rewradNumberMax > 150)
                rewradNumberMax = 150;
            
        }
        
        // The int Random.Range excludes the max, so the count never reaches rewradNumberMax; the
        // monster's position and unit id go with the item.
        TownMng.Instance.SpawnItem(Strings.StringTable.CachedString3158(), UnityEngine.Random.Range(rewradNumberMin, rewradNumberMax), monsterTheif.transform.position, monsterTheif.monsterUnit.id.ToString(), Strings.StringTable.GetString114());
        // Every drop that gets this far also tries a goblin at the same position, with
        // GoblinEggDropRate as the rate.
        TownMng.Instance.townData.TrySpawnGoblin(monsterTheif.transform.position, GoblinEggDropRate);
    }

    /// <summary>
    /// Zeroes only the elapsed time; a pending spawn_time_thief is kept, so the same deadline is
    /// measured again from zero.
    /// </summary>
    public void ResetThiefTimer()
    {
        current_time_thief = 0f;
    }

    /// <summary>
    /// Like ResetThiefTimer, this keeps any pending spawn_time_merchant.
    /// </summary>
    public void ResetMerchantTimer()
    {
        current_time_merchant = 0f;
    }

    /// <summary>
    /// Unlike the thief spawn, this exits silently with nothing created while HotLevel is below
    /// 120, and it sets health outright from the config's merchant value instead of scaling it.
    /// </summary>
    private void SpawnMerchantMonsterInArea(Transform t_ar, int a_nfloorIndx)
    {
        if (TownMng.Instance == null) { Debug.LogError(Strings.StringTable.nlw()); return; }
        if (t_ar == null) { Debug.LogError(Strings.StringTable.nlx()); return; }
        if (t_ar.childCount == 0) { Debug.LogError(Strings.StringTable.nly()); return; }
        if (TownMng.Instance.HotLevel < 120)
        {
            return;
        }

        obj_merchant = TownMng.Instance.SpawnMonster(Strings.StringTable.CachedString3000(), Strings.StringTable.ww());
        if (obj_merchant == null) { Debug.LogError(Strings.StringTable.nlz()); return; }

        MonsterManager manager = obj_merchant.GetComponent<MonsterManager>();
        if (manager == null || manager.monsterUnit == null) { Debug.LogError(Strings.StringTable.nma()); return; }
        ConfigRow lc_data = ConfigTable.Get(a_nfloorIndx.ToString());
        if (lc_data == null) { Debug.LogError(string.Format(Strings.StringTable.njb(), a_nfloorIndx)); return; }
        // The merchant value is divided by 5 to get the health: a value of "500" gives 100.
        float nbaseValue = float.Parse(lc_data.GetMerchantValue()) / 5f;
        // A zero value on floors above 0 falls back one floor; floor 0 or a missing previous row
        // leaves the value at zero.
        if (nbaseValue == 0f && a_nfloorIndx > 0)
        {
            int nsecondIndex = a_nfloorIndx - 1;
            ConfigRow lcsecond_data = ConfigTable.Get(nsecondIndex.ToString());
            if (lcsecond_data != null)
            {
                nbaseValue = float.Parse(lcsecond_data.GetMerchantValue()) / 5f;
                Debug.Log(string.Format(Strings.StringTable.nmb(), a_nfloorIndx, nsecondIndex, nbaseValue));
            }
            else
            {
                Debug.LogWarning(string.Format(Strings.StringTable.nmc(), nsecondIndex));
            }
        }

        // Only a positive value is applied. Both hp and maxHp are set so the unit starts full, and
        // a MonsterFoxMerchant, when present, is told to reset its health ratio afterwards.
        if (nbaseValue > 0f)
        {
            manager.monsterUnit.hp = nbaseValue;
            manager.monsterUnit.maxHp = nbaseValue;

            MonsterFoxMerchant foxMerchant = obj_merchant.GetComponent<MonsterFoxMerchant>();
            if (foxMerchant != null)
                foxMerchant.ResetHealthRatio();
        }
        else
        {
            Debug.LogWarning(Strings.StringTable.nmd());
        }
        
        int randIndex = UnityEngine.Random.Range(0, t_ar.childCount);
        Transform spawnPoint = t_ar.GetChild(randIndex);
        if (spawnPoint == null) { Debug.LogError(string.Format(Strings.StringTable.njc(), randIndex)); return; }
        // Placement uses the same scatter ranges as the thief spawn.
        obj_merchant.transform.position = spawnPoint.position + new Vector3(UnityEngine.Random.Range(-200, 200), UnityEngine.Random.Range(-20, 20), UnityEngine.Random.Range(-0.5f, 0.5f));
        if (FXController.Instance != null && FXController.Instance.fx_monster_born != null)
        {
            FXController.Instance.SpawnAtTransformWithDepth(FXController.Instance.fx_monster_born, obj_merchant.transform, 15f);
        }
        else
            Debug.LogWarning(Strings.StringTable.njd());
    }

    /// <summary>
    /// Same flow as TickMerchantSpawn with the CachedString3105 id, the 120 to 300 second bounds
    /// and SpawnThiefInArea, which has no HotLevel gate.
    /// </summary>
    public void TickThiefSpawn(List<GameObject> list_monster, GameObject obj_buiding, Transform parentTransform_monster, int nfloorIndx_monster)
    {
        // check need to spawn monster or not
        if (list_monster == null)
        {
            Debug.LogError(Strings.StringTable.nje());
            return;
        }
        bool foundMonster = false;
        foreach (var monster in list_monster)
        {
            if (monster != null)
            {
                var monsterManager = monster.GetComponent<MonsterManager>();
                if (monsterManager != null && monsterManager.monsterUnit != null && monsterManager.monsterUnit.id == Strings.StringTable.CachedString3105())
                {
                    foundMonster = true;
                    obj_thief = monster;
                    break;
                }
            }
        }

        if (!foundMonster)
        {
            current_time_thief += Time.deltaTime;
            // At 60 frames a second, a draw of 150 needs roughly 9000 ticks without a thief
            // present.
            if (spawn_time_thief < 0f) spawn_time_thief = UnityEngine.Random.Range(MinSpawnTime, MaxSpawnTime);
            if (obj_buiding == null)
            {
                Debug.LogError(Strings.StringTable.njf());
                return;
            }

            AltarController altarController = obj_buiding.GetComponent<AltarController>();
            if (altarController == null)
            {
                Debug.LogError(Strings.StringTable.njg());
                return;
            }

            if (altarController.altarUnit == null)
            {
                Debug.LogError(Strings.StringTable.njh());
                return;
            }
            
            // Once the deadline has passed, the spawn waits only on the altar reaching level 2.
            if (current_time_thief >= spawn_time_thief && altarController.altarUnit.level >= 2)
            {
                current_time_thief = 0;
                spawn_time_thief = -1f;
                // Spawn a new monster
                SpawnThiefInArea(parentTransform_monster, nfloorIndx_monster);
               
            }
        }
    }
}
