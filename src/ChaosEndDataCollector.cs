/*
 * Takes a snapshot of the town's state at a reset settlement and appends it as a JSON record to a
 * file for the current save slot. CollectChaosEndData is the only public method. It fills a
 * ChaosEndRecord from TownMng, MainController, MenuDataManager and GameTime through the private
 * helpers, then passes the record to SaveRecordToFile. That step reads the slot's existing
 * DataCollectionContainer, adds the new record at the end and rewrites the whole file, so records
 * pile up across calls. The nested serializable classes only shape the JSON, and Newtonsoft uses
 * their public field names as the keys.
 */
using UnityEngine;
using System;
using System.IO;
using Newtonsoft.Json;
using System.Collections.Generic;

/// <summary>
/// 重置结算时保存数据到文件的组件
/// </summary>
public class ChaosEndDataCollector : MonoBehaviour
{
    // 数据收集相关
    private const string DataCollectionSlot = "DataCollection_Slot";
    
    /// <summary>
    /// 重置结算数据记录类
    /// </summary>
    [Serializable]
    public class ChaosEndRecord
    {
        /// <summary>
        /// Save slot the record was taken from; it also picks which file the record is appended to.
        /// </summary>
        public int slotId;
        /// <summary>
        /// Holds TownMng's HotLevel minus one, not the raw value.
        /// </summary>
        public int hotLevel;
        /// <summary>
        /// Real-world local clock time when the record was built, as opposed to gameTime, which is
        /// derived from GameTime.
        /// </summary>
        public string recordTime;
        public string gameTime;
        public GameModeInfo gameModeInfo;
        public int totalCoins;
        public HeroInfo currentHero;
        public int summonCount;
        public int sacrificeCount;
        public List<BuildingInfo> buildings;
        public List<DecorateInfo> decorates;
        public List<DecorateInfo> builtDecorates; // 已经建造的装饰物列表
    }
    
    /// <summary>
    /// 游戏模式信息类
    /// </summary>
    [Serializable]
    public class GameModeInfo
    {
        public string mode;
        public string result;
        public float bossTimeRemain;
    }
    
    /// <summary>
    /// 英雄信息类
    /// </summary>
    [Serializable]
    public class HeroInfo
    {
        public string id;
        public string name;
        public int level;
        public string quality;
    }
    
    /// <summary>
    /// 建筑信息类
    /// </summary>
    [Serializable]
    public class BuildingInfo
    {
        public int id;
        public string name;
        public int level;
    }
    
    /// <summary>
    /// 装饰物信息类
    /// </summary>
    [Serializable]
    public class DecorateInfo
    {
        public int id;
        public string name;
        public int level;
    }
    
    /// <summary>
    /// 数据集合容器类
    /// </summary>
    [Serializable]
    public class DataCollectionContainer
    {
        /// <summary>
        /// Starts out as an empty list, so a freshly created container can take a record without a
        /// null check.
        /// </summary>
        public List<ChaosEndRecord> records = new List<ChaosEndRecord>();
    }
    
    /// <summary>
    /// 保存重置结算数据到文件
    /// </summary>
    /// <param name="isComplete">是否完成模式（true=完成，false=失败，null=自动判断）</param>
    public void CollectChaosEndData(bool? isComplete = null)
    {
        // Any exception while gathering fields is logged here and not rethrown. In that case no
        // record is written.
        try
        {
            // 创建数据记录
            ChaosEndRecord record = new ChaosEndRecord();
            record.slotId = GetCurrentSlotId();
            // Worked example: a current HotLevel of 3 is stored as 2.
            record.hotLevel = TownMng.Instance.HotLevel - 1;
            record.totalCoins = (int)TownMng.Instance.CoinCount;
            record.summonCount = TownMng.Instance.townData.AccumulatedSummonHeroCount; // 总共召唤多少个英雄 - 累积值，永不清零
            record.sacrificeCount = TownMng.Instance.townData.sacrifice_hero_count; // 总共献祭多少个英雄
            // Uses DateTime.Now, so the value is in the machine's local time zone and is formatted
            // with Chinese year/month/day markers.
            record.recordTime = DateTime.Now.ToString("yyyy年MM月dd日 HH:mm:ss");
            record.gameTime = GetGameTimeString();
            // The optional flag is passed straight through; GetGameModeInfo decides the result
            // when it is null.
            record.gameModeInfo = GetGameModeInfo(isComplete);
            record.currentHero = GetCurrentHeroInfo();
            record.buildings = GetBuildingInfos();
            record.decorates = GetDecorateInfos();
            record.builtDecorates = GetBuiltDecorateInfos();
            
            // 保存到文件
            SaveRecordToFile(record);
            
            // SaveRecordToFile catches and logs its own I/O errors, so this line is reached even
            // when the file write itself failed.
            Debug.Log($"[ChaosEndDataCollector] 已保存重置结算数据到文件，存档槽位: {record.slotId}");
        }
        catch (System.Exception e)
        {
            Debug.LogError($"[ChaosEndDataCollector] 保存重置结算数据失败: {e.Message}\n{e.StackTrace}");
        }
    }
    
    /// <summary>
    /// 获取存档文件目录路径
    /// </summary>
    private string GetSaveFileDirectory()
    {
        if (MainController.Instance != null && MainController.Instance.saveManager != null)
        {
            // Each user id gets its own subfolder under persistentDataPath, so different users
            // keep separate record files.
            string uuid = MainController.Instance.saveManager.user_id;
            return Path.Combine(Application.persistentDataPath, uuid);
        }
        // When there is no MainController or save manager, files go straight into
        // persistentDataPath with no user subfolder.
        return Application.persistentDataPath;
    }
    
    /// <summary>
    /// 获取当前槽位ID
    /// </summary>
    private int GetCurrentSlotId()
    {
        if (MainController.Instance != null && MainController.Instance.saveManager != null)
        {
            return MainController.Instance.saveManager.currentSlot;
        }
        // Records taken without a save manager are attributed to slot 0 and appended to that
        // slot's file.
        Debug.LogWarning("[ChaosEndDataCollector] 无法获取当前槽位ID，使用默认值0");
        return 0;
    }
    
    /// <summary>
    /// 获取游戏时间字符串
    /// </summary>
    private string GetGameTimeString()
    {
        try
        {
            // 游戏时间转换为小时
            double gameHours = GameTime.CurrentTime / GameTime.GameTimeScale / 3600.0;
            
            // 创建基准时间：2000年1月1日 00:00:00
            DateTime baseTime = new DateTime(2000, 1, 1, 0, 0, 0);
            
            // Continuing the example, 2 hours after the base gives 2000年01月01日 02:00:00. A zero
            // scale or an hour count outside DateTime's range makes the conversion throw, which
            // lands in the catch below.
            DateTime gameTime = baseTime.AddHours(gameHours);
            
            return gameTime.ToString("yyyy年MM月dd日 HH:mm:ss");
        }
        catch (System.Exception e)
        {
            Debug.LogError($"[ChaosEndDataCollector] 获取游戏时间失败: {e.Message}");
            // The record still gets saved, with this placeholder in gameTime.
            return "未知时间";
        }
    }
    
    /// <summary>
    /// 获取游戏模式信息
    /// </summary>
    /// <param name="isComplete">是否完成模式（null表示自动判断）</param>
    private GameModeInfo GetGameModeInfo(bool? isComplete = null)
    {
        GameModeInfo info = new GameModeInfo();
        info.mode = TownMng.Instance.game_mode.ToString();
        
        // 根据传入的参数或游戏模式判断结果
        if (isComplete.HasValue)
        {
            // An explicit flag always wins over the automatic judgement below.
            info.result = isComplete.Value ? "完成" : "失败";
        }
        else
        {
            // 如果没有传入参数，根据游戏模式和BOSS剩余时间判断
            if (TownMng.Instance.game_mode == WaveType.Normal)
            {
                // In Normal mode the boss timer is not consulted.
                info.result = "完成"; // 自由模式直接算完成
            }
            else if (TownMng.Instance.boss_time_remain > 0)
            {
                // Only a strictly positive remainder counts as complete, so exactly 0 falls
                // through to failure.
                info.result = "完成"; // BOSS时间还有剩余，算完成
            }
            else
            {
                info.result = "失败"; // BOSS时间用尽，算失败
            }
        }
        
        // Recorded whichever branch decided the result, including in Normal mode.
        info.bossTimeRemain = TownMng.Instance.boss_time_remain;
        return info;
    }
    
    /// <summary>
    /// 获取当前英雄信息
    /// </summary>
    private HeroInfo GetCurrentHeroInfo()
    {
        HeroInfo info = new HeroInfo();
        
        // 从场景中获取英雄信息
        if (TownMng.Instance.heros != null && TownMng.Instance.heros.Count > 0)
        {
            // Only the first entry is inspected. If it is null or lacks a usable HeroManager,
            // later heroes are not tried and the placeholder values below are used.
            GameObject heroObj = TownMng.Instance.heros[0]; // 取第一个英雄
            if (heroObj != null)
            {
                HeroManager heroManager = heroObj.GetComponent<HeroManager>();
                if (heroManager != null && heroManager.heroUnit != null)
                {
                    info.id = heroManager.heroUnit.id;
                    // Stores the localized display text, not the raw heroName key.
                    info.name = MainController.Instance.i18N_Controller.GetLocalizationText(heroManager.heroUnit.heroName);
                    info.level = heroManager.heroUnit.level;
                    info.quality = heroManager.heroUnit.quality;
                    // Returning here skips the placeholder assignments below.
                    return info;
                }
            }
        }
        
        // 如果没有找到英雄，返回默认值
        info.id = "未知";
        // All four fields are set together, so a record shows either a real hero or a full
        // placeholder, never a mix.
        info.name = "未知";
        info.level = 0;
        info.quality = "未知";
        return info;
    }
    
    /// <summary>
    /// 获取建筑信息列表
    /// </summary>
    private List<BuildingInfo> GetBuildingInfos()
    {
        List<BuildingInfo> buildings = new List<BuildingInfo>();
        
        // 遍历场景中的所有建筑
        if (TownMng.Instance.buildings != null)
        {
            // Null objects and buildings without a controller or buildingUnit are skipped
            // silently, so the list can be shorter than TownMng.buildings.
            foreach (GameObject buildingObj in TownMng.Instance.buildings)
            {
                if (buildingObj != null)
                {
                    BuildingController buildingController = buildingObj.GetComponent<BuildingController>();
                    if (buildingController != null && buildingController.buildingUnit != null)
                    {
                        BuildingInfo info = new BuildingInfo();
                        info.id = buildingController.buildingUnit.id;
                        
                        // 获取建筑名称
                        BuildingRecord building = BuildingDataTable.GetBuildingByID(info.id.ToString());
                        if (building != null)
                        {
                            info.name = building.GetBuildName();
                        }
                        else
                        {
                            // The entry is still added with its id and level when the table has no
                            // match.
                            info.name = "未知建筑";
                        }
                        
                        info.level = buildingController.buildingUnit.level;
                        buildings.Add(info);
                    }
                }
            }
        }
        
        return buildings;
    }
    
    /// <summary>
    /// 获取装饰物信息列表
    /// </summary>
    private List<DecorateInfo> GetDecorateInfos()
    {
        // The result can be empty, for example when MenuDataManager or its list is missing or no
        // entry has is_created set.
        List<DecorateInfo> decorates = new List<DecorateInfo>();
        
        // 从MenuDataManager获取装饰物数据
        if (MenuDataManager.Instance != null && MenuDataManager.Instance.decorateDataList != null)
        {
            foreach (DecorateData decorateData in MenuDataManager.Instance.decorateDataList)
            {
                // Filters on is_created, while GetBuiltDecorateInfos filters on is_build. An item
                // with both flags set appears in both lists.
                if (decorateData != null && decorateData.is_created) // 只记录创建的装饰物
                {
                    DecorateInfo info = new DecorateInfo();
                    info.id = decorateData.id;
                    info.name = MainController.Instance.i18N_Controller.GetLocalizationText(decorateData.Description);
                    info.level = decorateData.lv;
                    decorates.Add(info);
                }
            }
        }
        
        return decorates;
    }
    
    /// <summary>
    /// 根据拥有的装饰物获取装饰信息列表（已建造的装饰物）
    /// </summary>
    private List<DecorateInfo> GetBuiltDecorateInfos()
    {
        List<DecorateInfo> decorates = new List<DecorateInfo>();
        
        // 从MenuDataManager获取装饰物数据
        if (MenuDataManager.Instance != null && MenuDataManager.Instance.decorateDataList != null)
        {
            foreach (DecorateData decorateData in MenuDataManager.Instance.decorateDataList)
            {
                // This is the only difference from GetDecorateInfos: entries are selected by
                // is_build instead of is_created.
                if (decorateData != null && decorateData.is_build) // 只记录已建造的装饰物
                {
                    DecorateInfo info = new DecorateInfo();
                    info.id = decorateData.id;
                    info.name = MainController.Instance.i18N_Controller.GetLocalizationText(decorateData.Description);
                    info.level = decorateData.lv;
                    decorates.Add(info);
                }
            }
        }
        
        return decorates;
    }
    
    
    /// <summary>
    /// 将记录保存到文件
    /// </summary>
    private void SaveRecordToFile(ChaosEndRecord record)
    {
        try
        {
            string saveDirectory = GetSaveFileDirectory();
            // Slot 2, for example, maps to "DataCollection_Slot_2.json".
            string fileName = string.Format("{0}_{1}.json", DataCollectionSlot, record.slotId);
            string filePath = Path.Combine(saveDirectory, fileName);
            
            // 读取现有数据或创建新容器
            DataCollectionContainer container;
            // If the directory does not exist yet, File.Exists returns false and a new container
            // is used. The directory is created further down, before writing.
            if (File.Exists(filePath))
            {
                string existingJson = File.ReadAllText(filePath);
                container = JsonConvert.DeserializeObject<DataCollectionContainer>(existingJson);
                // An empty or null-literal file deserializes to null, so a new container is
                // started. Malformed JSON throws instead and reaches the catch, leaving the old
                // file untouched.
                if (container == null)
                {
                    container = new DataCollectionContainer();
                }
            }
            else
            {
                container = new DataCollectionContainer();
            }
            
            // 添加新记录
            container.records.Add(record);
            
            // 序列化并保存
            string json = JsonConvert.SerializeObject(container, Formatting.Indented);
            
            // 确保目录存在
            if (!Directory.Exists(saveDirectory))
            {
                Directory.CreateDirectory(saveDirectory);
            }
            
            // Overwrites the file with the full container, old records plus the new one, instead
            // of appending text.
            File.WriteAllText(filePath, json);
            Debug.Log($"[ChaosEndDataCollector] 数据已保存到: {filePath}");
        }
        catch (System.Exception e)
        {
            // Failures are logged and swallowed, so the caller is not notified and no partial
            // record is retried.
            Debug.LogError($"[ChaosEndDataCollector] 保存文件失败: {e.Message}\n{e.StackTrace}");
        }
    }
}
