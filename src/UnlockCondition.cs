/*
 * Decides whether a monster's unlock requirements are met by checking a list of conditions against
 * live town and menu state. Each Unit_Condition stores only a condition_id string, and every
 * property re-parses it through ConditionIdParser to get the condition type, target id and numeric
 * threshold. MonsterUnlockData holds a monster's conditions, and its three check methods run the
 * same switch over them. Each check reads the current figure from TownMng.Instance or
 * MenuDataManager.Instance and copies it into current_value before comparing it with the
 * threshold. The component only holds the serialized monsterUnlockDataList for other code to
 * query.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Its only state is monsterUnlockDataList. Both singletons read by the check methods must already
/// exist when a check runs, because every case reaches them through their Instance properties
/// without a null test.
/// </summary>
public class UnlockCondition: MonoBehaviour
{
    /// <summary>
    /// [Serializable] lets Unity serialize instances of this nested class inside the list fields,
    /// so condition_id and current_value can be set and viewed in the inspector.
    /// </summary>
    [Serializable]
    public class Unit_Condition
    {
        /// <summary>
        /// The single source for this condition's type name, target id, numeric value and label.
        /// Nothing is cached: each accessor below calls ConditionIdParser.Parse again on every use,
        /// so a changed id takes effect at once, and a malformed id fails at the moment it is read.
        /// </summary>
        public string condition_id;
        /// <summary>
        /// Filled in by the check methods with the figure they just measured, giving a progress
        /// value to show beside Threshold. It is only refreshed for conditions the loop reaches
        /// before the first failure.
        /// </summary>
        public float current_value;

        /// <summary>
        /// Returns the same text as ConditionLabel. Both re-parse condition_id on each call.
        /// </summary>
        public string GetConditionLabel() { return ConditionIdParser.Parse(condition_id).GetLabel(); }
        /// <summary>
        /// The target part of the id, kept as a string. It is compared against
        /// MonsterManager.monsterID, used as a dictionary key for the per-monster totals, and run
        /// through int.Parse for the DecorateIdOwned and HeroCountByLevel cases.
        /// </summary>
        public string TargetId { get => ConditionIdParser.Parse(condition_id).GetTargetId(); }
        public string ConditionLabel { get => ConditionIdParser.Parse(condition_id).GetLabel(); }
        /// <summary>
        /// float.Parse throws FormatException when the value part is not a number. It parses with
        /// the current culture, so a decimal point in the id reads differently under cultures that
        /// use a comma.
        /// </summary>
        public float GetNumericValue() { return float.Parse(ConditionIdParser.Parse(condition_id).GetValue()); }
        public string GetTargetId() { return ConditionIdParser.Parse(condition_id).GetTargetId(); }
        /// <summary>
        /// Enum.Parse matches the parsed type name against UnlockConditionType member names,
        /// case-sensitively, and throws ArgumentException when nothing matches. A purely numeric
        /// name such as "3" is also accepted and maps to that enum value, even when no member has
        /// it.
        /// </summary>
        public UnlockConditionType ConditionType { get => (UnlockConditionType)Enum.Parse(typeof(UnlockConditionType), ConditionIdParser.Parse(condition_id).GetTypeName()); }
        /// <summary>
        /// The bar a measured value must reach. Every numeric check fails only when value &lt;
        /// Threshold, so a value exactly equal to it passes, as with level 5 against a threshold of
        /// 5.
        /// </summary>
        public float Threshold { get => float.Parse(ConditionIdParser.Parse(condition_id).GetValue()); }
        /// <summary>
        /// Returns the same number as Threshold and GetNumericValue, parsed the same way.
        /// </summary>
        public float GetNumericRequirement() { return float.Parse(ConditionIdParser.Parse(condition_id).GetValue()); }
        /// <summary>
        /// Also the same parsed number as Threshold. All four numeric accessors throw alike on a
        /// non-numeric value.
        /// </summary>
        public float GetNumericAmount() { return float.Parse(ConditionIdParser.Parse(condition_id).GetValue()); }
    }

    [Serializable]
    public class MonsterUnlockData
    {
        /// <summary>
        /// No check method reads this. The checks judge only the conditions list.
        /// </summary>
        public string monster_id;
        /// <summary>
        /// The conditions combine as a logical AND. The check methods return false at the first one
        /// that is not met and true when every one passes. An empty list therefore counts as met.
        /// </summary>
        public List<Unit_Condition> conditions = new List<Unit_Condition>();

        // 檢查是否滿足解鎖條件
        public bool IsUnlocked()
        {
            // Walks the conditions in list order and stops at the first failure. Conditions after
            // a failing one keep their old current_value, so progress shown for them may be stale.
            foreach (var condition in conditions)
            {
                // Reading ConditionType parses condition_id here. An id whose type name is not an
                // enum member throws at this point and ends the whole check, not just this
                // condition.
                switch (condition.ConditionType)
                {
                    // Town level check. With town_level 4 and threshold 5, current_value becomes 4
                    // and 4 < 5 returns false.
                    case UnlockConditionType.Level:
                        condition.current_value = TownMng.Instance.town_level;
                        if (TownMng.Instance.town_level < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                    // Compares against the current honor balance. The AccumulatedHonor case below
                    // uses the running total kept in townData, which is not lowered when honor is
                    // spent elsewhere in this code.
                    case UnlockConditionType.Honor:
                        condition.current_value = TownMng.Instance.HonorCount;
                        if (TownMng.Instance.HonorCount < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                    case UnlockConditionType.AccumulatedHonor:
                        condition.current_value = TownMng.Instance.townData.AccumulatedHonorGet;
                        if (TownMng.Instance.townData.AccumulatedHonorGet < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                    // Compares the coins on hand. AccumulatedCoin compares the lifetime total
                    // stored in townData.
                    case UnlockConditionType.Coin:
                        condition.current_value = TownMng.Instance.CoinCount;
                        if (TownMng.Instance.CoinCount < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                    case UnlockConditionType.AccumulatedCoin:
                        condition.current_value = TownMng.Instance.townData.AccumulatedCoinGet;
                        if (TownMng.Instance.townData.AccumulatedCoinGet < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                        
                    // HotPoints are compared the same way as the other plain counters: copied to
                    // current_value, then tested against Threshold.
                    case UnlockConditionType.Hot:
                        condition.current_value = TownMng.Instance.HotPoints;
                        if (TownMng.Instance.HotPoints < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                    // The threshold here is a game day number, so a condition with value 10 passes
                    // from GameDay 10 onward.
                    case UnlockConditionType.Time:
                        condition.current_value = TownMng.Instance.GameDay;
                        if (TownMng.Instance.GameDay < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                    case UnlockConditionType.MonsterIdInTown:
                        
                        // Counts monsters in the town whose MonsterManager.monsterID equals
                        // TargetId. With three monsters, two of them matching, and a threshold of
                        // 2, the count is 2 and the condition passes.
                        int monsterCount = 0;
                        foreach (var monster in TownMng.Instance.monsters)
                        {
                            // GetComponent runs for every monster in TownMng.Instance.monsters,
                            // and each entry must carry a MonsterManager. The string comparison is
                            // exact and case-sensitive.
                            if (monster.GetComponent<MonsterManager>().monsterID == condition.TargetId)
                            {
                                monsterCount++;
                            }
                        }
                        condition.current_value = monsterCount;
                        if (monsterCount < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                    case UnlockConditionType.MonstersInTown:
                        // The number returned by RemoveDeadMonsters is used as the monster count.
                        // It is called once to fill current_value and again for the comparison, so
                        // the stored value and the tested value come from separate calls.
                        condition.current_value = TownMng.Instance.RemoveDeadMonsters();
                        if (TownMng.Instance.RemoveDeadMonsters() < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                    case UnlockConditionType.Building:
                        // CountBuildings is likewise called twice, once for the display value and
                        // once for the test.
                        condition.current_value = TownMng.Instance.CountBuildings();
                        if (TownMng.Instance.CountBuildings() < condition.Threshold)
                        {
                            return false;
                        }
                        break;

                
                    case UnlockConditionType.MonsterIdPurchaseCost:
                        // If TargetId has no entry yet, 0 is written into townData before the
                        // indexer reads it. Checking therefore adds keys to the town's stored
                        // totals as a side effect, and an unknown id simply measures as zero.
                        if (!TownMng.Instance.townData.AccumulatedMonsterIdPurchaseCost.ContainsKey(condition.TargetId))
                        {
                            TownMng.Instance.townData.AccumulatedMonsterIdPurchaseCost[condition.TargetId] = 0;
                        }
                        condition.current_value = TownMng.Instance.townData.AccumulatedMonsterIdPurchaseCost[condition.TargetId];
                        if (TownMng.Instance.townData.AccumulatedMonsterIdPurchaseCost[condition.TargetId] < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                    // Same pattern as the purchase-cost case, applied to the per-monster kill
                    // totals: a missing TargetId is seeded with 0 before being read.
                    case UnlockConditionType.MonsterIdKilled:
                        if (!TownMng.Instance.townData.AccumulatedMonsterIdKilled.ContainsKey(condition.TargetId))
                        {
                            TownMng.Instance.townData.AccumulatedMonsterIdKilled[condition.TargetId] = 0;
                        }
                        condition.current_value = TownMng.Instance.townData.AccumulatedMonsterIdKilled[condition.TargetId];
                        if (TownMng.Instance.townData.AccumulatedMonsterIdKilled[condition.TargetId] < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                    // Uses the kill total across all monster types. MonsterIdKilled above counts
                    // kills of one TargetId only.
                    case UnlockConditionType.MonstersKilled:
                        condition.current_value = TownMng.Instance.townData.AccumulatedMonsterKilled;
                        if (TownMng.Instance.townData.AccumulatedMonsterKilled < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                    case UnlockConditionType.BossKilled:
                        condition.current_value = TownMng.Instance.townData.AccumulatedBossKilled;
                        if (TownMng.Instance.townData.AccumulatedBossKilled < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                    case UnlockConditionType.RiteCount:
                        condition.current_value = TownMng.Instance.townData.AccumulatedRiteCount;
                        if (TownMng.Instance.townData.AccumulatedRiteCount < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                    case UnlockConditionType.DecorateCount:
                        // Counts decorations unlocked in MenuDataManager, not anything held by
                        // TownMng.
                        condition.current_value = MenuDataManager.Instance.CountUnlockedDecorates();
                        if (MenuDataManager.Instance.CountUnlockedDecorates() < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                    case UnlockConditionType.DefenseEggCount:
                        condition.current_value = TownMng.Instance.townData.AccumulatedDefenseEggCount;
                        if (TownMng.Instance.townData.AccumulatedDefenseEggCount < condition.Threshold)
                        {
                            return false;
                        }
                        break;

                    case UnlockConditionType.DecorateIdOwned:
                        // TargetId is read as an integer decoration id, and int.Parse throws if it
                        // is not one. The found decoration's is_unlock flag becomes 1 or 0.
                        condition.current_value = MenuDataManager.Instance.FindDecorateById(int.Parse(condition.TargetId)).is_unlock ? 1 : 0;
                        // The test reads back the value just stored. Threshold is never consulted,
                        // so the numeric part of the id has no effect on this case.
                        if (condition.current_value == 0)
                        {
                            return false;
                        }
                        break;
                    case UnlockConditionType.HeroCountByLevel:
                        // TargetId is the hero level and Threshold is how many heroes must be at
                        // it. With two heroes at level 3 and the id giving target 3 and value 2,
                        // the count is 2 and the condition passes.
                        condition.current_value = TownMng.Instance.CountHeroesAtLevel(int.Parse(condition.TargetId));
                        if (TownMng.Instance.CountHeroesAtLevel(int.Parse(condition.TargetId)) < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                    case UnlockConditionType.AccumulatedMagicUse:
                        condition.current_value = TownMng.Instance.townData.AccumulatedMagicUse;
                        if (TownMng.Instance.townData.AccumulatedMagicUse < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                    // Counts monsters already unlocked, so one monster's conditions can depend on
                    // others having been unlocked first.
                    case UnlockConditionType.UnlockedMonsterCount:
                        condition.current_value = TownMng.Instance.CountUnlockedMonsters();
                        if (TownMng.Instance.CountUnlockedMonsters() < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                    case UnlockConditionType.UnlockedGenMonsterLevel:
                        condition.current_value = MenuDataManager.Instance.autoGenMonsterData.GetMaxGenMonsterLevel();
                        if (MenuDataManager.Instance.autoGenMonsterData.GetMaxGenMonsterLevel() < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                    case UnlockConditionType.AccumulatedEvent:
                        condition.current_value = TownMng.Instance.townData.AccumulatedEvent;
                        if (TownMng.Instance.townData.AccumulatedEvent < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                    // The goblin counters are read straight from townData, with the same less-than
                    // test as the other accumulated totals.
                    case UnlockConditionType.CatchGoblin:
                        condition.current_value = TownMng.Instance.townData.CatchGoblin;
                        if (TownMng.Instance.townData.CatchGoblin < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                    case UnlockConditionType.GoblinKilled:
                        condition.current_value = TownMng.Instance.townData.GoblinKilled;
                        if (TownMng.Instance.townData.GoblinKilled < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                    case UnlockConditionType.BlessedHeroCount:
                        condition.current_value = TownMng.Instance.townData.BlessedHeroCount;
                        if (TownMng.Instance.townData.BlessedHeroCount < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                    case UnlockConditionType.BlessRiteCount:
                        condition.current_value = TownMng.Instance.townData.BlessRiteCount;
                        if (TownMng.Instance.townData.BlessRiteCount < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                    // Counts only red-quality entries. The orange case below also counts red ones.
                    case UnlockConditionType.RedQualityCount:
                        condition.current_value = TownMng.Instance.townData.RedQualityCount;
                        if (TownMng.Instance.townData.RedQualityCount < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                    case UnlockConditionType.OrangeQualityCount:
                        // Red entries count toward the orange requirement. With 2 orange, 1 red
                        // and a threshold of 3, the measured value is 3 and the condition passes.
                        condition.current_value = TownMng.Instance.townData.OrangeQualityCount + TownMng.Instance.townData.RedQualityCount;
                        if ((TownMng.Instance.townData.OrangeQualityCount + TownMng.Instance.townData.RedQualityCount) < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                        
                }
            }

            // Reached only when no condition returned false, including when the list is empty. A
            // condition whose type has no case in the switch falls through without effect and
            // never blocks this result.
            return true;
        }

        /// <summary>
        /// Runs the same cases in the same order as IsUnlocked, with the same side effects on
        /// current_value and townData, and gives the same result for the same state.
        /// </summary>
        public bool CheckConditions()
        {
            // Stops at the first unmet condition, so only the conditions up to and including it
            // get a fresh current_value.
            foreach (var condition in conditions)
            {
                // A condition_id that fails to parse throws here rather than counting as unmet.
                switch (condition.ConditionType)
                {
                    case UnlockConditionType.Level:
                        // The comparison reads the live figure again after storing it, so
                        // current_value and the tested number come from two separate reads of
                        // TownMng.Instance.
                        condition.current_value = TownMng.Instance.town_level;
                        if (TownMng.Instance.town_level < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                    case UnlockConditionType.Honor:
                        condition.current_value = TownMng.Instance.HonorCount;
                        if (TownMng.Instance.HonorCount < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                    case UnlockConditionType.AccumulatedHonor:
                        condition.current_value = TownMng.Instance.townData.AccumulatedHonorGet;
                        if (TownMng.Instance.townData.AccumulatedHonorGet < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                    case UnlockConditionType.Coin:
                        condition.current_value = TownMng.Instance.CoinCount;
                        if (TownMng.Instance.CoinCount < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                    case UnlockConditionType.AccumulatedCoin:
                        condition.current_value = TownMng.Instance.townData.AccumulatedCoinGet;
                        if (TownMng.Instance.townData.AccumulatedCoinGet < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                        
                    case UnlockConditionType.Hot:
                        condition.current_value = TownMng.Instance.HotPoints;
                        if (TownMng.Instance.HotPoints < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                    case UnlockConditionType.Time:
                        condition.current_value = TownMng.Instance.GameDay;
                        if (TownMng.Instance.GameDay < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                    case UnlockConditionType.MonsterIdInTown:
                        
                        int monsterCount = 0;
                        // Loops over every monster in the town on each call, so the cost grows
                        // with the number of monsters and of conditions of this type.
                        foreach (var monster in TownMng.Instance.monsters)
                        {
                            if (monster.GetComponent<MonsterManager>().monsterID == condition.TargetId)
                            {
                                monsterCount++;
                            }
                        }
                        condition.current_value = monsterCount;
                        if (monsterCount < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                    case UnlockConditionType.MonstersInTown:
                        // As in the other two methods, RemoveDeadMonsters is called twice in this
                        // case.
                        condition.current_value = TownMng.Instance.RemoveDeadMonsters();
                        if (TownMng.Instance.RemoveDeadMonsters() < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                    case UnlockConditionType.Building:
                        condition.current_value = TownMng.Instance.CountBuildings();
                        if (TownMng.Instance.CountBuildings() < condition.Threshold)
                        {
                            return false;
                        }
                        break;

                
                    case UnlockConditionType.MonsterIdPurchaseCost:
                        // Writes a zero entry into the persistent purchase-cost totals for any
                        // TargetId not seen before.
                        if (!TownMng.Instance.townData.AccumulatedMonsterIdPurchaseCost.ContainsKey(condition.TargetId))
                        {
                            TownMng.Instance.townData.AccumulatedMonsterIdPurchaseCost[condition.TargetId] = 0;
                        }
                        condition.current_value = TownMng.Instance.townData.AccumulatedMonsterIdPurchaseCost[condition.TargetId];
                        if (TownMng.Instance.townData.AccumulatedMonsterIdPurchaseCost[condition.TargetId] < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                    case UnlockConditionType.MonsterIdKilled:
                        // Seeds the kill totals with zero for a new TargetId, so the read below
                        // always finds a key.
                        if (!TownMng.Instance.townData.AccumulatedMonsterIdKilled.ContainsKey(condition.TargetId))
                        {
                            TownMng.Instance.townData.AccumulatedMonsterIdKilled[condition.TargetId] = 0;
                        }
                        condition.current_value = TownMng.Instance.townData.AccumulatedMonsterIdKilled[condition.TargetId];
                        if (TownMng.Instance.townData.AccumulatedMonsterIdKilled[condition.TargetId] < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                    case UnlockConditionType.MonstersKilled:
                        condition.current_value = TownMng.Instance.townData.AccumulatedMonsterKilled;
                        if (TownMng.Instance.townData.AccumulatedMonsterKilled < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                    case UnlockConditionType.BossKilled:
                        condition.current_value = TownMng.Instance.townData.AccumulatedBossKilled;
                        if (TownMng.Instance.townData.AccumulatedBossKilled < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                    case UnlockConditionType.RiteCount:
                        condition.current_value = TownMng.Instance.townData.AccumulatedRiteCount;
                        if (TownMng.Instance.townData.AccumulatedRiteCount < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                    case UnlockConditionType.DecorateCount:
                        condition.current_value = MenuDataManager.Instance.CountUnlockedDecorates();
                        if (MenuDataManager.Instance.CountUnlockedDecorates() < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                    case UnlockConditionType.DefenseEggCount:
                        condition.current_value = TownMng.Instance.townData.AccumulatedDefenseEggCount;
                        if (TownMng.Instance.townData.AccumulatedDefenseEggCount < condition.Threshold)
                        {
                            return false;
                        }
                        break;

                    case UnlockConditionType.DecorateIdOwned:
                        // int.Parse on TargetId and the is_unlock read both throw if the id is not
                        // a number or names no decoration the lookup can return.
                        condition.current_value = MenuDataManager.Instance.FindDecorateById(int.Parse(condition.TargetId)).is_unlock ? 1 : 0;
                        if (condition.current_value == 0)
                        {
                            return false;
                        }
                        break;
                    case UnlockConditionType.HeroCountByLevel:
                        // Parses TargetId as the level on each of the two CountHeroesAtLevel
                        // calls.
                        condition.current_value = TownMng.Instance.CountHeroesAtLevel(int.Parse(condition.TargetId));
                        if (TownMng.Instance.CountHeroesAtLevel(int.Parse(condition.TargetId)) < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                    case UnlockConditionType.AccumulatedMagicUse:
                        condition.current_value = TownMng.Instance.townData.AccumulatedMagicUse;
                        if (TownMng.Instance.townData.AccumulatedMagicUse < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                    case UnlockConditionType.UnlockedMonsterCount:
                        condition.current_value = TownMng.Instance.CountUnlockedMonsters();
                        if (TownMng.Instance.CountUnlockedMonsters() < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                    case UnlockConditionType.UnlockedGenMonsterLevel:
                        condition.current_value = MenuDataManager.Instance.autoGenMonsterData.GetMaxGenMonsterLevel();
                        if (MenuDataManager.Instance.autoGenMonsterData.GetMaxGenMonsterLevel() < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                    case UnlockConditionType.AccumulatedEvent:
                        condition.current_value = TownMng.Instance.townData.AccumulatedEvent;
                        if (TownMng.Instance.townData.AccumulatedEvent < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                    case UnlockConditionType.CatchGoblin:
                        condition.current_value = TownMng.Instance.townData.CatchGoblin;
                        if (TownMng.Instance.townData.CatchGoblin < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                    case UnlockConditionType.GoblinKilled:
                        condition.current_value = TownMng.Instance.townData.GoblinKilled;
                        if (TownMng.Instance.townData.GoblinKilled < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                    case UnlockConditionType.BlessedHeroCount:
                        condition.current_value = TownMng.Instance.townData.BlessedHeroCount;
                        if (TownMng.Instance.townData.BlessedHeroCount < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                    case UnlockConditionType.BlessRiteCount:
                        condition.current_value = TownMng.Instance.townData.BlessRiteCount;
                        if (TownMng.Instance.townData.BlessRiteCount < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                    case UnlockConditionType.RedQualityCount:
                        condition.current_value = TownMng.Instance.townData.RedQualityCount;
                        if (TownMng.Instance.townData.RedQualityCount < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                    case UnlockConditionType.OrangeQualityCount:
                        // Adds orange and red counts, as IsUnlocked does. A red-only town with
                        // enough red entries meets an orange requirement.
                        condition.current_value = TownMng.Instance.townData.OrangeQualityCount + TownMng.Instance.townData.RedQualityCount;
                        if ((TownMng.Instance.townData.OrangeQualityCount + TownMng.Instance.townData.RedQualityCount) < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                        
                }
            }

            // True means every listed condition reached its threshold, or there were none.
            return true;
        }

        /// <summary>
        /// A third entry point with the same switch body as IsUnlocked and CheckConditions. It
        /// mutates the same state and returns the same answer for the same game state.
        /// </summary>
        public bool AreConditionsMet()
        {
            foreach (var condition in conditions)
            {
                // Each case measures one figure, stores it in current_value, and returns false as
                // soon as that figure is below Threshold.
                switch (condition.ConditionType)
                {
                    case UnlockConditionType.Level:
                        condition.current_value = TownMng.Instance.town_level;
                        if (TownMng.Instance.town_level < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                    case UnlockConditionType.Honor:
                        condition.current_value = TownMng.Instance.HonorCount;
                        if (TownMng.Instance.HonorCount < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                    case UnlockConditionType.AccumulatedHonor:
                        condition.current_value = TownMng.Instance.townData.AccumulatedHonorGet;
                        if (TownMng.Instance.townData.AccumulatedHonorGet < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                    case UnlockConditionType.Coin:
                        condition.current_value = TownMng.Instance.CoinCount;
                        if (TownMng.Instance.CoinCount < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                    case UnlockConditionType.AccumulatedCoin:
                        condition.current_value = TownMng.Instance.townData.AccumulatedCoinGet;
                        if (TownMng.Instance.townData.AccumulatedCoinGet < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                        
                    case UnlockConditionType.Hot:
                        condition.current_value = TownMng.Instance.HotPoints;
                        if (TownMng.Instance.HotPoints < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                    case UnlockConditionType.Time:
                        condition.current_value = TownMng.Instance.GameDay;
                        if (TownMng.Instance.GameDay < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                    case UnlockConditionType.MonsterIdInTown:
                        
                        // The count starts at zero on each evaluation, so no total carries over
                        // between calls.
                        int monsterCount = 0;
                        foreach (var monster in TownMng.Instance.monsters)
                        {
                            if (monster.GetComponent<MonsterManager>().monsterID == condition.TargetId)
                            {
                                monsterCount++;
                            }
                        }
                        condition.current_value = monsterCount;
                        if (monsterCount < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                    case UnlockConditionType.MonstersInTown:
                        // The RemoveDeadMonsters result is used as the count of monsters in town.
                        condition.current_value = TownMng.Instance.RemoveDeadMonsters();
                        if (TownMng.Instance.RemoveDeadMonsters() < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                    case UnlockConditionType.Building:
                        condition.current_value = TownMng.Instance.CountBuildings();
                        if (TownMng.Instance.CountBuildings() < condition.Threshold)
                        {
                            return false;
                        }
                        break;

                
                    case UnlockConditionType.MonsterIdPurchaseCost:
                        // A TargetId not yet in the dictionary gets a stored value of 0 here,
                        // which then fails any positive threshold.
                        if (!TownMng.Instance.townData.AccumulatedMonsterIdPurchaseCost.ContainsKey(condition.TargetId))
                        {
                            TownMng.Instance.townData.AccumulatedMonsterIdPurchaseCost[condition.TargetId] = 0;
                        }
                        condition.current_value = TownMng.Instance.townData.AccumulatedMonsterIdPurchaseCost[condition.TargetId];
                        if (TownMng.Instance.townData.AccumulatedMonsterIdPurchaseCost[condition.TargetId] < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                    case UnlockConditionType.MonsterIdKilled:
                        if (!TownMng.Instance.townData.AccumulatedMonsterIdKilled.ContainsKey(condition.TargetId))
                        {
                            TownMng.Instance.townData.AccumulatedMonsterIdKilled[condition.TargetId] = 0;
                        }
                        condition.current_value = TownMng.Instance.townData.AccumulatedMonsterIdKilled[condition.TargetId];
                        if (TownMng.Instance.townData.AccumulatedMonsterIdKilled[condition.TargetId] < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                    case UnlockConditionType.MonstersKilled:
                        condition.current_value = TownMng.Instance.townData.AccumulatedMonsterKilled;
                        if (TownMng.Instance.townData.AccumulatedMonsterKilled < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                    case UnlockConditionType.BossKilled:
                        condition.current_value = TownMng.Instance.townData.AccumulatedBossKilled;
                        if (TownMng.Instance.townData.AccumulatedBossKilled < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                    case UnlockConditionType.RiteCount:
                        condition.current_value = TownMng.Instance.townData.AccumulatedRiteCount;
                        if (TownMng.Instance.townData.AccumulatedRiteCount < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                    case UnlockConditionType.DecorateCount:
                        condition.current_value = MenuDataManager.Instance.CountUnlockedDecorates();
                        if (MenuDataManager.Instance.CountUnlockedDecorates() < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                    case UnlockConditionType.DefenseEggCount:
                        condition.current_value = TownMng.Instance.townData.AccumulatedDefenseEggCount;
                        if (TownMng.Instance.townData.AccumulatedDefenseEggCount < condition.Threshold)
                        {
                            return false;
                        }
                        break;

                    case UnlockConditionType.DecorateIdOwned:
                        // Only whether the decoration is unlocked matters. current_value is 1 for
                        // unlocked and 0 otherwise.
                        condition.current_value = MenuDataManager.Instance.FindDecorateById(int.Parse(condition.TargetId)).is_unlock ? 1 : 0;
                        if (condition.current_value == 0)
                        {
                            return false;
                        }
                        break;
                    case UnlockConditionType.HeroCountByLevel:
                        condition.current_value = TownMng.Instance.CountHeroesAtLevel(int.Parse(condition.TargetId));
                        if (TownMng.Instance.CountHeroesAtLevel(int.Parse(condition.TargetId)) < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                    case UnlockConditionType.AccumulatedMagicUse:
                        condition.current_value = TownMng.Instance.townData.AccumulatedMagicUse;
                        if (TownMng.Instance.townData.AccumulatedMagicUse < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                    case UnlockConditionType.UnlockedMonsterCount:
                        condition.current_value = TownMng.Instance.CountUnlockedMonsters();
                        if (TownMng.Instance.CountUnlockedMonsters() < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                    case UnlockConditionType.UnlockedGenMonsterLevel:
                        // GetMaxGenMonsterLevel is called for current_value and again for the
                        // comparison.
                        condition.current_value = MenuDataManager.Instance.autoGenMonsterData.GetMaxGenMonsterLevel();
                        if (MenuDataManager.Instance.autoGenMonsterData.GetMaxGenMonsterLevel() < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                    case UnlockConditionType.AccumulatedEvent:
                        condition.current_value = TownMng.Instance.townData.AccumulatedEvent;
                        if (TownMng.Instance.townData.AccumulatedEvent < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                    case UnlockConditionType.CatchGoblin:
                        condition.current_value = TownMng.Instance.townData.CatchGoblin;
                        if (TownMng.Instance.townData.CatchGoblin < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                    case UnlockConditionType.GoblinKilled:
                        condition.current_value = TownMng.Instance.townData.GoblinKilled;
                        if (TownMng.Instance.townData.GoblinKilled < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                    case UnlockConditionType.BlessedHeroCount:
                        condition.current_value = TownMng.Instance.townData.BlessedHeroCount;
                        if (TownMng.Instance.townData.BlessedHeroCount < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                    case UnlockConditionType.BlessRiteCount:
                        condition.current_value = TownMng.Instance.townData.BlessRiteCount;
                        if (TownMng.Instance.townData.BlessRiteCount < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                    case UnlockConditionType.RedQualityCount:
                        condition.current_value = TownMng.Instance.townData.RedQualityCount;
                        if (TownMng.Instance.townData.RedQualityCount < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                    case UnlockConditionType.OrangeQualityCount:
                        // The orange figure includes red entries, matching the other two methods.
                        condition.current_value = TownMng.Instance.townData.OrangeQualityCount + TownMng.Instance.townData.RedQualityCount;
                        if ((TownMng.Instance.townData.OrangeQualityCount + TownMng.Instance.townData.RedQualityCount) < condition.Threshold)
                        {
                            return false;
                        }
                        break;
                        
                }
            }

            // Every condition passed, or the list was empty.
            return true;
        }
    }

    /// <summary>
    /// Unity serializes this public list with the component, so the unlock entries and their
    /// condition ids are usually authored in the inspector and read by other code at run time.
    /// </summary>
    public List<MonsterUnlockData> monsterUnlockDataList = new List<MonsterUnlockData>();

    /// <summary>
    /// Member names must match the type part that ConditionIdParser extracts from condition_id,
    /// because Enum.Parse looks them up by name. Renaming a member makes stored ids with the old
    /// name throw. Reordering changes the numeric values that numeric type names map to.
    /// </summary>
    public enum UnlockConditionType
    {
        Level,
        Honor,
        AccumulatedHonor,
        Coin,
        AccumulatedCoin,
        Hot,
        Time,
        MonsterIdInTown,
        MonstersInTown,
        Building,
        MonsterIdPurchaseCost,
        MonsterIdKilled,
        MonstersKilled,
        /// <summary>
        /// No case in the three check methods handles this value. A condition of this type never
        /// updates current_value and never causes a check to fail.
        /// </summary>
        MonstersPurchaseCost,
        BossKilled,
        RiteCount,
        DecorateCount,
        DefenseEggCount,
        DecorateIdOwned,
        HeroCountByLevel,
        AccumulatedMagicUse,
        UnlockedMonsterCount,
        UnlockedGenMonsterLevel,
        AccumulatedEvent,
        CatchGoblin,
        GoblinKilled,
        BlessedHeroCount,
        BlessRiteCount,
        RedQualityCount,
        /// <summary>
        /// Handled as the sum of orange and red counts, not the orange count alone.
        /// </summary>
        OrangeQualityCount
    }
}
