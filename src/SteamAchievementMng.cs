/*
 * Turns game events and periodic snapshots of town, menu and hero data into achievement progress
 * by calling the SteamAchievementTracker singleton. Most methods follow one shape: test a
 * condition, check a boolean flag stat with IsFlagSet, then set that flag with SetBoolStat before
 * calling UnlockById, so a one-shot unlock fires at most once even when the method is called
 * again. The Count methods first increment an integer stat and read it back, so their threshold
 * test uses the tracker's stored total rather than a local count. Other code reaches the public
 * methods through the static Instance when an event happens, while Update reruns the snapshot
 * checks on a fixed timer and ends each pass with the tracker's CheckAllAchievements.
 */
using Strings;
using UnityEngine;

/// <summary>
/// A MonoBehaviour so that Unity drives Awake and Update; it must sit on an active object in the
/// scene for Instance to be set and for the timed checks to run.
/// </summary>
public class SteamAchievementMng : MonoBehaviour
{
    /// <summary>
    /// Null until Awake runs; if several of these components exist, the last one to wake overwrites
    /// the others.
    /// </summary>
    public static SteamAchievementMng Instance;
    /// <summary>
    /// Interval between timed passes in seconds: 30 * 60 = 1800, compared against mActTime, which
    /// accumulates Time.deltaTime.
    /// </summary>
    const float kActCheckTime = 30 * 60;
    /// <summary>
    /// Starts at 1740 instead of 0, so the first timed pass runs after 1800 - 1740 = 60 seconds of
    /// play, and later passes run every 1800 seconds.
    /// </summary>
    float mActTime = 1740f;

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Each block compares heroId against one table entry and, on a match, sets that entry's flag
    /// and unlocks its achievement. Setting the flag before UnlockById makes a repeated call for
    /// the same id do nothing. An id that matches no entry changes no stat.
    /// </summary>
    public void CheckBossKills(string heroId)
    {
        if (heroId == StringTable.StringAt10184() && !SteamAchievementTracker.Instance.IsFlagSet(StringTable.StringAt10185()))
        {
            SteamAchievementTracker.Instance.SetBoolStat(StringTable.StringAt10185(), true);
            SteamAchievementTracker.Instance.UnlockById(StringTable.StringAt10186());
        }

        if (heroId == StringTable.StringAt10187() && !SteamAchievementTracker.Instance.IsFlagSet(StringTable.StringAt10188()))
        {
            SteamAchievementTracker.Instance.SetBoolStat(StringTable.StringAt10188(), true);
            SteamAchievementTracker.Instance.UnlockById(StringTable.StringAt10189());
        }

        if (heroId == StringTable.GetString295() && !SteamAchievementTracker.Instance.IsFlagSet(StringTable.StringAt10190()))
        {
            SteamAchievementTracker.Instance.SetBoolStat(StringTable.StringAt10190(), true);
            SteamAchievementTracker.Instance.UnlockById(StringTable.StringAt10191());
        }

        if (heroId == StringTable.StringAt10192() && !SteamAchievementTracker.Instance.IsFlagSet(StringTable.StringAt10193()))
        {
            SteamAchievementTracker.Instance.SetBoolStat(StringTable.StringAt10193(), true);
            SteamAchievementTracker.Instance.UnlockById(StringTable.StringAt10194());
        }

        if (heroId == StringTable.CachedString2998() && !SteamAchievementTracker.Instance.IsFlagSet(StringTable.StringAt10195()))
        {
            SteamAchievementTracker.Instance.SetBoolStat(StringTable.StringAt10195(), true);
            SteamAchievementTracker.Instance.UnlockById(StringTable.StringAt10196());
        }

        if (heroId == StringTable.CachedString2999() && !SteamAchievementTracker.Instance.IsFlagSet(StringTable.StringAt10197()))
        {
            SteamAchievementTracker.Instance.SetBoolStat(StringTable.StringAt10197(), true);
            SteamAchievementTracker.Instance.UnlockById(StringTable.StringAt10198());
        }

        if (heroId == StringTable.CachedString3106() && !SteamAchievementTracker.Instance.IsFlagSet(StringTable.StringAt10199()))
        {
            SteamAchievementTracker.Instance.SetBoolStat(StringTable.StringAt10199(), true);
            SteamAchievementTracker.Instance.UnlockById(StringTable.StringAt10200());
        }
    }

    /// <summary>
    /// Recounts the whole codex on every call instead of tracking changes, so the written stat
    /// mirrors current data. id only decides whether the quality count is also reported; Update
    /// passes StringAt2083, so the timed pass reports both counts.
    /// </summary>
    public void CheckCodexUnlocks(string id)
    {
        int count = 0;
        int count2 = 0;
        // The two counters are independent: an entry with quality 6 counts toward count2 whether
        // or not it is unlocked. Example: three unlocked entries, one of them quality 6, plus one
        // locked quality-6 entry give count 3 and count2 2.
        foreach (var codexData in MenuDataManager.Instance.GetCodexDict().Values)
        {
            if (codexData.is_unlock)
            {
                count += 1;
            }

            if (codexData.quality == 6)
            {
                count2 += 1;
            }
        }

        // The stat is written directly and then passed again to SetStatAndUnlock together with the
        // achievement id, with 25 as the target value.
        SteamAchievementTracker.Instance.SetIntStat(StringTable.StringAt10201(), count);
        SteamAchievementTracker.Instance.SetStatAndUnlock(StringTable.StringAt10202(), StringTable.StringAt10201(), count, 25);

        if (id == StringTable.StringAt2083())
        {
            SteamAchievementTracker.Instance.SetIntStat(StringTable.StringAt10203(), count2);
            SteamAchievementTracker.Instance.SetStatAndUnlock(StringTable.StringAt10204(), StringTable.StringAt10203(), count2, 25);
        }
    }

    /// <summary>
    /// Combines checks driven by the parameters with presence checks driven by the current town
    /// roster. Because heroIds is built from every hero in TownMng.heros, the presence checks can
    /// pass even when heroId names a different hero.
    /// </summary>
    public void CheckHeroNameAchievements(string heroId, string decorateId, string name, bool isSwitched)
    {
        // Starts from GetString114 and gets one fixed fragment appended for each hero whose id
        // matches one of the five entries; any other hero adds nothing.
        string heroIds = StringTable.GetString114();
        foreach (var heroGo in TownMng.Instance.heros)
        {
            // GetComponent is called on every entry, so each object in heros must carry a
            // HeroManager; without one, hero is null and reading heroUnit throws.
            var hero = heroGo.GetComponent<HeroManager>();
            if (hero.heroUnit.id == StringTable.StringAt2082())
            {
                heroIds += StringTable.StringAt10211();
            }
            if (hero.heroUnit.id == StringTable.StringAt10212())
            {
                heroIds += StringTable.StringAt10213();
            }
            if (hero.heroUnit.id == StringTable.StringAt10214())
            {
                heroIds += StringTable.StringAt10215();
            }
            if (hero.heroUnit.id == StringTable.StringAt3332())
            {
                heroIds += StringTable.StringAt10216();
            }
            if (hero.heroUnit.id == StringTable.StringAt8974())
            {
                heroIds += StringTable.StringAt10217();
            }
        }

        // Any name of three or more characters qualifies. name must not be null, because Length is
        // read before the flag check.
        if (name.Length >= 3 && !SteamAchievementTracker.Instance.IsFlagSet(StringTable.StringAt10218()))
        {
            SteamAchievementTracker.Instance.SetBoolStat(StringTable.StringAt10218(), true);
            SteamAchievementTracker.Instance.UnlockById(StringTable.StringAt10219());
        }

        if (decorateId == StringTable.StringAt2083() && !SteamAchievementTracker.Instance.IsFlagSet(StringTable.StringAt10220()))
        {
            SteamAchievementTracker.Instance.SetBoolStat(StringTable.StringAt10220(), true);
            SteamAchievementTracker.Instance.UnlockById(StringTable.StringAt10221());
        }

        // && binds tighter than ||, so this reads as (heroId matches and the flag is unset) or
        // heroIds contains the id. The second half ignores the flag, so while such a hero is in
        // the town, every call sets the flag and calls UnlockById again. The four blocks below
        // have the same shape.
        if (heroId == StringTable.StringAt2082() && !SteamAchievementTracker.Instance.IsFlagSet(StringTable.StringAt10222()) ||
            heroIds.Contains(StringTable.StringAt2082()))
        {
            SteamAchievementTracker.Instance.SetBoolStat(StringTable.StringAt10222(), true);
            SteamAchievementTracker.Instance.UnlockById(StringTable.StringAt10223());
        }

        // isSwitched alone decides this unlock; no id is compared.
        if (isSwitched && !SteamAchievementTracker.Instance.IsFlagSet(StringTable.StringAt10224()))
        {
            SteamAchievementTracker.Instance.SetBoolStat(StringTable.StringAt10224(), true);
            SteamAchievementTracker.Instance.UnlockById(StringTable.StringAt10225());
        }

        if (heroId == StringTable.StringAt10212() && !SteamAchievementTracker.Instance.IsFlagSet(StringTable.StringAt10226()) ||
            heroIds.Contains(StringTable.StringAt10212()))
        {
            SteamAchievementTracker.Instance.SetBoolStat(StringTable.StringAt10226(), true);
            SteamAchievementTracker.Instance.UnlockById(StringTable.StringAt10227());
        }

        if (heroId == StringTable.StringAt10214() && !SteamAchievementTracker.Instance.IsFlagSet(StringTable.StringAt10228()) ||
            heroIds.Contains(StringTable.StringAt10214()))
        {
            SteamAchievementTracker.Instance.SetBoolStat(StringTable.StringAt10228(), true);
            SteamAchievementTracker.Instance.UnlockById(StringTable.StringAt10229());
        }

        if (heroId == StringTable.StringAt3332() && !SteamAchievementTracker.Instance.IsFlagSet(StringTable.StringAt10230()) ||
            heroIds.Contains(StringTable.StringAt3332()))
        {
            SteamAchievementTracker.Instance.SetBoolStat(StringTable.StringAt10230(), true);
            SteamAchievementTracker.Instance.UnlockById(StringTable.StringAt10231());
        }

        if (heroId == StringTable.StringAt8974() && !SteamAchievementTracker.Instance.IsFlagSet(StringTable.StringAt10232()) ||
            heroIds.Contains(StringTable.StringAt8974()))
        {
            SteamAchievementTracker.Instance.SetBoolStat(StringTable.StringAt10232(), true);
            SteamAchievementTracker.Instance.UnlockById(StringTable.StringAt10233());
        }
    }

    /// <summary>
    /// Adds one on every call, even after the unlock. The threshold of 100 is tested against the
    /// value read back from the tracker, so the test sees the tracker's total rather than a count
    /// held in this class.
    /// </summary>
    public void CountSunToggles()
    {
        SteamAchievementTracker.Instance.IncrementIntStat(StringTable.StringAt10234(), 1);
        if (SteamAchievementTracker.Instance.GetIntStatValue(StringTable.StringAt10234()) >= 100 && !SteamAchievementTracker.Instance.IsFlagSet(StringTable.StringAt10235()))
        {
            SteamAchievementTracker.Instance.SetBoolStat(StringTable.StringAt10235(), true);
            SteamAchievementTracker.Instance.UnlockById(StringTable.StringAt10236());
        }
    }

    /// <summary>
    /// Reads the town's stored kill counter rather than counting calls. Any value of 1 or more
    /// qualifies, and Update also runs this check on the timer.
    /// </summary>
    public void CheckGoblinKills()
    {
        if (TownMng.Instance.townData.GoblinKilled >= 1 && !SteamAchievementTracker.Instance.IsFlagSet(StringTable.StringAt10254()))
        {
            SteamAchievementTracker.Instance.SetBoolStat(StringTable.StringAt10254(), true);
            SteamAchievementTracker.Instance.UnlockById(StringTable.StringAt10255());
        }
    }

    /// <summary>
    /// The building count is written as a stat and then read back for three thresholds. Example: 7
    /// buildings unlock the 1 and 6 tiers in one call and leave the 12 tier for later. The id block
    /// is separate; Update calls this only for buildings whose unit id is 5 and passes that id as
    /// text.
    /// </summary>
    public void CheckBuildingMilestones(string id)
    {
        int count = TownMng.Instance.buildings.Count;
        SteamAchievementTracker.Instance.SetIntStat(StringTable.StringAt10256(), count);
        if (SteamAchievementTracker.Instance.GetIntStatValue(StringTable.StringAt10256()) >= 1 && !SteamAchievementTracker.Instance.IsFlagSet(StringTable.StringAt10257()))
        {
            SteamAchievementTracker.Instance.SetBoolStat(StringTable.StringAt10257(), true);
            SteamAchievementTracker.Instance.UnlockById(StringTable.StringAt10258());
        }

        if (SteamAchievementTracker.Instance.GetIntStatValue(StringTable.StringAt10256()) >= 6 && !SteamAchievementTracker.Instance.IsFlagSet(StringTable.StringAt10259()))
        {
            SteamAchievementTracker.Instance.SetBoolStat(StringTable.StringAt10259(), true);
            SteamAchievementTracker.Instance.UnlockById(StringTable.StringAt10260());
        }

        if (SteamAchievementTracker.Instance.GetIntStatValue(StringTable.StringAt10256()) >= 12 && !SteamAchievementTracker.Instance.IsFlagSet(StringTable.StringAt10261()))
        {
            SteamAchievementTracker.Instance.SetBoolStat(StringTable.StringAt10261(), true);
            SteamAchievementTracker.Instance.UnlockById(StringTable.StringAt10262());
        }

        if (id == StringTable.StringAt3786() && !SteamAchievementTracker.Instance.IsFlagSet(StringTable.StringAt10263()))
        {
            SteamAchievementTracker.Instance.SetBoolStat(StringTable.StringAt10263(), true);
            SteamAchievementTracker.Instance.UnlockById(StringTable.StringAt10264());
        }
    }

    /// <summary>
    /// Both tiers are tested in the same call with no early exit, so a count of 10 or more on a
    /// first call unlocks both.
    /// </summary>
    public void CheckCatchGoblin()
    {
        int count = TownMng.Instance.townData.CatchGoblin;
        if (count >= 1 && !SteamAchievementTracker.Instance.IsFlagSet(StringTable.StringAt10278()))
        {
            SteamAchievementTracker.Instance.SetBoolStat(StringTable.StringAt10278(), true);
            SteamAchievementTracker.Instance.UnlockById(StringTable.StringAt10279());
        }

        if (count >= 10 && !SteamAchievementTracker.Instance.IsFlagSet(StringTable.StringAt10280()))
        {
            SteamAchievementTracker.Instance.SetBoolStat(StringTable.StringAt10280(), true);
            SteamAchievementTracker.Instance.UnlockById(StringTable.StringAt10281());
        }
    }

    /// <summary>
    /// Tiers at 1, 10, 100 and 300 of the town's accumulated rite count, each guarded by its own
    /// flag.
    /// </summary>
    public void CheckRiteCount()
    {
        int count = TownMng.Instance.townData.AccumulatedRiteCount;
        if (count >= 1 && !SteamAchievementTracker.Instance.IsFlagSet(StringTable.StringAt10288()))
        {
            SteamAchievementTracker.Instance.SetBoolStat(StringTable.StringAt10288(), true);
            SteamAchievementTracker.Instance.UnlockById(StringTable.StringAt10289());
        }

        if (count >= 10 && !SteamAchievementTracker.Instance.IsFlagSet(StringTable.StringAt10290()))
        {
            SteamAchievementTracker.Instance.SetBoolStat(StringTable.StringAt10290(), true);
            SteamAchievementTracker.Instance.UnlockById(StringTable.StringAt10291());
        }

        if (count >= 100 && !SteamAchievementTracker.Instance.IsFlagSet(StringTable.StringAt10292()))
        {
            SteamAchievementTracker.Instance.SetBoolStat(StringTable.StringAt10292(), true);
            SteamAchievementTracker.Instance.UnlockById(StringTable.StringAt10293());
            // Returning here defers the 300 tier. With a count of 350 on a first call, the 1, 10
            // and 100 tiers unlock and the method stops. The 300 tier unlocks on the next call,
            // such as the next timed pass, once the 100 flag is set.
            return;
        }

        if (count >= 300 && !SteamAchievementTracker.Instance.IsFlagSet(StringTable.StringAt10294()))
        {
            SteamAchievementTracker.Instance.SetBoolStat(StringTable.StringAt10294(), true);
            SteamAchievementTracker.Instance.UnlockById(StringTable.StringAt10295());
        }
    }

    /// <summary>
    /// Three tiers read bury_hero_count. The last block does not depend on that count: it unlocks
    /// when the town's hero list is empty at the time of the call.
    /// </summary>
    public void CheckBuriedHeroes()
    {
        int count = TownMng.Instance.townData.bury_hero_count;
        if (count >= 1 && !SteamAchievementTracker.Instance.IsFlagSet(StringTable.StringAt10296()))
        {
            SteamAchievementTracker.Instance.SetBoolStat(StringTable.StringAt10296(), true);
            SteamAchievementTracker.Instance.UnlockById(StringTable.StringAt10297());
        }

        if (count >= 10 && !SteamAchievementTracker.Instance.IsFlagSet(StringTable.StringAt10298()))
        {
            SteamAchievementTracker.Instance.SetBoolStat(StringTable.StringAt10298(), true);
            SteamAchievementTracker.Instance.UnlockById(StringTable.StringAt10299());
        }

        if (count >= 50 && !SteamAchievementTracker.Instance.IsFlagSet(StringTable.StringAt10300()))
        {
            SteamAchievementTracker.Instance.SetBoolStat(StringTable.StringAt10300(), true);
            SteamAchievementTracker.Instance.UnlockById(StringTable.StringAt10301());
        }

        if (TownMng.Instance.heros.Count == 0 && !SteamAchievementTracker.Instance.IsFlagSet(StringTable.StringAt10302()))
        {
            SteamAchievementTracker.Instance.SetBoolStat(StringTable.StringAt10302(), true);
            SteamAchievementTracker.Instance.UnlockById(StringTable.StringAt10303());
        }
    }

    /// <summary>
    /// id is only logged. The counter rises by one on each call, and the one-shot unlock fires on
    /// the first call, whichever boss it is.
    /// </summary>
    public void CountBossKill(string id)
    {
        Debug.Log(StringTable.StringAt10309() + id);
        SteamAchievementTracker.Instance.IncrementIntStat(StringTable.StringAt10310(), 1);
        if (!SteamAchievementTracker.Instance.IsFlagSet(StringTable.StringAt10311()))
        {
            SteamAchievementTracker.Instance.SetBoolStat(StringTable.StringAt10311(), true);
            SteamAchievementTracker.Instance.UnlockById(StringTable.StringAt10312());
        }
    }

    /// <summary>
    /// Same counter pattern, with a threshold of 20.
    /// </summary>
    public void CountTownBuffChoices()
    {
        SteamAchievementTracker.Instance.IncrementIntStat(StringTable.StringAt10325(), 1);
        if (SteamAchievementTracker.Instance.GetIntStatValue(StringTable.StringAt10325()) >= 20 && !SteamAchievementTracker.Instance.IsFlagSet(StringTable.StringAt10326()))
        {
            SteamAchievementTracker.Instance.SetBoolStat(StringTable.StringAt10326(), true);
            SteamAchievementTracker.Instance.UnlockById(StringTable.StringAt10327());
        }
    }

    /// <summary>
    /// Has no condition of its own: the caller decides when it applies, and the flag keeps later
    /// calls from unlocking again.
    /// </summary>
    public void ReportFastChallenge()
    {
        if (!SteamAchievementTracker.Instance.IsFlagSet(StringTable.StringAt10328()))
        {
            SteamAchievementTracker.Instance.SetBoolStat(StringTable.StringAt10328(), true);
            SteamAchievementTracker.Instance.UnlockById(StringTable.StringAt10329());
        }
    }

    /// <summary>
    /// Passes a fixed value of 50 to SetStatAndUnlock, then adds 1 through AddStatProgress, both
    /// against a target of 100, and logs the stat's resulting value read back from the tracker.
    /// </summary>
    public void ReportCountsPair()
    {
        SteamAchievementTracker.Instance.SetStatAndUnlock(StringTable.StringAt10352(), StringTable.StringAt10353(), 50, 100);
        SteamAchievementTracker.Instance.AddStatProgress(StringTable.StringAt10352(), StringTable.StringAt10353(), 1, 100);

        int progress2 = SteamAchievementTracker.Instance.GetStatValue(StringTable.StringAt10353());
        Debug.Log(string.Format(StringTable.StringAt10354(), progress2));
    }

    /// <summary>
    /// Update calls this whenever the altar level's monster-born delay parses above zero, and the
    /// flag limits it to one unlock.
    /// </summary>
    public void ReportAltarLevelStep()
    {
        if (!SteamAchievementTracker.Instance.IsFlagSet(StringTable.StringAt10364()))
        {
            SteamAchievementTracker.Instance.SetBoolStat(StringTable.StringAt10364(), true);
            SteamAchievementTracker.Instance.UnlockById(StringTable.StringAt10365());
        }
    }

    /// <summary>
    /// Registers a condition instead of checking one. The lambda is stored and runs only when the
    /// tracker evaluates it, so it reads the stat at that later time. It tests stat key
    /// StringAt10172, not the id it is registered under. Each call builds a new definition object.
    /// </summary>
    public void RegisterDefinitionA()
    {
        SteamAchievementTracker.Instance.RegisterAchievement(new AchievementDefinition()
        {
            achievementId = StringTable.StringAt10352(),
            displayName = StringTable.StringAt10378(),
            checkCondition = () => SteamAchievementTracker.Instance.GetIntStatValue(StringTable.StringAt10172()) >= 100
        });
    }

    /// <summary>
    /// lv must reach 500 for this unlock; lower values do nothing.
    /// </summary>
    public void CheckHeroAge(int lv)
    {
        if (lv >= 500 && !SteamAchievementTracker.Instance.IsFlagSet(StringTable.StringAt10379()))
        {
            SteamAchievementTracker.Instance.SetBoolStat(StringTable.StringAt10379(), true);
            SteamAchievementTracker.Instance.UnlockById(StringTable.StringAt10380());
        }
    }

    /// <summary>
    /// Four count tiers at 1, 10, 100 and 500 with no early exit, so one call can unlock several of
    /// them. temp2 is then compared against three more entries, each with its own one-shot unlock.
    /// </summary>
    public void CheckSummonedHeroes(string id, string temp2)
    {
        int count = TownMng.Instance.townData.AccumulatedSummonHeroCount;
        if (count >= 1 && !SteamAchievementTracker.Instance.IsFlagSet(StringTable.StringAt10417()))
        {
            SteamAchievementTracker.Instance.SetBoolStat(StringTable.StringAt10417(), true);
            SteamAchievementTracker.Instance.UnlockById(StringTable.StringAt10418());
        }

        if (count >= 10 && !SteamAchievementTracker.Instance.IsFlagSet(StringTable.StringAt10419()))
        {
            SteamAchievementTracker.Instance.SetBoolStat(StringTable.StringAt10419(), true);
            SteamAchievementTracker.Instance.UnlockById(StringTable.StringAt10420());
        }

        if (count >= 100 && !SteamAchievementTracker.Instance.IsFlagSet(StringTable.StringAt10421()))
        {
            SteamAchievementTracker.Instance.SetBoolStat(StringTable.StringAt10421(), true);
            SteamAchievementTracker.Instance.UnlockById(StringTable.StringAt10422());
        }

        if (count >= 500 && !SteamAchievementTracker.Instance.IsFlagSet(StringTable.StringAt10423()))
        {
            SteamAchievementTracker.Instance.SetBoolStat(StringTable.StringAt10423(), true);
            SteamAchievementTracker.Instance.UnlockById(StringTable.StringAt10424());
        }

        if (temp2 == StringTable.StringAt2083() && !SteamAchievementTracker.Instance.IsFlagSet(StringTable.StringAt10425()))
        {
            SteamAchievementTracker.Instance.SetBoolStat(StringTable.StringAt10425(), true);
            SteamAchievementTracker.Instance.UnlockById(StringTable.StringAt10426());
        }

        if (temp2 == StringTable.StringAt2583() && !SteamAchievementTracker.Instance.IsFlagSet(StringTable.StringAt10427()))
        {
            SteamAchievementTracker.Instance.SetBoolStat(StringTable.StringAt10427(), true);
            SteamAchievementTracker.Instance.UnlockById(StringTable.StringAt10428());
        }

        if (temp2 == StringTable.StringAt2582() && !SteamAchievementTracker.Instance.IsFlagSet(StringTable.StringAt10429()))
        {
            SteamAchievementTracker.Instance.SetBoolStat(StringTable.StringAt10429(), true);
            SteamAchievementTracker.Instance.UnlockById(StringTable.StringAt10430());
        }
    }

    /// <summary>
    /// The first block has no condition besides its flag, so the first call of any kind unlocks it
    /// once.
    /// </summary>
    public void CheckDecorationPlaced(string temp2)
    {
        if (!SteamAchievementTracker.Instance.IsFlagSet(StringTable.StringAt10798()))
        {
            SteamAchievementTracker.Instance.SetBoolStat(StringTable.StringAt10798(), true);
            SteamAchievementTracker.Instance.UnlockById(StringTable.StringAt10799());
        }

        if (temp2 == StringTable.StringAt3543() && !SteamAchievementTracker.Instance.IsFlagSet(StringTable.StringAt10800()))
        {
            SteamAchievementTracker.Instance.SetBoolStat(StringTable.StringAt10800(), true);
            SteamAchievementTracker.Instance.UnlockById(StringTable.StringAt10801());
        }

        if (temp2 == StringTable.StringAt10802() && !SteamAchievementTracker.Instance.IsFlagSet(StringTable.StringAt10803()))
        {
            SteamAchievementTracker.Instance.SetBoolStat(StringTable.StringAt10803(), true);
            SteamAchievementTracker.Instance.UnlockById(StringTable.StringAt10804());
        }

        // The set check runs only when the placed decoration is one of the three listed entries,
        // and only until its flag is set. It then scans every placed decoration instead of relying
        // on temp2, so all three pieces must be in the town at the same time.
        if (temp2 == StringTable.StringAt10805() || temp2 == StringTable.StringAt10806() || temp2 == StringTable.StringAt10807())
        {
            if (!SteamAchievementTracker.Instance.IsFlagSet(StringTable.StringAt10808()))
            {
                bool check = false;
                bool check2 = false;
                bool check3 = false;
                foreach (var decorate in TownMng.Instance.decorates)
                {
                    // Unity's overloaded == treats destroyed objects as null, so removed entries
                    // still in the list are skipped here.
                    if (decorate == null)
                    {
                        continue;
                    }

                    if (decorate.GetComponent<DecorateController>() == null)
                    {
                        continue;
                    }

                    // The three data ids are matched exactly, and continue after a match only
                    // skips the remaining comparisons for that entry. Example: placed ids 20005
                    // and 20037 without 20036 leave check2 false, and nothing unlocks.
                    int decorateId = decorate.GetComponent<DecorateController>().data.id;
                    if (decorateId == 20005)
                    {
                        check = true;
                        continue;
                    }

                    if (decorateId == 20036)
                    {
                        check2 = true;
                        continue;
                    }

                    if (decorateId == 20037)
                    {
                        check3 = true;
                    }
                }

                if (check && check2 && check3)
                {
                    SteamAchievementTracker.Instance.SetBoolStat(StringTable.StringAt10808(), true);
                    SteamAchievementTracker.Instance.UnlockById(StringTable.StringAt10809());
                }
            }
        }
    }

    /// <summary>
    /// Update passes the altar level as text, so this unlocks when that text equals the
    /// StringAt8973 entry.
    /// </summary>
    public void CheckAltarLevel(string id)
    {
        if (id == StringTable.StringAt8973() && !SteamAchievementTracker.Instance.IsFlagSet(StringTable.StringAt10456()))
        {
            SteamAchievementTracker.Instance.SetBoolStat(StringTable.StringAt10456(), true);
            SteamAchievementTracker.Instance.UnlockById(StringTable.StringAt10457());
        }
    }

    /// <summary>
    /// Update calls this once per building with that building's level as text, so any single
    /// building whose level text equals StringAt3785 unlocks it.
    /// </summary>
    public void CheckBuildingLevel(string id)
    {
        if (id == StringTable.StringAt3785() && !SteamAchievementTracker.Instance.IsFlagSet(StringTable.StringAt10481()))
        {
            SteamAchievementTracker.Instance.SetBoolStat(StringTable.StringAt10481(), true);
            SteamAchievementTracker.Instance.UnlockById(StringTable.StringAt10482());
        }
    }

    /// <summary>
    /// Counts monster records whose slot key has an entry in MonsterUnlockStates with both state
    /// flags false; records without an entry are not counted. The total goes to SetStatAndUnlock
    /// with a target of 36.
    /// </summary>
    public void ReportUnlockedMonsters()
    {
        int count = 0;
        foreach (var record in MonsterDataLookup.GetAllRecords())
        {
            if (TownMng.Instance.MonsterUnlockStates.ContainsKey(record.GetSlotKey()))
            {
                // Only indexes 0 and 1 are read, so each state entry must hold at least two
                // values.
                var states = TownMng.Instance.MonsterUnlockStates[record.GetSlotKey()];
                if (!states[0] && !states[1])
                {
                    count += 1;
                }
            }
        }

        Debug.Log(StringTable.StringAt10483() + count.ToString());
        SteamAchievementTracker.Instance.SetStatAndUnlock(StringTable.StringAt10484(), StringTable.StringAt10485(), count, 36);
    }

    /// <summary>
    /// Timer-driven snapshot pass. Between passes it only adds the frame time.
    /// </summary>
    void Update()
    {
        mActTime += Time.deltaTime;
        if (mActTime >= kActCheckTime)
        {
            // Reset to 0 rather than reduced by the interval, so frame overshoot is dropped. If
            // the threshold is passed by 0.5 seconds, the next pass comes 1800.5 seconds after the
            // threshold moment.
            mActTime = 0;

            // The timer is reset before this point, so an exception in any call below ends this
            // pass, and the next attempt waits a full interval.
            ReportUnlockedMonsters();
            ReportUnlockedDecorations();
            CheckCodexUnlocks(StringTable.StringAt2083());
            CheckRiteCount();
            CheckCatchGoblin();
            CheckGoblinKills();

            if (TownMng.Instance.buildings.Count > 0)
            {
                foreach (var building in TownMng.Instance.buildings)
                {
                    // Every building object must carry a BuildingController, because its
                    // buildingUnit is read without a null check.
                    CheckBuildingLevel(building.GetComponent<BuildingController>().buildingUnit.level.ToString());

                    if (building.GetComponent<BuildingController>().buildingUnit.id == 5)
                    {
                        CheckBuildingMilestones(building.GetComponent<BuildingController>().buildingUnit.id.ToString());
                    }
                }
            }

            // The level gate lives here, so ReportDecorateMaxLevel has no threshold of its own.
            if (MenuDataManager.Instance.pnDecorateData.lv >= 30)
            {
                ReportDecorateMaxLevel();
            }

            // int.Parse throws on text that is not an integer, which would end the pass before
            // CheckAltarLevel and CheckAllAchievements run.
            if (int.Parse(AltarLevelTable.Format(TownMng.Instance.altar.GetComponent<AltarController>().altarUnit.level.ToString()).GetMonsterBornDelay()) > 0)
            {
                ReportAltarLevelStep();
            }

            CheckAltarLevel(TownMng.Instance.altar.GetComponent<AltarController>().altarUnit.level.ToString());

            // Runs last, after every stat above has been written in this pass, so any registered
            // conditions it evaluates read values from this pass.
            SteamAchievementTracker.Instance.CheckAllAchievements();
        }
    }

    /// <summary>
    /// Sums four gene-bless counters of one hero and reports the sum against a target of 50. An
    /// unknown heroId leaves count at 0, and 0 is still reported.
    /// </summary>
    public void ReportGeneBlessings(string heroId)
    {
        var hero = TownMng.Instance.GetHeroById(heroId);
        int count = 0;
        if (hero != null)
        {
            count = 
                hero.heroUnit.geneBlessCount[StringTable.GetString533()] + 
                hero.heroUnit.geneBlessCount[StringTable.GetString534()] + 
                hero.heroUnit.geneBlessCount[StringTable.GetString535()] + 
                hero.heroUnit.geneBlessCount[StringTable.GetString536()];
        }
        // Clamps the sum to the target: 30 + 15 + 10 + 5 = 60 is reported as 50.
        if (count >= 50)
        {
            count = 50;
        }
        SteamAchievementTracker.Instance.SetStatAndUnlock(StringTable.StringAt10510(), StringTable.StringAt10511(), count, 50);
    }

    /// <summary>
    /// One-shot unlock with no threshold of its own; Update calls it when pnDecorateData.lv is 30
    /// or more.
    /// </summary>
    public void ReportDecorateMaxLevel()
    {
        if (!SteamAchievementTracker.Instance.IsFlagSet(StringTable.StringAt10517()))
        {
            SteamAchievementTracker.Instance.SetBoolStat(StringTable.StringAt10517(), true);
            SteamAchievementTracker.Instance.UnlockById(StringTable.StringAt10518());
        }
    }

    /// <summary>
    /// Same counter pattern, with a threshold of 500.
    /// </summary>
    public void CountCapturedGoblinHits()
    {
        SteamAchievementTracker.Instance.IncrementIntStat(StringTable.StringAt10519(), 1);
        if (SteamAchievementTracker.Instance.GetIntStatValue(StringTable.StringAt10519()) >= 500 && !SteamAchievementTracker.Instance.IsFlagSet(StringTable.StringAt10520()))
        {
            SteamAchievementTracker.Instance.SetBoolStat(StringTable.StringAt10520(), true);
            SteamAchievementTracker.Instance.UnlockById(StringTable.StringAt10521());
        }
    }

    /// <summary>
    /// Adds the whole count to the stat in one call, but the unlock test uses this call's count,
    /// not the stored total. Two calls of 60 add 120 yet unlock nothing, while a single call of 100
    /// unlocks. There is no flag check, so UnlockById runs on every call with a count of 100 or
    /// more.
    /// </summary>
    public void LogAndIncrementRecord(int count)
    {
        Debug.Log(string.Format(StringTable.StringAt10534(), count));
        SteamAchievementTracker.Instance.IncrementIntStat(StringTable.StringAt10535(), count);
        if (count >= 100)
        {
            SteamAchievementTracker.Instance.UnlockById(StringTable.StringAt10536());
        }
    }

    /// <summary>
    /// Has no condition of its own and is guarded only by its flag.
    /// </summary>
    public void ReportHeroBlessed()
    {
        if (!SteamAchievementTracker.Instance.IsFlagSet(StringTable.StringAt10605()))
        {
            SteamAchievementTracker.Instance.SetBoolStat(StringTable.StringAt10605(), true);
            SteamAchievementTracker.Instance.UnlockById(StringTable.StringAt10606());
        }
    }

    /// <summary>
    /// Counts every unlocked entry in decorateDataList on each call and reports the count against a
    /// target of 39.
    /// </summary>
    public void ReportUnlockedDecorations()
    {
        int count = 0;
        foreach (var decorateData in MenuDataManager.Instance.decorateDataList)
        {
            if (decorateData.is_unlock)
            {
                count += 1;
            }
        }
        SteamAchievementTracker.Instance.SetStatAndUnlock(StringTable.StringAt10636(), StringTable.StringAt10637(), count, 39);
    }

    /// <summary>
    /// Same counter pattern, with a threshold of 100.
    /// </summary>
    public void CountHealClicks()
    {
        SteamAchievementTracker.Instance.IncrementIntStat(StringTable.StringAt10705(), 1);
        if (SteamAchievementTracker.Instance.GetIntStatValue(StringTable.StringAt10705()) >= 100 && !SteamAchievementTracker.Instance.IsFlagSet(StringTable.StringAt10706()))
        {
            SteamAchievementTracker.Instance.SetBoolStat(StringTable.StringAt10706(), true);
            SteamAchievementTracker.Instance.UnlockById(StringTable.StringAt10707());
        }
    }

    /// <summary>
    /// Each branch returns after unlocking, so a call unlocks at most one tier, in the order below.
    /// Example: lv 350 and rank 4 on fresh flags need five calls: the 100 tier, the 299 tier, then
    /// ranks above 1, 2 and 3 in turn. With the default rank of 0, only the level tiers can unlock.
    /// </summary>
    public void CheckLevelMilestones(int lv, int rank = 0)
    {
        if (lv >= 100 && !SteamAchievementTracker.Instance.IsFlagSet(StringTable.StringAt10723()))
        {
            SteamAchievementTracker.Instance.SetBoolStat(StringTable.StringAt10723(), true);
            SteamAchievementTracker.Instance.UnlockById(StringTable.StringAt10724());
            return;
        }

        if (lv >= 299 && !SteamAchievementTracker.Instance.IsFlagSet(StringTable.StringAt10725()))
        {
            SteamAchievementTracker.Instance.SetBoolStat(StringTable.StringAt10725(), true);
            SteamAchievementTracker.Instance.UnlockById(StringTable.StringAt10726());
            return;
        }

        if (rank > 1 && !SteamAchievementTracker.Instance.IsFlagSet(StringTable.StringAt10727()))
        {
            SteamAchievementTracker.Instance.SetBoolStat(StringTable.StringAt10727(), true);
            SteamAchievementTracker.Instance.UnlockById(StringTable.StringAt10728());
            return;
        }

        if (rank > 2 && !SteamAchievementTracker.Instance.IsFlagSet(StringTable.StringAt10729()))
        {
            SteamAchievementTracker.Instance.SetBoolStat(StringTable.StringAt10729(), true);
            SteamAchievementTracker.Instance.UnlockById(StringTable.StringAt10730());
            return;
        }

        if (rank > 3 && !SteamAchievementTracker.Instance.IsFlagSet(StringTable.StringAt10731()))
        {
            SteamAchievementTracker.Instance.SetBoolStat(StringTable.StringAt10731(), true);
            SteamAchievementTracker.Instance.UnlockById(StringTable.StringAt10732());
            return;
        }

        if (rank > 4 && !SteamAchievementTracker.Instance.IsFlagSet(StringTable.StringAt10733()))
        {
            SteamAchievementTracker.Instance.SetBoolStat(StringTable.StringAt10733(), true);
            SteamAchievementTracker.Instance.UnlockById(StringTable.StringAt10734());
            return;
        }

        if (rank > 5 && !SteamAchievementTracker.Instance.IsFlagSet(StringTable.StringAt10735()))
        {
            SteamAchievementTracker.Instance.SetBoolStat(StringTable.StringAt10735(), true);
            SteamAchievementTracker.Instance.UnlockById(StringTable.StringAt10736());
        }
    }

    /// <summary>
    /// Same counter pattern, with a threshold of 100.
    /// </summary>
    public void CountBreweryRuns()
    {
        SteamAchievementTracker.Instance.IncrementIntStat(StringTable.StringAt10795(), 1);
        if (SteamAchievementTracker.Instance.GetIntStatValue(StringTable.StringAt10795()) >= 100 && !SteamAchievementTracker.Instance.IsFlagSet(StringTable.StringAt10796()))
        {
            SteamAchievementTracker.Instance.SetBoolStat(StringTable.StringAt10796(), true);
            SteamAchievementTracker.Instance.UnlockById(StringTable.StringAt10797());
        }
    }

    /// <summary>
    /// Same counter pattern, with a threshold of 30.
    /// </summary>
    public void CountEggKingClicks()
    {
        SteamAchievementTracker.Instance.IncrementIntStat(StringTable.StringAt10882(), 1);
        if (SteamAchievementTracker.Instance.GetIntStatValue(StringTable.StringAt10882()) >= 30 && !SteamAchievementTracker.Instance.IsFlagSet(StringTable.StringAt10883()))
        {
            SteamAchievementTracker.Instance.SetBoolStat(StringTable.StringAt10883(), true);
            SteamAchievementTracker.Instance.UnlockById(StringTable.StringAt10884());
        }
    }

    /// <summary>
    /// Four independent id matches, each unlocking its achievement once.
    /// </summary>
    public void CheckActivityEventStarted(string id)
    {
        if (id == StringTable.StringAt4674() && !SteamAchievementTracker.Instance.IsFlagSet(StringTable.StringAt10885()))
        {
            SteamAchievementTracker.Instance.SetBoolStat(StringTable.StringAt10885(), true);
            SteamAchievementTracker.Instance.UnlockById(StringTable.StringAt10886());
        }

        if (id == StringTable.StringAt3359() && !SteamAchievementTracker.Instance.IsFlagSet(StringTable.StringAt10887()))
        {
            SteamAchievementTracker.Instance.SetBoolStat(StringTable.StringAt10887(), true);
            SteamAchievementTracker.Instance.UnlockById(StringTable.StringAt10888());
        }

        if (id == StringTable.StringAt4675() && !SteamAchievementTracker.Instance.IsFlagSet(StringTable.StringAt10889()))
        {
            SteamAchievementTracker.Instance.SetBoolStat(StringTable.StringAt10889(), true);
            SteamAchievementTracker.Instance.UnlockById(StringTable.StringAt10890());
        }

        if (id == StringTable.StringAt4682() && !SteamAchievementTracker.Instance.IsFlagSet(StringTable.StringAt10891()))
        {
            SteamAchievementTracker.Instance.SetBoolStat(StringTable.StringAt10891(), true);
            SteamAchievementTracker.Instance.UnlockById(StringTable.StringAt10892());
        }
    }

    /// <summary>
    /// Delegates directly to the tracker's LogReport and keeps no state of its own.
    /// </summary>
    public void LogAchievementReport()
    {
        SteamAchievementTracker.Instance.LogReport();
    }
}
