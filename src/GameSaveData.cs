/*
 * Holds one complete snapshot of game progress as a serializable object, with town, altar,
 * buildings, heroes, monsters, inventory, settings and event data side by side. The constructor
 * stamps the snapshot with the application version and the local save time. It also pre-allocates
 * most collections and sub-objects, so a fresh instance can be filled in directly.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class GameSaveData
{
    public string version;
    public double gameTime;
    public TownSaveData townSaveData;
    public AltarSaveData altar;

    public List<BuildingSaveData> houses;
    public List<HeroSaveData> heroes;
    public List<EggSaveData> eggs;
    public List<MonsterSaveData> monsters;
    public List<TombSaveData> tombs; 
    public List<HeroicSpiritSaveData> heroicSpirits; // 英灵
    
    public Dictionary<string, List<bool>> monsterCanBeUnlockDict;
    public List<UnlockCondition.MonsterUnlockData> monsterUnlockConditions;
    public GenMonsterData genMonsterData;
    public PnDecorateData pnDecorateData;//装修随机到数据
    public AutoGenMonsterData autoGenMonsterData;//随机魔物数据
    public List<DecorateData> decorateDataList;//装饰物品
    public Dictionary<string, bool> monsterDropDict;
    public Dictionary<int, CodexData> codexDataDict; // 图鉴数据
    
    public List<Team> teams;
    public List<FriendshipMng.FriendshipData> friends; // 好友数据
    public List<ItemUnit> items;
    public Dictionary<string, int> inventoryDataDict; // 道具数据

    public DecorateBarData bar_data;         // 酒吧装饰数据
    public SettingData settingData;         // 设置数据

    public string saveTime; // 保存时间
    public ActivityEventSaveData activityEventData; // 活动事件数据
    public List<HeroPseudoRandomData> heroPseudoRandomDataList; // 英雄伪随机数据
    public SteamAchievementStatsData steamAchievementStats; // Steam成就统计数据
    /// <summary>
    /// heroes, eggs, teams, friends, items, monsterUnlockConditions, autoGenMonsterData and
    /// steamAchievementStats are not allocated here and stay null until assigned. gameTime starts
    /// at 0.
    /// </summary>
    public GameSaveData()
    {   
        // Application.version is the version string from the Unity player settings, so each
        // snapshot records which build created it.
        version = Application.version;
        townSaveData = new TownSaveData();
        houses = new List<BuildingSaveData>();
        monsters = new List<MonsterSaveData>();
        tombs = new List<TombSaveData>();
        heroicSpirits = new List<HeroicSpiritSaveData>();
        monsterCanBeUnlockDict = new Dictionary<string, List<bool>>();
        // Local clock time in sortable year-month-day_hour-minute-second form, so a save made at
        // 9:05:03 in the morning ends in _090503. No time zone is stored.
        saveTime = System.DateTime.Now.ToString("yyyyMMdd_HHmmss");
        altar = new AltarSaveData();
        settingData = new SettingData();
        codexDataDict = new Dictionary<int, CodexData>();
        genMonsterData = new GenMonsterData();
        pnDecorateData = new PnDecorateData();
        decorateDataList = new List<DecorateData>();
        monsterDropDict = new Dictionary<string, bool>();
        inventoryDataDict = new Dictionary<string, int>();
        bar_data = new DecorateBarData();
        activityEventData = new ActivityEventSaveData();
        heroPseudoRandomDataList = new List<HeroPseudoRandomData>();
    }
    
}
