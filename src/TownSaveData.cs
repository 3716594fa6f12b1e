using System.Collections.Generic;
using UnityEngine;
using OPS.Obfuscator.Attribute;
[System.Serializable, DoNotObfuscateClass, NotObfuscated]
public class AltarSaveData
{
    [DoNotRename] public AltarUnit altarUnit;
}
[System.Serializable, DoNotObfuscateClass, NotObfuscated]
public class TownSaveData
{
    [DoNotRename] public long honor;
    [DoNotRename] public long coin;
    [DoNotRename] public int gem;
    [DoNotRename] public float hot;
    [DoNotRename] public int hot_level;
    [DoNotRename] public int hot_cycle;
    [DoNotRename] public int town_level;
    [DoNotRename] public int teamNum;
    [DoNotRename] public bool IsAutoSpawnActive;
    [DoNotRename] public bool isDefenseAutoGenerate;
    [DoNotRename] public WaveType game_mode;
    [DoNotRename] public bool isTutorialCompleted;
    [DoNotRename] public bool isAdvancedTutorialCompleted;
    [DoNotRename] public TutorialSaveData tutorialSaveData;
    [DoNotRename] public float boss_time_remain;
    [DoNotRename] public float boss_time_max;
    [DoNotRename] public bool isAutoBoss;

    [DoNotRename] public TownData townData;
    [DoNotRename] public List<TownBuff> townBuffs;
}
[System.Serializable, DoNotObfuscateClass, NotObfuscated]
public class EggSaveData
{
    [DoNotRename] public EggUnit eggUnit;
    [DoNotRename] public SerializableVector3 position;
}
[System.Serializable, DoNotObfuscateClass, NotObfuscated]
public class MonsterSaveData
{
    [DoNotRename] public MonsterUnit monsterUnit;
    [DoNotRename] public SerializableVector3 position;
}
[System.Serializable, DoNotObfuscateClass, NotObfuscated]
public class TombSaveData
{
    [DoNotRename] public int gold;
    [DoNotRename] public HeroUnit heroUnit;
    
    [DoNotRename] public SerializableVector3 position;
}

[System.Serializable, DoNotObfuscateClass, NotObfuscated]
public class HeroicSpiritSaveData
{
    [DoNotRename] public HeroUnit heroicSpiritUnit;
    [DoNotRename] public SerializableVector3 position;
}
[System.Serializable, DoNotObfuscateClass, NotObfuscated]
public class ActivityEventSaveData
{
    [DoNotRename] public Dictionary<string, ActivityEventUnit> eventDict;
    [DoNotRename] public float BurningLegionTimer;
    [DoNotRename] public float HeroicSpiritTimer;
    [DoNotRename] public float DemonGiftTimer;
    [DoNotRename] public float CoinRainTimer;
    [DoNotRename] public float CoinRainGloryTimer;

    public ActivityEventSaveData()
    {
        eventDict = new Dictionary<string, ActivityEventUnit>();
        BurningLegionTimer = 0;
        HeroicSpiritTimer = 0;
        DemonGiftTimer = 0;
        CoinRainTimer = 0;
        CoinRainGloryTimer = 0;
        
    }
}
[System.Serializable, DoNotObfuscateClass, NotObfuscated]
public class SteamAchievementStatsData
{
    [DoNotRename] public Dictionary<string, int> intStats = new Dictionary<string, int>();
    [DoNotRename] public Dictionary<string, float> floatStats = new Dictionary<string, float>();
    [DoNotRename] public Dictionary<string, bool> boolStats = new Dictionary<string, bool>();
}
[System.Serializable, DoNotObfuscateClass, NotObfuscated]
public class RedDotData
{
    [DoNotRename] public string id;
    [DoNotRename] public bool hasTriggered; // 是否已被触发（红点事件）
    [DoNotRename] public bool isViewed; // 是否已查看
    [DoNotRename] public string category; // 分类

    public RedDotData(string id, string category)
    {
        this.id = id;
        this.category = category;
        this.hasTriggered = false;
        this.isViewed = false;
    }

    /// <summary>
    /// 标记为已查看
    /// </summary>
    public void MarkAsRead()
    {
        this.isViewed = true;
    }

    /// <summary>
    /// 触发红点事件
    /// </summary>
    public void Trigger() 
    {
        this.hasTriggered = true;
        this.isViewed = false; // 标记为未查看
    }
    public void Reset()
    {
        this.hasTriggered = false;
        this.isViewed = false; // 清除时也重置查看状态
    }

    public void Retrigger()
    {
        this.hasTriggered = true;
        this.isViewed = false; // 重置查看状态，以便再次提醒
    }
    public bool IsUnread()
    {
        return hasTriggered && !isViewed;
    }
    public bool HasPendingView()
    {
        return hasTriggered && !isViewed;
    }
    public void MarkViewed()
    {
        this.isViewed = true;
    }

    public void Activate()
    {
        this.hasTriggered = true;
        this.isViewed = false;
    }
    public void Clear()
    {
        this.hasTriggered = false;
        this.isViewed = false;
    }
    public void MarkSeen()
    {
        this.isViewed = true;
    }
    public void Restore()
    {
        this.hasTriggered = false;
        this.isViewed = false;
    }

    public bool NeedsAttention()
    {
        return hasTriggered && !isViewed;
    }
    public void Notify()
    {
        this.hasTriggered = true;
        this.isViewed = false;
    }
    public void ClearState()
    {
        this.hasTriggered = false;
        this.isViewed = false;
    }
    public void Raise()
    {
        this.hasTriggered = true;
        this.isViewed = false;
    }
}
