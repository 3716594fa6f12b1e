/*
 * Keeps the game's town state in numbered save slots under a folder per Steam user, and rebuilds
 * the running scene from a slot. SaveCurrentSlot gathers state from TownMng, MenuDataManager,
 * MainController and other singletons into a GameSaveData, serializes it with Newtonsoft.Json
 * through SaveContractResolver, passes the text to CryptoVault and swaps it into place through a
 * temporary file, leaving the previous file at a backup path. ReadGameSaveFile and
 * LoadSlotIntoSceneChecked read the other way, accept header-marked and plain-text files alike,
 * and fall back to that backup path when the main file fails. ResolveStartupSlot picks what
 * happens at scene start from PlayerPrefs flags left by the restart requests, after legacy
 * renaming and version migration. currentSlot and the tutorial flags are the shared state, and -1
 * in currentSlot means no active slot and blocks saving.
 */
using Steamworks;
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using System.Linq;
using System.IO;
using UnityEngine.SceneManagement;
using Newtonsoft.Json.Serialization;
using System.Reflection;
using Newtonsoft.Json.Linq;
using Strings;

/// <summary>
/// Unity component whose Awake must run before any method that touches the folders. Nearly every
/// method builds a slot path the same way, Path.Combine(saveFolder,
/// string.Format(StringTable.kgr(), slot)), so the temp, backup and migration code all depend on
/// that one naming rule. Slot loops only visit 0..MAX_SAVE_SLOTS-1.
/// </summary>
public class SaveManager : MonoBehaviour
{
    /// <summary>
    /// -1 means no active slot: SaveCurrentSlot refuses to write and the tutorial setters skip
    /// their save. It is set by StartGameInSlot, by the new-game branch of ResolveStartupSlot and
    /// only at the very end of a successful LoadSlotIntoSceneChecked. RemoveSlotFile resets it to
    /// -1 when the active slot's file is deleted.
    /// </summary>
    public int currentSlot = -1;
    /// <summary>
    /// Evaluated once when the component instance is constructed. Every folder below is rooted at
    /// persistentDataPath/user_id, so each Steam account sees only its own slots and backups.
    /// </summary>
    public string user_id = SteamUser.GetSteamID().ToString();
    // 教程状态存档
    private bool isTutorialCompleted = false;
    /// <summary>
    /// Both tutorial flags live only in these fields between saves. SaveCurrentSlot copies them
    /// into townSaveData, LoadSlotIntoSceneChecked restores them, and StartGameInSlot and the
    /// new-game branch of ResolveStartupSlot reset them to false before the first write.
    /// </summary>
    private bool isAdvancedTutorialCompleted = false;
    /// <summary>
    /// Detailed tutorial progress, set by StoreTutorialData and by loading. It may be null, and is
    /// then saved as null.
    /// </summary>
    private TutorialSaveData tutorialSaveData;

    /// <summary>
    /// Slot indices run from 0 to 2. Every slot loop, the array length in GetSlotHasSaveFlags and
    /// GetAllSlotInfos, and FindFirstEmptySlot use this bound.
    /// </summary>
    public const int MAX_SAVE_SLOTS = 3;

    // 存档管理配置
    public const int MAX_BACKUP_FILES = 3;
    private const string IS_NEW_GAME_KEY = "IsNewGame";
    private const string NEW_GAME_SLOT_KEY = "NewGameSlot";
    private const string LOAD_GAME_SLOT_KEY = "LoadGameSlot";
    private const string IS_LOADING_KEY = "IsLoading";

    /// <summary>
    /// Recomputed from persistentDataPath and user_id on each access. It holds the slot files,
    /// their temporary and backup siblings, and the two subfolders below.
    /// </summary>
    private string saveFolder
    {
        get
        {
            return Path.Combine(UnityEngine.Application.persistentDataPath, this.user_id);
        }
    }

    /// <summary>
    /// Subfolder of saveFolder that receives the timestamped copies made by BackupSlotToFolder and
    /// trimmed by PruneOldBackups.
    /// </summary>
    private string backupFolder
    {
        get
        {
            return Path.Combine(UnityEngine.Application.persistentDataPath, this.user_id, StringTable.ord());
        }
    }

    /// <summary>
    /// Another subfolder of saveFolder, created in Awake together with the other two.
    /// </summary>
    private string migrationBackupFolder
    {
        get
        {
            return Path.Combine(UnityEngine.Application.persistentDataPath, this.user_id, StringTable.lbo());
        }
    }

    /// <summary>
    /// Creates the save folder and both subfolders when they are missing. Directory.CreateDirectory
    /// also creates missing parents, so each subfolder call would succeed even without the first
    /// call.
    /// </summary>
    void Awake()
    {
        if (!Directory.Exists(saveFolder))
        {
            Directory.CreateDirectory(saveFolder);
        }
        if (!Directory.Exists(backupFolder))
        {
            Directory.CreateDirectory(backupFolder);
        }
        if (!Directory.Exists(migrationBackupFolder))
        {
            Directory.CreateDirectory(migrationBackupFolder);
        }
        Debug.Log(StringTable.oyc() + UnityEngine.Application.persistentDataPath);
    }

    /// <summary>
    /// Snapshots live game state into a new GameSaveData and writes it to the current slot, or logs
    /// and returns without writing when currentSlot is -1. Most members are assigned by reference
    /// (townData, the dictionaries, the team and friend lists), so serialization reads the live
    /// objects as they are at this moment. Any failure while writing is logged and rethrown to the
    /// caller.
    /// </summary>
    public void SaveCurrentSlot()
    {
        if (currentSlot == -1)
        {
            UnityEngine.Debug.LogError(StringTable.ohn());
            return;
        }

        GameSaveData saveData = new GameSaveData();
        saveData.townSaveData.honor = TownMng.Instance.HonorCount;
        saveData.townSaveData.coin = TownMng.Instance.CoinCount;
        saveData.townSaveData.gem = TownMng.Instance.GemCount;
        saveData.townSaveData.hot = TownMng.Instance.HotPoints;
        saveData.townSaveData.hot_level = TownMng.Instance.HotLevel;
        saveData.townSaveData.hot_cycle = TownMng.Instance.hot_cycle;
        saveData.townSaveData.town_level = TownMng.Instance.town_level;
        saveData.townSaveData.townData = TownMng.Instance.townData;
        saveData.townSaveData.IsAutoSpawnActive = TownMng.Instance.IsAutoSpawnActive;
        saveData.townSaveData.isDefenseAutoGenerate = TownMng.Instance.isDefenseAutoGenerate;
        saveData.townSaveData.isTutorialCompleted = isTutorialCompleted;
        saveData.townSaveData.isAdvancedTutorialCompleted = isAdvancedTutorialCompleted;
        saveData.townSaveData.tutorialSaveData = this.tutorialSaveData; // 保存教程状态
        saveData.townSaveData.game_mode = TownMng.Instance.game_mode;
        saveData.townSaveData.boss_time_max = TownMng.Instance.boss_time_max;
        saveData.townSaveData.boss_time_remain = TownMng.Instance.boss_time_remain;
        saveData.townSaveData.isAutoBoss = MenuDataManager.Instance.isAutoBoss;
        saveData.townSaveData.townBuffs = TownMng.Instance.townBuffs;
        // Reads the altar's unit through its AltarController, so the altar object and that
        // component must exist when saving.
        saveData.altar.altarUnit = TownMng.Instance.altar.GetComponent<AltarController>().altarUnit;
        saveData.pnDecorateData = MenuDataManager.Instance.pnDecorateData;
        saveData.genMonsterData = MenuDataManager.Instance.genMonsterData;
        saveData.decorateDataList = MenuDataManager.Instance.decorateDataList;
        saveData.monsterDropDict = MenuDataManager.Instance.monsterDropDict;
        saveData.codexDataDict = MenuDataManager.Instance.GetCodexDict();
        saveData.autoGenMonsterData = MenuDataManager.Instance.autoGenMonsterData;
        saveData.inventoryDataDict = MenuDataManager.Instance.inventoryDataDict;
        saveData.bar_data = MenuDataManager.Instance.bar_data;
        // Only buildings whose is_already_build is true are written, so buildings not yet finished
        // do not come back after a reload.
        saveData.houses = new List<BuildingSaveData>();
        foreach (var house__ in TownMng.Instance.buildings)
        {
            BuildingUnit buildingUnit = house__.GetComponent<BuildingController>().buildingUnit;
            if (buildingUnit.is_already_build)
            {
                BuildingSaveData save = new BuildingSaveData();
                save.buildingUnit = buildingUnit;
                saveData.houses.Add(save);
            }
        }

        // Each tomb keeps its gold, hero unit and world position. LoadSlotIntoSceneChecked
        // respawns them through SpawnTomb with the same three values.
        saveData.tombs = new List<TombSaveData>();
        foreach (var tomb__ in TownMng.Instance.tombs)
        {
            TombSaveData save = new TombSaveData();
            save.gold = tomb__.GetComponent<Tomb>().gold;
            save.heroUnit = tomb__.GetComponent<Tomb>().heroUnit;
            save.position = new SerializableVector3(tomb__.transform.position);
            saveData.tombs.Add(save);
        }

        saveData.heroicSpirits = new List<HeroicSpiritSaveData>();
        foreach (var heroicSpirit__ in TownMng.Instance.heroicSpirits)
        {
            HeroicSpiritSaveData save = new HeroicSpiritSaveData();
            save.heroicSpiritUnit = heroicSpirit__.GetComponent<HeroManager>().heroUnit;
            save.position = new SerializableVector3(heroicSpirit__.transform.position);
            saveData.heroicSpirits.Add(save);
        }

        // Eggs keep their unit and position. On load they are spawned first and then moved to this
        // saved position.
        saveData.eggs = new List<EggSaveData>();
        Debug.Log(StringTable.oho() + TownMng.Instance.eggs.Count.ToString());
        foreach (var egg__ in TownMng.Instance.eggs)
        {
            EggSaveData save = new EggSaveData();
            save.eggUnit = egg__.GetComponent<EggManager>().eggUnit;
            save.position = new SerializableVector3(egg__.transform.position);
            saveData.eggs.Add(save);
        }

        // Every hero in TownMng.heros is saved with its unit and position, including heroes still
        // waiting to register. The loader restores buildingGuid only for the registered ones.
        saveData.heroes = new List<HeroSaveData>();
        foreach (var hero__ in TownMng.Instance.heros)
        {
            HeroSaveData save = new HeroSaveData();
            save.heroUnit = hero__.GetComponent<HeroManager>().heroUnit;
            save.position = new SerializableVector3(hero__.transform.position);
            saveData.heroes.Add(save);
        }

        saveData.monsters = new List<MonsterSaveData>();
        // Destroyed Unity objects compare equal to null, so RemoveAll purges them from the live
        // list before iteration. Inside the loop, objects without a MonsterManager are skipped
        // rather than failing the save.
        TownMng.Instance.monsters.RemoveAll(m => m == null);
        foreach (var monster__ in TownMng.Instance.monsters)
        {
            if (monster__ == null)
            {
                Debug.LogError(StringTable.ohp());
                continue;
            }
            MonsterManager monsterManager = monster__.GetComponent<MonsterManager>();
            if (monsterManager == null)
            {
                continue;
            }
            MonsterSaveData save = new MonsterSaveData();
            save.monsterUnit = monsterManager.monsterUnit;
            save.position = new SerializableVector3(monster__.transform.position);
            saveData.monsters.Add(save);
        }
        // Assigned by reference, so the saved dictionary is TownMng's live one. Loading assigns
        // the deserialized dictionary back the same way.
        saveData.monsterCanBeUnlockDict = TownMng.Instance.MonsterUnlockStates;
        saveData.items = new List<ItemUnit>();
        foreach (var item in TownMng.Instance.items)
        {
            ItemUnit itemUnit = item.GetComponent<ItemManager>().itemUnit;
            saveData.items.Add(itemUnit);
        }
        // The monster unlock condition list is saved at top level. On load it is handed back to
        // UnlockConditionMng unchanged.
        saveData.monsterUnlockConditions = UnlockConditionMng.Instance.unlockCondition.monsterUnlockDataList;

        // 添加队伍数据保存
        saveData.teams = MainController.Instance.teamManager.teams;
        // The teams list goes to the top level and its count field goes into townSaveData. The
        // loader reads both back from those same two places.
        saveData.townSaveData.teamNum = MainController.Instance.teamManager.teamNum;

        // 添加好友数据保存
        saveData.friends = MainController.Instance.friendshipMng.friendships;

        // 保存英雄伪随机数据
        if (MainController.Instance.heroPseudoRandomManager != null)
        {
            // When the manager is missing, the list keeps whatever GameSaveData gives it and only
            // a warning is logged. The loader treats a null or empty list as a save without this
            // data.
            saveData.heroPseudoRandomDataList = MainController.Instance.heroPseudoRandomManager.GetSaveData();
            Debug.Log(string.Format(StringTable.ohq(), saveData.heroPseudoRandomDataList?.Count ?? 0));
        }
        else
        {
            Debug.LogWarning(StringTable.ohr());
        } saveData.gameTime = GameTime.CurrentTime;

        // 保存限时活动数据
        if (MainController.Instance.activityEventManager != null)
        {
            // Activity event state comes from the manager's GetSaveData. When the manager is
            // absent the field is left as GameSaveData creates it and a warning is logged.
            saveData.activityEventData = MainController.Instance.activityEventManager.GetSaveData();
            Debug.Log(StringTable.ohs());
        }
        else
        {
            Debug.LogWarning(StringTable.oht());
        }
        // Settings are read from the PnSetting component on the settings panel.
        // LoadSlotIntoSceneChecked writes them back there and calls LoadSettingDataUI.
        saveData.settingData = UIController.Instance.pnSetting.GetComponent<PnSetting>().settingData;

        // 保存Steam成就统计数据
        if (SteamAchievementTracker.Instance != null)
        {
            // A snapshot of the achievement stats is stored. On load it is handed back through
            // LoadStats only when both the tracker and the saved stats are present.
            saveData.steamAchievementStats = SteamAchievementTracker.Instance.CreateStatsSnapshot();
            Debug.Log(StringTable.ohu());
        }
        else
        {
            Debug.LogWarning(StringTable.ohv());
        }

        // TypeNameHandling.Auto writes a $type entry only where a value's runtime type differs
        // from its declared type, so subtype instances round-trip. ReferenceLoopHandling.Ignore
        // skips members that would loop back to an object already being written. The same four
        // settings are rebuilt in every reader below and must stay identical for saved type names
        // and member sets to match.
        JsonSerializerSettings settings = new JsonSerializerSettings()
        {
            TypeNameHandling = TypeNameHandling.Auto,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            PreserveReferencesHandling = PreserveReferencesHandling.None,
            ContractResolver = new SaveContractResolver()
        };

        // 使用JsonConvert序列化为JSON字符串
        string json = JsonConvert.SerializeObject(saveData, Formatting.Indented, settings);

        // 按新规范保存加密存档
        string filePath = Path.Combine(saveFolder, string.Format(StringTable.kgr(), currentSlot));
        // The temporary and backup paths share the slot file's name plus a suffix.
        // ReadGameSaveFile and LoadSlotIntoSceneChecked look for the same kqv backup suffix when
        // the main file fails.
        string tempFilePath = filePath + StringTable.ohw();
        string backupFilePath = filePath + StringTable.kqv();

        // Writing the full encrypted bytes to the temporary file first means a failure during
        // WriteAllBytes leaves the existing slot file untouched. Only after that does the swap
        // replace the slot file, either by a plain move when no file exists yet or by
        // File.Replace, which puts the old content at the backup path.
        try
        {
            // 1. 先写入临时文件（加密）
            byte[] encryptedData = CryptoVault.EncryptString(json);
            File.WriteAllBytes(tempFilePath, encryptedData);

            // 2. 替换正式存档文件
            try
            {
                // 原子性替换：先备份原文件，再将临时文件移动到正式位置
                if (!File.Exists(filePath))
                {
                    // 如果原文件不存在，直接移动临时文件
                    File.Move(tempFilePath, filePath);
                }
                else
                {
                    // 如果原文件存在，先创建备份
                    File.Copy(filePath, backupFilePath, true);

                    // 使用File.Replace进行原子性替换
                    File.Replace(tempFilePath, filePath, backupFilePath);
                }
            }
            catch (Exception saveEx)
            {
                // If the move or replace fails, the temporary file is deleted so a stale one is
                // not left beside the slot. The exception is then rethrown to the outer handler,
                // which logs it again and rethrows to the caller.
                Debug.LogError(StringTable.ohx() + saveEx.Message);

                // 清理临时文件
                if (File.Exists(tempFilePath))
                {
                    File.Delete(tempFilePath);
                }

                throw;
            }

            // Only reached when the swap completed without an exception.
            Debug.Log(string.Format(StringTable.ohy(), currentSlot));
        }
        catch (Exception ex)
        {
            // This handler also receives failures from EncryptString and from writing the
            // temporary file. Nothing is cleaned up here before the rethrow.
            Debug.LogError(StringTable.ohz() + ex.Message);
            throw;
        }
    }

    /// <summary>
    /// Resets the global game clock to zero and reloads the active scene by build index. The
    /// PlayerPrefs flags written by the two request methods below survive the reload, and
    /// ResolveStartupSlot reads them.
    /// </summary>
    public void ReloadCurrentScene()
    {
        GameTime.CurrentTime = 0d;
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    /// <summary>
    /// Stores a load flag and the slot number in PlayerPrefs and forces them to disk before
    /// reloading, because in-memory objects are lost with the scene. ResolveStartupSlot checks this
    /// flag before anything else and deletes both keys.
    /// </summary>
    public void RequestLoadRestart(int slot)
    {
        PlayerPrefs.SetInt(StringTable.okj(), 1);
        PlayerPrefs.SetInt(StringTable.okk(), slot);
        PlayerPrefs.Save();
        ReloadCurrentScene();
    }

    /// <summary>
    /// Same pattern for a new game. ResolveStartupSlot honours this flag only when no load flag is
    /// pending and at least one slot file exists.
    /// </summary>
    public void RequestNewGameRestart(int slot)
    {
        PlayerPrefs.SetInt(StringTable.okn(), 1);
        PlayerPrefs.SetInt(StringTable.oko(), slot);
        PlayerPrefs.Save();
        ReloadCurrentScene();
    }

    /// <summary>
    /// Copies each existing slot into backupFolder through BackupSlotToFolder. That call prunes the
    /// slot's older backups after each copy.
    /// </summary>
    public void BackupAllSlots()
    {
        Debug.Log(StringTable.ohi());

        for (int slot = 0; slot < MAX_SAVE_SLOTS; slot++)
        {
            if (HasSaveInSlot(slot))
            {
                BackupSlotToFolder(slot);
            }
        }

        Debug.Log(StringTable.ohj());
    }

    /// <summary>
    /// Keeps only the newest MAX_BACKUP_FILES backups of one slot. Errors are logged and swallowed,
    /// so a failed prune does not affect the backup that was just made.
    /// </summary>
    private void PruneOldBackups(int slot)
    {
        try
        {
            // The search pattern comes from StringTable.ola with the slot number, so each slot's
            // backups are counted and trimmed separately.
            string pattern = string.Format(StringTable.ola(), slot);
            var backupFiles = Directory.GetFiles(backupFolder, pattern);

            if (backupFiles.Length <= MAX_BACKUP_FILES)
            {
                return; // 没有超过最大备份数量
            }

            // 按创建时间降序排序（从新到旧）
            Array.Sort(backupFiles, (a, b) => File.GetCreationTime(b).CompareTo(File.GetCreationTime(a)));

            // 删除超过最大数量的旧备份
            for (int i = MAX_BACKUP_FILES; i < backupFiles.Length; i++)
            {
                // After the newest-first sort, indices from MAX_BACKUP_FILES upward are the
                // oldest. For example, with five matching files, indices 3 and 4 are deleted and
                // the three newest remain.
                File.Delete(backupFiles[i]);
                Debug.Log(StringTable.olb() + Path.GetFileName(backupFiles[i]));
            }

            Debug.Log(string.Format(StringTable.olc(), slot, MAX_BACKUP_FILES));
        }
        catch (Exception ex)
        {
            Debug.LogError(string.Format(StringTable.old(), slot, ex.Message));
        }
    }

    /// <summary>
    /// Returns true only when the slot file exists, can be read (decrypted when CryptoVault finds
    /// its header), and deserializes to a non-null object with a non-null townSaveData. Any
    /// exception gives false. Unlike the loaders, it never looks at the backup file.
    /// </summary>
    public bool ValidateSaveFile(int slot)
    {
        string filePath = Path.Combine(saveFolder, string.Format(StringTable.kgr(), slot));

        if (!File.Exists(filePath))
        {
            return false;
        }

        try
        {
            // 读取并尝试解密文件
            string json;
            if (CryptoVault.FileHasVersionHeader(filePath))
            {
                // 如果文件已加密，先解密
                json = CryptoVault.DecryptString(File.ReadAllBytes(filePath));
            }
            else
            {
                // 如果文件未加密（向后兼容旧存档）
                json = File.ReadAllText(filePath);
            }
            // 检查存档是否包含TownSaveData
            JsonSerializerSettings settings = new JsonSerializerSettings()
            {
                TypeNameHandling = TypeNameHandling.Auto,
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                PreserveReferencesHandling = PreserveReferencesHandling.None,
                ContractResolver = new SaveContractResolver()
            };
            GameSaveData saveData = JsonConvert.DeserializeObject<GameSaveData>(json, settings);

            return saveData != null && saveData.townSaveData != null;
        }
        catch (Exception ex)
        {
            Debug.LogError(StringTable.oik() + ex.Message);
            return false;
        }
    }

    /// <summary>
    /// Changes only the in-memory flag. The value reaches disk with the next SaveCurrentSlot.
    /// </summary>
    public void SetTutorialCompleted(bool tutorialCompleted)
    {
        isTutorialCompleted = tutorialCompleted;
        Debug.Log(StringTable.ohm() + tutorialCompleted.ToString());
    }

    // 检查指定存档是否存在
    public bool HasSaveInSlot(int slot)
    {
        // Checks that the file exists and nothing more, so an empty or unreadable file still
        // counts as a save.
        return File.Exists(Path.Combine(saveFolder, string.Format(StringTable.kgr(), slot)));
    }

    // 检查是否存在空槽位
    public bool AnySlotEmpty()
    {
        // True as soon as one index in 0..MAX_SAVE_SLOTS-1 has no file.
        for (int i = 0; i < MAX_SAVE_SLOTS; i++)
        {
            if (!HasSaveInSlot(i))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Deletes only the main slot file; its backup sibling and the copies in backupFolder stay. If
    /// the active slot was removed, currentSlot becomes -1, so later saves are refused instead of
    /// recreating the file. When the file is missing, nothing happens, including no UI refresh.
    /// </summary>
    public void RemoveSlotFile(int slot)
    {
        string path = Path.Combine(saveFolder, string.Format(StringTable.kgr(), slot));
        if (File.Exists(path))
        {
            File.Delete(path);
            if (slot == currentSlot)
            {
                currentSlot = -1;
            }

            // 刷新存档界面显示
            UIController.Instance.pnSetting.GetComponent<PnSetting>().PnSaveData.GetComponent<PnSaveData>().ReloadSaveData();
        }
    }

    /// <summary>
    /// Returns the slot's backups newest first by creation time. On an IO error it logs and returns
    /// whatever was collected before the failure; when the failure comes before the sort, that
    /// partial list is unsorted.
    /// </summary>
    public List<BackupFileInfo> ListBackupFileInfos(int slot)
    {
        var backupFiles = new List<BackupFileInfo>();

        try
        {
            string pattern = string.Format(StringTable.ola(), slot);
            var files = Directory.GetFiles(backupFolder, pattern);

            foreach (var file in files)
            {
                var fileInfo = new BackupFileInfo
                {
                    FilePath = file,
                    FileName = Path.GetFileName(file),
                    CreationTime = File.GetCreationTime(file),
                    FileSize = new FileInfo(file).Length
                };
                backupFiles.Add(fileInfo);
            }

            // 按时间降序排序
            backupFiles.Sort((a, b) => b.CreationTime.CompareTo(a.CreationTime));
        }
        catch (Exception ex)
        {
            Debug.LogError(string.Format(StringTable.orb(), slot, ex.Message));
        }

        return backupFiles;
    }

    /// <summary>
    /// One flag per slot index from HasSaveInSlot, so the array length is always MAX_SAVE_SLOTS.
    /// </summary>
    public bool[] GetSlotHasSaveFlags()
    {
        bool[] slots = new bool[MAX_SAVE_SLOTS];
        for (int i = 0; i < MAX_SAVE_SLOTS; i++)
        {
            slots[i] = HasSaveInSlot(i);
        }
        return slots;
    }

    /// <summary>
    /// False for a slot with no file. Otherwise reports whether CryptoVault recognises the version
    /// header at the start of the file.
    /// </summary>
    public bool SlotFileEncrypted(int slot)
    {
        if (!HasSaveInSlot(slot))
        {
            return false;
        }
        return CryptoVault.FileHasVersionHeader(Path.Combine(saveFolder, string.Format(StringTable.kgr(), slot)));
    }

    public bool IsTutorialDone()
    {
        return isTutorialCompleted;
    }

    // 设置基础教程完成状态并保存
    public void SaveBasicTutorialCompleted(bool isCompleted)
    {
        // Saves only when a slot is active. Otherwise the flag stays in memory until a slot is
        // chosen and saved.
        SetTutorialCompleted(isCompleted);
        if (currentSlot != -1)
        {
            SaveCurrentSlot();
        }
    }

    /// <summary>
    /// These one-line members forward to the methods below. EnableFunctionalLock marks the basic
    /// tutorial done and saves through SaveBasicTutorialCompleted.
    /// </summary>
    public void EnableFunctionalLock() => SaveBasicTutorialCompleted(true);
    public bool ShouldGiveStarterKit() => !IsTutorialDone(); // 新开存档（教程未完成）时发放新手资源
    public bool IsBasicTutorialCompleted() => IsTutorialDone();
    public bool IsAdvancedTutorialCompleted() => AdvancedTutorialFlag();
    public void SaveAdvancedTutorialCompleted(bool isCompleted) => SetAdvancedFlagAndSave(isCompleted);
    public void SaveTutorialData(TutorialSaveData tutorialData) => StoreTutorialData(tutorialData);
    public TutorialSaveData GetLoadedTutorialSaveData() => GetTutorialData();
    public void ClearTutorialProgress() => ClearTutorialAndSave();
    /// <summary>
    /// The bool argument is ignored; the call is a plain SaveCurrentSlot.
    /// </summary>
    public void SavePlayerData(bool _) => SaveCurrentSlot();

    /// <summary>
    /// Chooses the slot at scene start, in this order: a pending load request; then, after legacy
    /// renaming and migration, a fresh game in slot 0 when no slot file exists; then a pending
    /// new-game request; then the most recently written readable slot; finally a new game in the
    /// first empty slot. Each PlayerPrefs request is deleted and saved to disk before it is acted
    /// on, so it is consumed once even if the work after it fails.
    /// </summary>
    public void ResolveStartupSlot()
    {
        // 由最近的存档进入
        if (PlayerPrefs.GetInt(StringTable.okj(), 0) == 1)
        {
            // The slot defaults to 0 when the key is absent.
            int loadslot = PlayerPrefs.GetInt(StringTable.okk(), 0);
            Debug.Log(string.Format(StringTable.okl(), loadslot));

            PlayerPrefs.DeleteKey(StringTable.okj());
            PlayerPrefs.DeleteKey(StringTable.okk());
            PlayerPrefs.Save();

            // The load-request branch returns before MigrateLegacySaveFiles and
            // CheckAndMigrateSaves, so a slot loaded this way is read in its current file format.
            LoadSlotIntoSceneChecked(loadslot);

            // The save panel is reloaded and its cover refreshed with currentSlot. If the load
            // failed early, currentSlot still holds its previous value.
            UIController.Instance.pnSetting.GetComponent<PnSetting>().PnSaveData.GetComponent<PnSaveData>().ReloadSaveData();
            UIController.Instance.pnSetting.GetComponent<PnSetting>().PnSaveData.GetComponent<PnSaveData>().RefreshSaveButtonCover(currentSlot);

            if (MainController.Instance != null && MainController.Instance.dLC_Checker != null)
            {
                MainController.Instance.dLC_Checker.RefreshAltarSkin();
            }
            return;
        }

        // Renaming runs before migration, so legacy files already carry slot-numbered names when
        // CheckAndMigrateSaves walks the slots, and they are version-checked in the same start.
        MigrateLegacySaveFiles();
        CheckAndMigrateSaves();
        // 检查所有存档是否都不存在
        bool hasAnySave = false;
        for (int i = 0; i < MAX_SAVE_SLOTS; i++)
        {
            if (HasSaveInSlot(i))
            {
                hasAnySave = true;
                break;
            }
        }

        // With no slot file at all, a new game starts in slot 0 and is saved right away. The panel
        // is then refreshed so it shows that slot.
        if (!hasAnySave)
        {
            StartGameInSlot(0);
            UIController.Instance.pnSetting.GetComponent<PnSetting>().PnSaveData.GetComponent<PnSaveData>().ReloadSaveData();
            UIController.Instance.pnSetting.GetComponent<PnSetting>().PnSaveData.GetComponent<PnSaveData>().RefreshSaveButtonCover(currentSlot);
            Debug.Log(StringTable.okm());
            return;
        }

        // 新游戏标志
        if (PlayerPrefs.GetInt(StringTable.okn(), 0) == 1)
        {
            // The slot number comes from PlayerPrefs without looking at what the slot holds.
            // InitializeNewGame followed by SaveCurrentSlot overwrites it, and the swap leaves the
            // old file at the backup path.
            currentSlot = PlayerPrefs.GetInt(StringTable.oko(), 0);
            Debug.Log(StringTable.okp() + currentSlot.ToString());
            Debug.Log(StringTable.okq() + PlayerPrefs.GetInt(StringTable.okn(), 0).ToString());

            PlayerPrefs.DeleteKey(StringTable.okn());
            PlayerPrefs.DeleteKey(StringTable.oko());
            PlayerPrefs.Save();
            Debug.Log(StringTable.okp() + currentSlot.ToString());

            // Both tutorial flags are cleared before InitializeNewGame and the first save, so the
            // new file records the tutorials as not done.
            isTutorialCompleted = false;
            isAdvancedTutorialCompleted = false;
            MainController.Instance.gameDataMng.InitializeNewGame();
            SaveCurrentSlot();

            UIController.Instance.pnSetting.GetComponent<PnSetting>().PnSaveData.GetComponent<PnSaveData>().ReloadSaveData();
            UIController.Instance.pnSetting.GetComponent<PnSetting>().PnSaveData.GetComponent<PnSaveData>().RefreshSaveButtonCover(currentSlot);
            Debug.Log(string.Format(StringTable.okr(), currentSlot));
            MainController.Instance.dLC_Checker.RefreshAltarSkin();
            return;
        }

        // 加载最近写入的存档
        int lastSlot = FindLatestSaveSlot();
        // FindLatestSaveSlot counts only slots whose file parsed, so a slot with an unreadable
        // file is never picked. -1 means no slot parsed.
        if (lastSlot != -1 && HasSaveInSlot(lastSlot))
        {
            LoadSlotIntoSceneChecked(lastSlot);
            UIController.Instance.pnSetting.GetComponent<PnSetting>().PnSaveData.GetComponent<PnSaveData>().RefreshSaveButtonCover(currentSlot);
            Debug.Log(string.Format(StringTable.oks(), lastSlot));
        }
        else
        {
            // 如果没有可用存档，在第一个空槽位开始新游戏
            StartGameInSlot(FindFirstEmptySlot());
            Debug.Log(StringTable.okt());
        }

        // Both paths above end here, so the altar skin is refreshed after a load or a new game
        // when the checker exists.
        if (MainController.Instance != null && MainController.Instance.dLC_Checker != null)
        {
            MainController.Instance.dLC_Checker.RefreshAltarSkin();
        }
    }

    /// <summary>
    /// 将指定槽位的旧格式存档升级为加密格式
    /// </summary>
    /// <param name="slot">槽位索引</param>
    /// <returns>是否成功更新</returns>
    public bool ConvertSlotFormat(int slot)
    {
        // Returns true both when the file already has the header and when it was rewritten. It
        // returns false for a missing slot or any IO failure.
        if (!HasSaveInSlot(slot))
        {
            Debug.LogWarning(string.Format(StringTable.oku(), slot));
            return false;
        }

        string filePath = Path.Combine(saveFolder, string.Format(StringTable.kgr(), slot));

        try
        {
            // 检查文件是否已加密
            if (CryptoVault.FileHasVersionHeader(filePath))
            {
                Debug.Log(string.Format(StringTable.okv(), slot));
                return true;
            }

            // 加载旧格式存档
            string json = File.ReadAllText(filePath);

            // 备份原文件
            string backupPath = filePath + string.Format(StringTable.okw(), DateTime.Now);
            // The timestamped copy goes next to the slot file, not into backupFolder. It is made
            // before the rewrite, so a failed WriteAllBytes still leaves the plain-text copy.
            File.Copy(filePath, backupPath, true);
            Debug.Log(StringTable.okx() + backupPath);

            // 使用加密格式重新保存
            byte[] encryptedData = CryptoVault.EncryptString(json);
            // The JSON text is re-encoded without being parsed, so its content and stored version
            // are unchanged.
            File.WriteAllBytes(filePath, encryptedData);

            Debug.Log(string.Format(StringTable.oky(), slot));
            return true;
        }
        catch (Exception ex)
        {
            Debug.LogError(string.Format(StringTable.okz(), slot, ex.Message));
            return false;
        }
    }

    public int GetCurrentSlot()
    {
        return currentSlot;
    }

    /// <summary>
    /// 检查并迁移存档文件
    /// </summary>
    private void CheckAndMigrateSaves()
    {
        // For each existing slot, reads the stored version, asks
        // SaveMigrationManager.PlanVersionMigration to compare it with the running build, and
        // calls BackupAndMigrateFile only when the result is compatible and needs migration.
        // Incompatible slots are skipped with a warning and left untouched. Per-slot exceptions
        // are logged, so one bad slot does not stop the others.
        try
        {
            Debug.Log(StringTable.ook());

            // 检查存档目录是否存在
            if (!Directory.Exists(saveFolder))
            {
                // Awake creates this folder, so this early return only matters if it was removed
                // afterwards.
                Debug.Log(StringTable.ool());
                return;
            }

            // The migration target is always the running build's Application.version.
            string currentVersion = UnityEngine.Application.version;
            int migratedCount = 0;

            // 检查每个存档槽位
            for (int slot = 0; slot < MAX_SAVE_SLOTS; slot++)
            {
                string filePath = Path.Combine(saveFolder, string.Format(StringTable.kgr(), slot));

                if (File.Exists(filePath))
                {
                    try
                    {
                        // 读取存档文件版本
                        string saveVersion = ReadSaveVersionFromFile(filePath);

                        if (string.IsNullOrEmpty(saveVersion))
                        {
                            // A file that cannot be read, or has no version key, yields null. It
                            // is then treated as the version StringTable.kin() names instead of
                            // being skipped.
                            Debug.LogWarning(string.Format(StringTable.oom(), slot));
                            // 假设是最古老的版本
                            saveVersion = StringTable.kin();
                        }

                        // 检查是否需要迁移
                        MigrationResult assessment = SaveMigrationManager.PlanVersionMigration(saveVersion, currentVersion);

                        // An incompatible plan leaves the file as it is; the slot may then fail
                        // later when it is read.
                        if (!assessment.isCompatible)
                        {
                            Debug.LogWarning(string.Format(StringTable.oon(), slot, assessment.errorMessage));
                            continue;
                        }

                        // Saves already at a version that needs no migration are left untouched.
                        if (!assessment.requiresMigration)
                        {
                            Debug.Log(string.Format(StringTable.ooo(), slot));
                            continue;
                        }                // 执行迁移
                        Debug.Log(string.Format(StringTable.oop(), slot, saveVersion, currentVersion));
                        // Backup and migration happen inside SaveMigrationManager. A false result
                        // is logged as an error and not counted.
                        bool migrationSuccess = SaveMigrationManager.BackupAndMigrateFile(filePath, saveVersion, currentVersion);

                        if (migrationSuccess)
                        {
                            migratedCount++;
                            Debug.Log(string.Format(StringTable.ooq(), slot));
                        }
                        else
                        {
                            Debug.LogError(string.Format(StringTable.oor(), slot));
                        }
                    }
                    catch (Exception ex)
                    {
                        Debug.LogError(string.Format(StringTable.oos(), slot, ex.Message));
                    }
                }
            }

            // The count covers only slots whose BackupAndMigrateFile returned true.
            if (migratedCount > 0)
            {
                Debug.Log(string.Format(StringTable.oot(), migratedCount));
            }
            else
            {
                Debug.Log(StringTable.oou());
            }
        }

        catch (Exception ex)
        {
            Debug.LogError(StringTable.oov() + ex.Message);
        }
    }

    /// <summary>
    /// 从存档文件中读取版本号
    /// </summary>
    private string ReadSaveVersionFromFile(string filePath)
    {
        // Parses the text as a loose JObject instead of GameSaveData, so the version can be read
        // even when the typed shape would not deserialize. Returns null on a missing key or any
        // failure, which the caller handles.
        try
        {
            string json;
            // 尝试读取并解密文件
            if (CryptoVault.FileHasVersionHeader(filePath))
            {
                json = CryptoVault.DecryptString(File.ReadAllBytes(filePath));
            }
            else
            {
                json = File.ReadAllText(filePath);
            }            // 解析JSON获取版本号
            JObject jsonObj = JObject.Parse(json);
            // Looks up the top-level key from StringTable.kid(). A missing key gives a null token,
            // and the null-conditional turns that into a null string.
            var versionToken = jsonObj[StringTable.kid()];
            return versionToken?.ToString();
        }
        catch (Exception ex)
        {
            Debug.LogWarning(StringTable.owk() + Path.GetFileName(filePath) + StringTable.kfu() + ex.Message);
            return null;
        }
    }

    /// <summary>
    /// 将旧文件名的存档重命名为按槽位编号的存档
    /// </summary>
    private void MigrateLegacySaveFiles()
    {
        // Awake creates this folder, so this return only matters if it was removed afterwards.
        if (!Directory.Exists(saveFolder))
        {
            Debug.Log(StringTable.oej());
            return;
        }

        Debug.Log(StringTable.oek());
        // Legacy names are moved only when no slot-numbered file exists at all, so a migration
        // never meets an existing slot file.
        bool hasNewFormatSave = false;
        for (int slot = 0; slot < MAX_SAVE_SLOTS; slot++)
        {
            if (File.Exists(Path.Combine(saveFolder, string.Format(StringTable.kgr(), slot))))
            {
                hasNewFormatSave = true;
                break;
            }
        }

        if (hasNewFormatSave)
        {
            Debug.Log(StringTable.oel());
            return;
        }

        int migratedCount = 0;
        // The position in this array is the target slot: the first legacy name goes to slot 0, the
        // second to slot 1, the third to slot 2. A missing legacy file leaves its slot empty.
        string[] legacyFileNames = new string[] { StringTable.kgt(), StringTable.kgu(), StringTable.kgv() };
        for (int i = 0; i < legacyFileNames.Length; i++)
        {
            string oldPath = Path.Combine(saveFolder, legacyFileNames[i]);
            string newPath = Path.Combine(saveFolder, string.Format(StringTable.kgr(), i));
            if (File.Exists(oldPath))
            {
                try
                {
                    // A failed move is logged and the loop continues with the next name, so the
                    // other slots can still migrate.
                    File.Move(oldPath, newPath);
                    migratedCount++;
                    Debug.Log(string.Format(StringTable.oem(), legacyFileNames[i], i));
                }
                catch (Exception ex)
                {
                    Debug.LogError(StringTable.oen() + legacyFileNames[i] + StringTable.kfu() + ex.Message);
                }
            }
        }

        // Any successful move ends the method with a summary log. The last log is reached only
        // when nothing was moved.
        if (migratedCount > 0)
        {
            Debug.Log(string.Format(StringTable.oeo(), migratedCount));
            return;
        }

        Debug.Log(StringTable.oep());
    }

    /// <summary>
    /// Returns the lowest index with no file, or -1 when every slot has one.
    /// </summary>
    public int FindFirstEmptySlot()
    {
        for (int i = 0; i < MAX_SAVE_SLOTS; i++)
        {
            if (!HasSaveInSlot(i))
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Compares file last-write times among slots that parsed. The start value is DateTime.MinValue
    /// and the test is strictly greater, so ties keep the lower slot. Example: slot 0 written at
    /// 10:00, slot 1 unreadable, slot 2 written at 11:00 gives 2. Each call fully reads every slot
    /// file through GetAllSlotInfos.
    /// </summary>
    public int FindLatestSaveSlot()
    {
        SlotInfo[] slotInfos = GetAllSlotInfos();
        DateTime latestTime = DateTime.MinValue;
        int latestSlot = -1;
        foreach (SlotInfo info in slotInfos)
        {
            if (info.HasData && info.LastWriteTime > latestTime)
            {
                latestTime = info.LastWriteTime;
                latestSlot = info.SlotIndex;
            }
        }
        return latestSlot;
    }

    /// <summary>
    /// Fills one SlotInfo per slot by fully reading and deserializing each existing file, with the
    /// backup fallback inside ReadGameSaveFile. A slot whose read returns null or throws keeps
    /// HasData false. LastWriteTime is always taken from the main file, even when the data came
    /// from the backup.
    /// </summary>
    public SlotInfo[] GetAllSlotInfos()
    {
        SlotInfo[] infos = new SlotInfo[MAX_SAVE_SLOTS];
        for (int slot = 0; slot < MAX_SAVE_SLOTS; slot++)
        {
            infos[slot] = new SlotInfo
            {
                SlotIndex = slot,
                HasData = false,
                IsCurrentSlot = (slot == currentSlot)
            };
            string path = Path.Combine(saveFolder, string.Format(StringTable.kgr(), slot));
            if (File.Exists(path))
            {
                try
                {
                    GameSaveData saveData = ReadGameSaveFile(slot);
                    if (saveData != null)
                    {
                        infos[slot].HasData = true;
                        infos[slot].HotLevel = saveData.townSaveData.hot_level;
                        infos[slot].HotCycle = saveData.townSaveData.hot_cycle;
                        infos[slot].Honor = saveData.townSaveData.honor;
                        infos[slot].Coin = saveData.townSaveData.coin;
                        infos[slot].Gem = saveData.townSaveData.gem;
                        // gameTime is divided by GameTime.GameTimeScale and then twice by 60. For
                        // example, 14400 with a scale of 2 gives 7200, and then 2.0.
                        infos[slot].PlayTime = (float)saveData.gameTime / GameTime.GameTimeScale / 60f / 60f;
                        infos[slot].HouseCount = saveData.houses.Count;

                        Debug.Log(StringTable.ooe() + slot.ToString() + StringTable.oof() + saveData.houses.Count.ToString());

                        // 计算总的居民数量
                        int totalResidents = 0;
                        foreach (var house in saveData.houses)
                        {
                            // If this throws, the catch below runs after HasData and the earlier
                            // fields were already set. The slot then still counts as having data,
                            // but its LastWriteTime stays unset, so FindLatestSaveSlot will not
                            // choose it.
                            totalResidents += house.buildingUnit.residents.Count;
                        }
                        infos[slot].ResidentCount = totalResidents;
                        infos[slot].LastWriteTime = File.GetLastWriteTime(path);
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogError(string.Format(StringTable.oog(), slot, ex.Message));
                }
            }
        }
        return infos;
    }

    /// <summary>
    /// 获取指定槽位的详细存档信息
    /// </summary>
    /// <param name="slot">槽位索引</param>
    /// <returns>存档详细信息</returns>
    public SlotInfo BuildSlotInfoChecked(int slot)
    {
        // Single-slot copy of the loop body in GetAllSlotInfos. Keep the two in step when SlotInfo
        // fields change.
        string path = Path.Combine(saveFolder, string.Format(StringTable.kgr(), slot));
        SlotInfo info = new SlotInfo
        {
            SlotIndex = slot,
            HasData = false,
            IsCurrentSlot = (slot == currentSlot)
        };

        if (!File.Exists(path))
        {
            return info;
        }

        try
        {
            GameSaveData saveData = ReadGameSaveFile(slot);
            if (saveData != null)
            {
                info.HasData = true;
                info.HotLevel = saveData.townSaveData.hot_level;
                info.HotCycle = saveData.townSaveData.hot_cycle;
                info.Honor = saveData.townSaveData.honor;
                info.Coin = saveData.townSaveData.coin;
                info.Gem = saveData.townSaveData.gem;
                // Same play-time formula as in GetAllSlotInfos, so both views show the same value.
                info.PlayTime = (float)saveData.gameTime / GameTime.GameTimeScale / 60f / 60f;
                info.HouseCount = saveData.houses.Count;

                Debug.Log(StringTable.ooe() + slot.ToString() + StringTable.oof() + saveData.houses.Count.ToString());

                // 计算总的居民数量
                int totalResidents = 0;
                foreach (var house in saveData.houses)
                {
                    totalResidents += house.buildingUnit.residents.Count;
                }
                info.ResidentCount = totalResidents;
                info.LastWriteTime = File.GetLastWriteTime(path);
            }
        }
        catch (Exception ex)
        {
            Debug.LogError(string.Format(StringTable.oog(), slot, ex.Message));
        }

        return info;
    }

    /// <summary>
    /// Logs a slot's summary fields, or one line when the file is missing. Unlike the SlotInfo
    /// builders it has no try block, so an exception in the resident loop reaches the caller.
    /// </summary>
    public void LogSlotSummaryEntries(int slot)
    {
        if (File.Exists(Path.Combine(saveFolder, string.Format(StringTable.kgr(), slot))))
        {
            GameSaveData saveData = ReadGameSaveFile(slot);
            if (saveData == null)
            {
                return;
            }
            Debug.Log(string.Format(StringTable.oxd(), slot));
            Debug.Log(string.Format(StringTable.oxe(), saveData.townSaveData.town_level));
            Debug.Log(string.Format(StringTable.oxf(), saveData.townSaveData.honor));
            Debug.Log(string.Format(StringTable.oxg(), saveData.townSaveData.coin));
            Debug.Log(string.Format(StringTable.oxh(), (float)saveData.gameTime * 60f * 60f / GameTime.GameTimeScale));
            Debug.Log(string.Format(StringTable.oxi(), saveData.houses.Count));
            Debug.Log(string.Format(StringTable.oxj(), saveData.monsters.Count));
            int totalResidents = 0;
            foreach (var house in saveData.houses)
            {
                totalResidents += house.buildingUnit.residents.Count;
            }
            Debug.Log(string.Format(StringTable.oxk(), totalResidents));
            return;
        }
        Debug.Log(string.Format(StringTable.oxl(), slot));
    }

    /// <summary>
    /// 读取指定槽位的存档数据
    /// </summary>
    /// <param name="slot">槽位索引</param>
    /// <returns>存档数据，不存在返回null</returns>
    public GameSaveData ReadGameSaveFile(int slot)
    {
        // Reads, decrypts when needed, and deserializes one slot. On any exception from the main
        // file, including whitespace-only text, it retries once with the backup written by
        // SaveCurrentSlot. It returns null when the file is missing, when deserialization gives
        // null, or when both files fail.
        string path = Path.Combine(saveFolder, string.Format(StringTable.kgr(), slot));
        string pathbk = path + StringTable.kqv();
        // It does not check townSaveData. Callers that read townSaveData fields depend on it being
        // present.
        if (!File.Exists(path))
        {
            return null;
        }

        try
        {
            Debug.Log(string.Format(StringTable.omv(), slot, path));

            // 读取并尝试解密文件
            string json;
            if (CryptoVault.FileHasVersionHeader(path))
            {
                // 如果文件已加密，先解密
                json = CryptoVault.DecryptString(File.ReadAllBytes(path));
                Debug.Log(string.Format(StringTable.omw(), slot));
            }
            else
            {
                // 如果文件未加密（向后兼容旧存档）
                json = File.ReadAllText(path);
                Debug.Log(string.Format(StringTable.omx(), slot));
            }

            // Whitespace-only text is turned into an exception so that it takes the same backup
            // fallback as a parse error.
            if (string.IsNullOrWhiteSpace(json))
            {
                throw new Exception(StringTable.omy());
            }

            Debug.Log(string.Format(StringTable.omz(), slot, json.Length));
            // Logs at most the first 100 characters. Mathf.Min keeps Substring within range for
            // shorter text.
            Debug.Log(string.Format(StringTable.ona(), slot, json.Substring(0, Mathf.Min(100, json.Length))));

            JsonSerializerSettings settings = new JsonSerializerSettings()
            {
                TypeNameHandling = TypeNameHandling.Auto,
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                PreserveReferencesHandling = PreserveReferencesHandling.None,
                ContractResolver = new SaveContractResolver()
            };
            Debug.Log(string.Format(StringTable.onb(), slot));
            GameSaveData saveData = JsonConvert.DeserializeObject<GameSaveData>(json, settings);

            // A null result, such as JSON that is just null, returns null directly without trying
            // the backup, because no exception was raised.
            if (saveData == null)
            {
                Debug.LogError(string.Format(StringTable.onc(), slot));
                return null;
            }

            Debug.Log(string.Format(StringTable.ond(), slot, saveData.version));

            return saveData;
        }
        catch (Exception ex)
        {
            Debug.LogError(string.Format(StringTable.one(), slot, ex.Message));
            Debug.LogError(string.Format(StringTable.onf(), ex));

            // 尝试从备份文件加载存档信息
            if (File.Exists(pathbk))
            {
                try
                {
                    string json;
                    if (CryptoVault.FileHasVersionHeader(pathbk))
                    {
                        json = CryptoVault.DecryptString(File.ReadAllBytes(pathbk));
                    }
                    else
                    {
                        json = File.ReadAllText(pathbk);
                    }

                    if (string.IsNullOrWhiteSpace(json))
                    {
                        throw new Exception(StringTable.ong());
                    }

                    Debug.LogWarning(StringTable.onh());

                    JsonSerializerSettings settings = new JsonSerializerSettings()
                    {
                        TypeNameHandling = TypeNameHandling.Auto,
                        ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                        PreserveReferencesHandling = PreserveReferencesHandling.None,
                        ContractResolver = new SaveContractResolver()
                    };
                    // The backup result is returned as deserialized, with no null or townSaveData
                    // check.
                    return JsonConvert.DeserializeObject<GameSaveData>(json, settings);
                }
                catch (Exception bakEx)
                {
                    Debug.LogError(StringTable.oni() + bakEx.Message);
                    Debug.LogError(string.Format(StringTable.onj(), bakEx));
                    return null;
                }
            }

            Debug.LogError(StringTable.onk());

            return null;
        }
    }

    // 保存详细的教程状态
    public void StoreTutorialData(TutorialSaveData tutorialData)
    {
        // Stored even when null, which clears the detail record. It reaches disk only with the
        // next SaveCurrentSlot.
        tutorialSaveData = tutorialData;

        if (tutorialData == null)
        {
            Debug.Log(StringTable.oxt());
            return;
        }

        Debug.Log(string.Format(StringTable.oxu(), tutorialData.step, tutorialData.pointType, tutorialData.dialogueIndex));
    }

    // 获取详细教程状态
    public TutorialSaveData GetTutorialData()
    {
        return tutorialSaveData;
    }

    // 设置高级教程完成状态并保存
    public void SetAdvancedFlagAndSave(bool isCompleted)
    {
        // Sets the flag in memory and saves when a slot is active. Otherwise it only warns, and
        // the flag waits for a later save.
        isAdvancedTutorialCompleted = isCompleted;
        if (currentSlot != -1)
        {
            SaveCurrentSlot();
            Debug.Log(StringTable.oti() + (isCompleted ? StringTable.otk() : StringTable.otj()));
            return;
        }
        Debug.LogWarning(StringTable.otl());
    }

    public void ClearTutorialAndSave()
    {
        // Resets only the basic tutorial flag. The advanced flag and tutorialSaveData keep their
        // values.
        isTutorialCompleted = false;

        // 如果有当前存档槽位，立即保存到对应存档
        if (currentSlot != -1)
        {
            SaveCurrentSlot();
            Debug.Log(StringTable.oow());
            return;
        }
        Debug.LogWarning(StringTable.oox());
    }

    public void SaveAfterAdvancedReset()
    {
        // Counterpart of ClearTutorialAndSave for the advanced flag; the basic flag and
        // tutorialSaveData are left alone.
        isAdvancedTutorialCompleted = false;
        if (currentSlot != -1)
        {
            SaveCurrentSlot();
            Debug.Log(StringTable.ooc());
            return;
        }
        Debug.LogWarning(StringTable.ood());
    }

    public bool AdvancedTutorialFlag()
    {
        return isAdvancedTutorialCompleted;
    }

    /// <summary>
    /// Copies one slot file into backupFolder under a name built from the slot and the current
    /// time, then trims that slot's older backups. All errors are logged and swallowed.
    /// </summary>
    public void BackupSlotToFolder(int slot)
    {
        if (!HasSaveInSlot(slot))
        {
            Debug.LogWarning(string.Format(StringTable.oqb(), slot));
            return;
        }

        try
        {
            // 原始存档路径
            string sourcePath = Path.Combine(saveFolder, string.Format(StringTable.kgr(), slot));

            // Two backups made within one step of the kqu timestamp format get the same name, and
            // File.Copy's overwrite flag lets the second replace the first.
            string timestamp = DateTime.Now.ToString(StringTable.kqu());
            string backupFileName = string.Format(StringTable.oqc(), slot, timestamp);
            string backupPath = Path.Combine(backupFolder, backupFileName);

            // 复制存档文件
            File.Copy(sourcePath, backupPath, true);
            // Pruning runs only after the copy succeeded. A failed copy jumps straight to the
            // catch below.
            Debug.Log(string.Format(StringTable.oqd(), slot, backupFileName));

            // 删除旧备份（保持最大备份数量）
            PruneOldBackups(slot);
        }
        catch (Exception ex)
        {
            Debug.LogError(string.Format(StringTable.oqe(), slot, ex.Message));
        }
    }

    /// <summary>
    /// Counts slots for which ConvertSlotFormat returns true. That includes files that already had
    /// the header, so the count is not the number of rewritten files.
    /// </summary>
    public int EncryptAllSlots()
    {
        Debug.Log(StringTable.owl());
        int count = 0;
        for (int slot = 0; slot < MAX_SAVE_SLOTS; slot++)
        {
            if (HasSaveInSlot(slot) && ConvertSlotFormat(slot))
            {
                count++;
            }
        }
        Debug.Log(string.Format(StringTable.owm(), count));
        return count;
    }

    /// <summary>
    /// Merges loaded decorate entries into MenuDataManager's list by id. Current entries whose id
    /// was loaded are replaced in place, keeping list order; loaded ids not in the list are
    /// appended; current entries missing from the save stay unchanged. Duplicate loaded ids keep
    /// their first occurrence. Example: current ids [1,2,3], loaded [2,4,2] gives [1, loaded 2, 3,
    /// 4]. Every merged entry passes through ClampLevelOne.
    /// </summary>
    private void ProcessDecorateDataLoad(List<DecorateData> newDecorateList)
    {
        if (newDecorateList == null)
        {
            Debug.LogWarning(StringTable.omp());
            return;
        }

        // 创建新装修数据的字典副本
        Dictionary<int, DecorateData> newDecorateDict = new Dictionary<int, DecorateData>();
        foreach (var newData in newDecorateList)
        {
            // Only the first entry for each id is kept; later duplicates are ignored.
            if (!newDecorateDict.ContainsKey(newData.id))
            {
                newDecorateDict[newData.id] = newData;
            }
        }

        // 部分刷新：只刷新列表中已存在的装修数据
        for (int i = 0; i < MenuDataManager.Instance.decorateDataList.Count; i++)
        {
            DecorateData currentDecorateData = MenuDataManager.Instance.decorateDataList[i];
            if (newDecorateDict.ContainsKey(currentDecorateData.id))
            {
                DecorateData preservedData = newDecorateDict[currentDecorateData.id];
                preservedData.ClampLevelOne();

                // 替换列表中的数据
                MenuDataManager.Instance.decorateDataList[i] = preservedData;

                // 从字典中移除已处理的数据
                newDecorateDict.Remove(currentDecorateData.id);
            }
        }

        // 如果新列表中还有剩余的项目（当前列表中不存在的），添加到列表中
        foreach (var remainingData in newDecorateDict.Values)
        {
            remainingData.ClampLevelOne();
            MenuDataManager.Instance.decorateDataList.Add(remainingData);
        }

        Debug.Log(string.Format(StringTable.omq(), MenuDataManager.Instance.decorateDataList.Count));
    }

    /// <summary>
    /// Merges saved drop flags into MenuDataManager.monsterDropDict, then gives every drop of every
    /// known monster an entry. Keys containing the fgm separator are composite monster-and-drop
    /// keys and are copied over, replacing existing values. A key without it is a bare monster id:
    /// its record's '|'-separated drop list becomes composite keys that take the bare key's flag.
    /// Example: bare key m with drops "a| b" true yields m+sep+a and m+sep+b, both true.
    /// </summary>
    private void ProcessMonsterDropDictLoad(Dictionary<string, bool> loadedDropDict)
    {
        if (loadedDropDict == null)
        {
            return;
        }

        foreach (KeyValuePair<string, bool> entry in loadedDropDict)
        {
            if (!entry.Key.Contains(StringTable.fgm()))
            {
                MonsterRecord record = MonsterDataLookup.Get(entry.Key);
                // Records whose drop string equals hls are skipped. A missing record makes the
                // null-conditional give null, which passes this test and is then stopped by
                // IsNullOrEmpty.
                if (record?.GetDrops() != StringTable.hls())
                {
                    if (!string.IsNullOrEmpty(record?.GetDrops()))
                    {
                        foreach (string part in record.GetDrops().Split('|'))
                        {
                            if (!string.IsNullOrEmpty(part.Trim()))
                            {
                                string compositeKey = entry.Key + StringTable.fgm() + part.Trim();
                                // A composite key already present keeps its value, so values from
                                // the save or from earlier entries win over the bare key's flag.
                                if (!MenuDataManager.Instance.monsterDropDict.ContainsKey(compositeKey))
                                {
                                    MenuDataManager.Instance.monsterDropDict[compositeKey] = entry.Value;
                                }
                            }
                        }
                    }
                }
            }
            else if (MenuDataManager.Instance.monsterDropDict.ContainsKey(entry.Key))
            {
                MenuDataManager.Instance.monsterDropDict[entry.Key] = entry.Value;
            }
            else
            {
                MenuDataManager.Instance.monsterDropDict.Add(entry.Key, entry.Value);
            }
        }

        // Runs after the merge, so the false values seeded here never override loaded flags. It
        // only fills keys still missing for any record.
        List<MonsterRecord> records = MonsterDataLookup.GetAll();
        for (int i = 0; i < records.Count; i++)
        {
            if (records[i].GetDrops() != StringTable.hls())
            {
                foreach (string part in records[i].GetDrops().Split('|'))
                {
                    if (!string.IsNullOrEmpty(part.Trim()))
                    {
                        string compositeKey = records[i].GetId() + StringTable.fgm() + part.Trim();
                        if (!MenuDataManager.Instance.monsterDropDict.ContainsKey(compositeKey))
                        {
                            MenuDataManager.Instance.monsterDropDict.Add(compositeKey, false);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// 在指定存档槽位开始新游戏（直接设置currentSlot）
    /// </summary>
    /// <param name="slot">存档槽位索引</param>
    public void StartGameInSlot(int slot)
    {
        // Does not check whether the slot already has a file. InitializeNewGame resets the game
        // data, and SaveCurrentSlot then overwrites the slot, with the previous file moved to the
        // backup path by the swap.
        currentSlot = slot;
        isTutorialCompleted = false;
        isAdvancedTutorialCompleted = false;
        MainController.Instance.gameDataMng.InitializeNewGame();
        if (RedDotManager.Instance != null)
        {
            RedDotManager.Instance.ResetAllRedDots();
        }
        SaveCurrentSlot();
        Debug.Log(string.Format(StringTable.orc(), currentSlot));
    }

    public void LoadSlotIntoSceneChecked(int slot)
    {
        // Loads a slot in three phases: read and deserialize (main file, then backup), tear down
        // the current scene objects, then restore managers and spawn objects. Every early return
        // happens in the read phase before anything is destroyed, so a failed load leaves the
        // scene and currentSlot as they were.
        if (!HasSaveInSlot(slot))
        {
            Debug.LogError(string.Format(StringTable.oyj(), slot));
            return;
        }

        string path = Path.Combine(saveFolder, string.Format(StringTable.kgr(), slot));
        string bakPath = path + StringTable.kqv();
        GameSaveData saveData = null;

        JsonSerializerSettings settings = new JsonSerializerSettings()
        {
            TypeNameHandling = TypeNameHandling.Auto,
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            PreserveReferencesHandling = PreserveReferencesHandling.None,
            ContractResolver = new SaveContractResolver()
        };

        if (!File.Exists(path))
        {
            Debug.Log(string.Format(StringTable.oyj(), slot));
            return;
        }

        // 首先尝试加载主存档文件
        try
        {
            // 读取并尝试解密文件
            string json;
            if (CryptoVault.FileHasVersionHeader(path))
            {
                // 如果文件已加密，先解密
                json = CryptoVault.DecryptString(File.ReadAllBytes(path));
                Debug.Log(string.Format(StringTable.oyk(), slot));
            }
            else
            {
                // 如果文件未加密（向后兼容旧存档）
                json = File.ReadAllText(path);
                Debug.Log(string.Format(StringTable.oyl(), slot));
            }
            saveData = JsonConvert.DeserializeObject<GameSaveData>(json, settings);

            // Unlike ReadGameSaveFile, a missing townSaveData also counts as failure. Throwing
            // sends it into the backup branch.
            if (saveData == null || saveData.townSaveData == null)
            {
                throw new Exception(StringTable.oym());
            }
        }
        catch (Exception ex)
        {
            Debug.LogError(StringTable.oyn() + ex.Message);

            // 主存档加载失败，尝试加载备份文件
            if (File.Exists(bakPath))
            {
                try
                {
                    // 读取并尝试解密备份文件
                    string json;
                    if (CryptoVault.FileHasVersionHeader(bakPath))
                    {
                        // 如果文件已加密，先解密
                        json = CryptoVault.DecryptString(File.ReadAllBytes(bakPath));
                        Debug.Log(string.Format(StringTable.oyo(), slot));
                    }
                    else
                    {
                        // 如果文件未加密（向后兼容旧存档）
                        json = File.ReadAllText(bakPath);
                        Debug.Log(string.Format(StringTable.oyp(), slot));
                    }
                    saveData = JsonConvert.DeserializeObject<GameSaveData>(json, settings);

                    if (saveData == null || saveData.townSaveData == null)
                    {
                        throw new Exception(StringTable.oyq());
                    }

                    Debug.LogWarning(StringTable.onh());
                }
                catch (Exception bakEx)
                {
                    Debug.LogError(StringTable.oni() + bakEx.Message);

                    // Returning here before teardown keeps the current scene intact when both
                    // files fail.
                    return;
                }
            }
            else
            {
                Debug.LogError(StringTable.onk());

                return;
            }
        }

        // 清理现有数据
        if (TownMng.Instance.altar.GetComponent<AltarController>().hero1 != null)
        {
            // Heroes are taken off the altar through AltarController before any hero object is
            // destroyed.
            TownMng.Instance.altar.GetComponent<AltarController>().TakeHeroOffAltar(TownMng.Instance.altar.GetComponent<AltarController>().hero1);
        }
        if (TownMng.Instance.altar.GetComponent<AltarController>().hero2 != null)
        {
            TownMng.Instance.altar.GetComponent<AltarController>().TakeHeroOffAltar(TownMng.Instance.altar.GetComponent<AltarController>().hero2);
        }
        // These loops run backwards so that RemoveAt does not shift indices not yet visited. Each
        // building's resident ids are resolved through TownMng's object cache, and those heroes
        // are removed from heros and destroyed together with the building.
        for (int i = TownMng.Instance.buildings.Count - 1; i >= 0; i--)
        {
            GameObject building = TownMng.Instance.buildings[i];
            for (int j = building.GetComponent<BuildingController>().buildingUnit.residents.Count - 1; j >= 0; j--)
            {
                string heroId = building.GetComponent<BuildingController>().buildingUnit.residents[j];
                building.GetComponent<BuildingController>().buildingUnit.residents.RemoveAt(j);
                GameObject hero = TownMng.Instance.GetCachedObject(heroId);
                TownMng.Instance.heros.Remove(hero);
                Destroy(hero);
            }
            building.GetComponent<BuildingController>().buildingUnit.residents.RemoveAll(r => r == null);
            building.GetComponent<BuildingController>().buildingUnit.herosInBuilding.RemoveAll(r => r == null);
            TownMng.Instance.buildings.RemoveAt(i);
            Destroy(building);
        }
        // Only heroes still waiting to register are destroyed by this loop. Residents went with
        // their buildings above.
        for (int i = TownMng.Instance.heros.Count - 1; i >= 0; i--)
        {
            GameObject hero = TownMng.Instance.heros[i];
            if (hero.GetComponent<HeroManager>().heroUnit.isWaitToRegister)
            {
                TownMng.Instance.heros.RemoveAt(i);
                Destroy(hero);
            }
        }
        for (int i = TownMng.Instance.monsters.Count - 1; i >= 0; i--)
        {
            GameObject monster = TownMng.Instance.monsters[i];
            TownMng.Instance.monsters.RemoveAt(i);
            Destroy(monster);
        }
        for (int i = TownMng.Instance.eggs.Count - 1; i >= 0; i--)
        {
            GameObject egg = TownMng.Instance.eggs[i];
            TownMng.Instance.eggs.RemoveAt(i);
            Destroy(egg);
        }
        for (int i = TownMng.Instance.items.Count - 1; i >= 0; i--)
        {
            GameObject item = TownMng.Instance.items[i];
            TownMng.Instance.items.RemoveAt(i);
            Destroy(item);
        }
        // Building portraits in the UI are destroyed too, so the buildings spawned below start
        // without them.
        for (int i = UIController.Instance.pnBuildingPortraitList.Count - 1; i >= 0; i--)
        {
            GameObject item = UIController.Instance.pnBuildingPortraitList[i];
            UIController.Instance.pnBuildingPortraitList.RemoveAt(i);
            Destroy(item);
        }
        for (int i = TownMng.Instance.tombs.Count - 1; i >= 0; i--)
        {
            GameObject item = TownMng.Instance.tombs[i];
            TownMng.Instance.tombs.RemoveAt(i);
            Destroy(item);
        }
        // Unity's Destroy takes effect at the end of the frame, so objects destroyed above still
        // compare non-null now. These calls only purge entries that were already destroyed before
        // this load.
        TownMng.Instance.heros.RemoveAll(h => h == null);
        TownMng.Instance.buildings.RemoveAll(b => b == null);
        TownMng.Instance.monsters.RemoveAll(m => m == null);
        TownMng.Instance.eggs.RemoveAll(e => e == null);
        TownMng.Instance.tombs.RemoveAll(t => t == null);

        // 恢复数据
        TownMng.Instance.HonorCount = saveData.townSaveData.honor;
        TownMng.Instance.CoinCount = saveData.townSaveData.coin;
        TownMng.Instance.GemCount = saveData.townSaveData.gem;
        TownMng.Instance.HotPoints = saveData.townSaveData.hot;
        TownMng.Instance.HotLevel = saveData.townSaveData.hot_level;
        TownMng.Instance.hot_cycle = saveData.townSaveData.hot_cycle;
        TownMng.Instance.town_level = saveData.townSaveData.town_level;
        // Buffs are copied into the existing list instead of replacing it, so code that holds a
        // reference to townBuffs sees the loaded contents.
        TownMng.Instance.townBuffs.Clear();
        if (saveData.townSaveData.townBuffs != null)
        {
            foreach (var buff in saveData.townSaveData.townBuffs)
            {
                TownMng.Instance.townBuffs.Add(buff);
            }
        }
        TownMng.Instance.IsAutoSpawnActive = saveData.townSaveData.IsAutoSpawnActive;
        TownMng.Instance.boss_time_max = saveData.townSaveData.boss_time_max;
        TownMng.Instance.boss_time_remain = saveData.townSaveData.boss_time_remain;
        if (saveData.townSaveData != null)
        {
            MenuDataManager.Instance.isAutoBoss = saveData.townSaveData.isAutoBoss;
        }

        // Defense mode is never resumed. A save made in Defense mode comes back as Normal with the
        // boss timer and hot points at zero, and auto-generation is always off after a load
        // whatever was saved.
        TownMng.Instance.isDefenseAutoGenerate = false;
        TownMng.Instance.game_mode = saveData.townSaveData.game_mode;
        if (TownMng.Instance.game_mode == WaveType.Defense)
        {
            TownMng.Instance.game_mode = WaveType.Normal;
            TownMng.Instance.isDefenseAutoGenerate = false;
            TownMng.Instance.boss_time_remain = 0f;
            TownMng.Instance.HotPoints = 0f;
        }

        // The boss timer continues only when time remains after the Defense reset above.
        if (TownMng.Instance.boss_time_remain > 0f)
        {
            UIController.Instance.uISceneTop.GetComponent<UISceneTop>().ContinueBossTime();
        }

        MenuDataManager.Instance.pnDecorateData = saveData.pnDecorateData;
        MenuDataManager.Instance.genMonsterData = saveData.genMonsterData;
        // 检查并确保自动生成配置中有足够的怪物槽位
        if (saveData.autoGenMonsterData.slot_monster_id.Count < MenuDataManager.Instance.autoGenMonsterData.slot_monster_id.Count)
        {
            // 如果旧存档中的怪物数量小于当前需要的数量，补充缺失的槽位数据
            for (int i = saveData.autoGenMonsterData.slot_monster_id.Count; i < MenuDataManager.Instance.autoGenMonsterData.slot_monster_id.Count; i++)
            {
                // Pads older saves up to the current slot count. For example, a save with 3
                // entries and a current config of 5 adds keys 3 and 4 with the default from
                // GetString114. Keys are indices, so the loaded keys must be 0..Count-1 or Add
                // throws on a duplicate.
                saveData.autoGenMonsterData.slot_monster_id.Add(i, StringTable.GetString114()); // 添加默认值
            }
        }
        MenuDataManager.Instance.autoGenMonsterData = saveData.autoGenMonsterData;
        // Runs after the assignment above so the monster panel's toggle reflects the loaded
        // auto-generation data.
        UIController.Instance.pnMonster.GetComponent<PnMonster>().SyncAutoToggle();
        ProcessMonsterDropDictLoad(saveData.monsterDropDict);
        // 恢复图鉴数据（保留quality和is_unlock属性）
        foreach (var loadedData in saveData.codexDataDict.Values)
        {
            // Only codex entries MenuDataManager already knows are updated, and only their quality
            // and is_unlock. Saved entries for unknown ids are ignored.
            CodexData getdata = MenuDataManager.Instance.GetCodex(loadedData.hero_id);
            if (getdata != null)
            {
                getdata.quality = loadedData.quality;
                getdata.is_unlock = loadedData.is_unlock;
            }
        }

        // 恢复背包数据
        if (saveData.inventoryDataDict != null)
        {
            // The inventory dictionary is replaced by reference and the panel refreshed. When it
            // is null, the current inventory stays and an error is logged.
            MenuDataManager.Instance.inventoryDataDict = saveData.inventoryDataDict;
            // 刷新背包UI
            UIController.Instance.pnInventory?.GetComponent<PnInventory>()?.RefreshPanelState();
        }
        else
        {
            Debug.LogError(StringTable.oyr());
        }
        // 恢复装修吧数据（兼容旧存档）
        if (saveData.bar_data != null)
        {
            // A null bar_data becomes a new empty DecorateBarData, so the resident restore further
            // down can read it.
            MenuDataManager.Instance.bar_data = saveData.bar_data;
        }
        else
        {
            // 如果旧存档没有这个数据，创建一个新的空数据
            MenuDataManager.Instance.bar_data = new DecorateBarData();
        }

        // The game clock and the altar are restored before any unit is spawned, so spawned objects
        // see the loaded time.
        GameTime.CurrentTime = saveData.gameTime;
        TownMng.Instance.altar.GetComponent<AltarController>().init(saveData.altar.altarUnit);

        // 恢复限时活动数据
        if (MainController.Instance.activityEventManager != null)
        {
            // The saved activity data is passed to the manager as it is, null included.
            MainController.Instance.activityEventManager.LoadFromSaveData(saveData.activityEventData);
            Debug.Log(StringTable.oys());
        }
        else
        {
            Debug.LogWarning(StringTable.oyt());
        }

        // 恢复队伍数据
        MainController.Instance.teamManager.teams = saveData.teams;
        // Teams, team count and friendships are assigned by reference from the loaded data.
        MainController.Instance.teamManager.teamNum = saveData.townSaveData.teamNum;
        MainController.Instance.friendshipMng.friendships = saveData.friends;

        // 恢复英雄伪随机数据
        if (MainController.Instance.heroPseudoRandomManager != null)
        {
            // Missing and empty lists both reach LoadSaveData as null, so both are handled the
            // same way by the manager.
            if (saveData.heroPseudoRandomDataList != null && saveData.heroPseudoRandomDataList.Count > 0)
            {
                MainController.Instance.heroPseudoRandomManager.LoadSaveData(saveData.heroPseudoRandomDataList);
            }
            else
            {
                // 旧版本存档没有伪随机数据
                Debug.LogWarning(StringTable.oyu());
                MainController.Instance.heroPseudoRandomManager.LoadSaveData(null);
            }
        }

        // Tombs are spawned from their saved gold, position and hero unit.
        foreach (var tomb in saveData.tombs)
        {
            TownMng.Instance.SpawnTomb(tomb.gold, tomb.position.ToUnityVector(), tomb.heroUnit);
        }
        Debug.Log(string.Format(StringTable.oyv(), slot));
        foreach (var save in saveData.houses)
        {
            BuildingUnit buildingUnit = save.buildingUnit;
            // Buildings are spawned before eggs, because egg building links are resolved with
            // GetBuildingByGuid below. Each house is parented under the scene child found by
            // StringAt1018, and ReRegisterUnit binds the saved guid to the new object.
            GameObject house = TownMng.Instance.SpawnBuilding(buildingUnit.id.ToString(), buildingUnit.build_pos, false);
            house.transform.parent = MainController.Instance.GameScene.transform.Find(StringTable.StringAt1018());
            house.GetComponent<BuildingController>().SetBuildingUnit(buildingUnit);
            TownMng.Instance.ReRegisterUnit(house, buildingUnit.guid);
            house.GetComponent<BuildingController>().RefreshSprite(false);
        }
        foreach (var save in saveData.heroes)
        {
            // Heroes are spawned by id at the saved position with the saved quality and
            // registration state, and then receive the saved unit.
            GameObject hero = TownMng.Instance.SpawnHero(save.heroUnit.id.ToString(), save.position.ToUnityVector(), save.heroUnit.quality, true, save.heroUnit.isWaitToRegister);

            // Only registered heroes get their saved buildingGuid back; heroes still waiting to
            // register get null.
            if (!save.heroUnit.isWaitToRegister)
            {
                // 已建造：恢复配置
                hero.GetComponent<HeroManager>().heroUnit.buildingGuid = save.heroUnit.buildingGuid;
            }
            else
            {
                // 未建造：本来就是空
                hero.GetComponent<HeroManager>().heroUnit.buildingGuid = null;
            }
            hero.GetComponent<HeroManager>().SetHeroUnit(save.heroUnit);
            TownMng.Instance.ReRegisterUnit(hero, save.heroUnit.guid);

            // Each restored buff is reattached to the hero's unit with SetRestoring(true) around
            // AttachUnit. ToList copies the entries first, so the loop does not enumerate the
            // dictionary itself while buffs attach.
            foreach (var kvp in hero.GetComponent<HeroManager>().heroUnit.activeBuffs.ToList())
            {
                kvp.Value.SetRestoring(true);
                kvp.Value.AttachUnit(hero.GetComponent<HeroManager>().heroUnit);
                kvp.Value.SetRestoring(false);
            }
        }
        foreach (var save in saveData.eggs)
        {
            // Eggs spawn at an offset of (0, 15, -5) from the altar and are moved to their saved
            // position only after the unit is set and the guid registered.
            GameObject egg = FriendshipMng.Instance.SpawnEggFromUnit(save.eggUnit, TownMng.Instance.altar.transform.position + new Vector3(0f, 15f, -5f));
            egg.GetComponent<EggManager>().InitEggUnit(save.eggUnit);
            TownMng.Instance.ReRegisterUnit(egg, save.eggUnit.guid);
            egg.transform.position = save.position.ToUnityVector();
            if (save.eggUnit.building_guid != null)
            {
                // The egg's building link is restored through the saved building guid, looked up
                // among the buildings spawned above.
                egg.GetComponent<EggManager>().AddBuilding(TownMng.Instance.GetBuildingByGuid(save.eggUnit.building_guid), true);
            }
        }
        // 清理建筑中无效的居住者引用
        int cleanedCount = 0;
        // After heroes and eggs exist, each building drops resident ids that are empty or match
        // neither a hero nor an egg. When any were removed, that building's portrait rebuilds its
        // resident frames.
        foreach (var building in TownMng.Instance.buildings)
        {
            if (building == null) continue;

            BuildingController buildingController = building.GetComponent<BuildingController>();
            if (buildingController == null || buildingController.buildingUnit == null) continue;

            int removedFromBuilding = 0;

            // 清理居住者列表
            for (int i = buildingController.buildingUnit.residents.Count - 1; i >= 0; i--)
            {
                string residentId = buildingController.buildingUnit.residents[i];

                // 如果居住者ID为空，从列表中移除
                if (string.IsNullOrEmpty(residentId))
                {
                    buildingController.buildingUnit.residents.RemoveAt(i);
                    removedFromBuilding++;
                    Debug.LogWarning(StringTable.StringAt808() + building.name + StringTable.oyw());
                    continue;
                }

                // 如果英雄和蛋都不存在，从居住者列表中移除
                if (TownMng.Instance.GetHeroById(residentId) == null && TownMng.Instance.FindEgg2(residentId) == null)
                {
                    buildingController.buildingUnit.residents.RemoveAt(i);
                    removedFromBuilding++;
                    Debug.LogWarning(StringTable.StringAt808() + building.name
                             + StringTable.oyx() + residentId + StringTable.oyy());
                }
            }

            // 如果有移除操作，更新建筑状态
            if (removedFromBuilding > 0)
            {
                cleanedCount += removedFromBuilding;

                // 更新建筑的UI状态（比如拆卸按钮是否可用）
                var portrait = UIController.Instance.GetPortraitByBuilding(buildingController);
                if (portrait != null)
                {
                    portrait.RebuildResidentFrames();
                }
            }
        }

        if (cleanedCount > 0)
        {
            Debug.Log(string.Format(StringTable.oyz(), cleanedCount));
        }
        // When the save holds no monsters, this only logs and no monster is spawned.
        if (saveData.monsters.Count == 0)
        {
            Debug.Log(StringTable.oza());
        }
        else
        {
            foreach (var monster in saveData.monsters)
            {
                // Each monster is spawned at its saved level, initialised, restored from its save
                // record, and re-registered under its saved guid.
                GameObject monsterObject = TownMng.Instance.SpawnMonster(monster.monsterUnit.id.ToString(), monster.monsterUnit.level);
                monsterObject.GetComponent<MonsterManager>().InitializeMonster(monster.monsterUnit.level);
                monsterObject.GetComponent<MonsterManager>().RestoreFromSave(monster);
                TownMng.Instance.ReRegisterUnit(monsterObject, monster.monsterUnit.guid);

                // Monsters flagged isDenfenseGeneral are destroyed right after restoring, in line
                // with Defense mode not being resumed.
                if (monsterObject.GetComponent<MonsterManager>().monsterUnit.isDenfenseGeneral)
                {
                    monsterObject.GetComponent<MonsterManager>().DestroySelf();
                }
                else
                {
                    // A monster with the CachedString3105 id is also stored in
                    // TownMng.goblinThief.
                    if (monsterObject.GetComponent<MonsterManager>().monsterUnit.id == StringTable.CachedString3105())
                    {
                        TownMng.Instance.goblinThief = monsterObject;
                    }
                    // A dead monster with that special id only plays the cmy animation and has
                    // layers 8 and 9 excluded from its collider, and it stays in the scene. Any
                    // other dead monster plays it and, in the callback, excludes those layers,
                    // drops rewards and destroys itself.
                    if (monster.monsterUnit.isDead)
                    {
                        if (monsterObject.GetComponent<MonsterManager>().monsterUnit.id == StringTable.CachedString3105())
                        {
                            monsterObject.GetComponent<CapsuleCollider>().excludeLayers = (1 << 8) | (1 << 9);
                            monsterObject.GetComponent<MonsterManager>().AnimatorHelp.play(StringTable.cmy());
                        }
                        else
                        {
                            monsterObject.GetComponent<MonsterManager>().AnimatorHelp.play(StringTable.cmy(), () =>
                            {
                                monsterObject.GetComponent<CapsuleCollider>().excludeLayers = (1 << 8) | (1 << 9);
                                monsterObject.GetComponent<MonsterManager>().DropRewards();
                                UnityEngine.Object.Destroy(monsterObject.GetComponent<MonsterManager>().gameObject);
                            }, true);
                        }
                    }
                    if (monsterObject.GetComponent<MonsterManager>().monsterUnit.activeBuffs.Count > 0)
                    {
                        // Buff reattachment uses the same SetRestoring pattern as heroes, on a
                        // copied list of entries.
                        foreach (var kvp in monsterObject.GetComponent<MonsterManager>().monsterUnit.activeBuffs.ToList())
                        {
                            kvp.Value.SetRestoring(true);
                            kvp.Value.AttachUnit(monsterObject.GetComponent<MonsterManager>().monsterUnit);
                            kvp.Value.SetRestoring(false);
                        }
                    }
                    // A monster saved below y = -10 is lifted to 15 above the altar's height,
                    // keeping its x and z.
                    if (monsterObject.transform.position.y < -10f)
                    {
                        monsterObject.transform.position = new Vector3(monsterObject.transform.position.x, TownMng.Instance.altar.transform.position.y + 15f, monsterObject.transform.position.z);
                    }
                }
            }
        }
        foreach (var heroicSpirit in saveData.heroicSpirits)
        {
            // Heroic spirits are spawned from their saved unit and position, with the saved
            // heroicSpirit_time.
            TownMng.Instance.SpawnHeroFromUnit(heroicSpirit.heroicSpiritUnit, heroicSpirit.position.ToUnityVector(), heroicSpirit.heroicSpiritUnit.heroicSpirit_time);
        }
        foreach (var item in saveData.items)
        {
            // Items are spawned from their saved id, quantity, position and linked monster and
            // decoration ids.
            TownMng.Instance.SpawnItem(item.itemID, item.Quantity, item.position, item.monster_id, item.decorateId);
        }
        // Unlock states and conditions are assigned by reference from the loaded data.
        TownMng.Instance.MonsterUnlockStates = saveData.monsterCanBeUnlockDict;
        UnlockConditionMng.Instance.unlockCondition.monsterUnlockDataList = saveData.monsterUnlockConditions;
        // Decorations are merged first, then the decorate bars are reset, and only then are
        // entries with is_build rebuilt. Building before the merge would use stale data.
        ProcessDecorateDataLoad(saveData.decorateDataList);
        UIController.Instance.pnDecorate.GetComponent<PnDecorate>().ResetBars();
        foreach (var decorateData in MenuDataManager.Instance.decorateDataList)
        {
            if (decorateData.is_build)
            {
                MainController.Instance.buildController.BuildDecorate(decorateData);
            }
        }
        // 恢复装修吧的居住者
        if (MenuDataManager.Instance.bar_data != null && MenuDataManager.Instance.bar_data.residents != null)
        {
            // Bar residents are matched to heroes spawned above. Empty ids are skipped, and ids
            // with no hero only produce a warning.
            foreach (var heroId in MenuDataManager.Instance.bar_data.residents)
            {
                if (!string.IsNullOrEmpty(heroId))
                {
                    HeroManager heroManager = TownMng.Instance.GetHeroById(heroId);
                    if (heroManager != null)
                    {
                        heroManager.RestoreInBar();
                        Debug.Log(StringTable.ozb() + heroId + StringTable.ozc());
                    }
                    else
                    {
                        Debug.LogWarning(StringTable.ozd() + heroId + StringTable.oze());
                    }
                }
            }
        }
        Debug.Log(StringTable.ozf());

        // Decorate controllers whose data has is_build set get OnBuilt once the bar residents have
        // been restored.
        foreach (GameObject decoratePosition in TownMng.Instance.decorates)
        {
            if (decoratePosition != null)
            {
                DecorateController decorateController = decoratePosition.GetComponent<DecorateController>();
                if (decorateController != null && decorateController.data.is_build)
                {
                    decorateController.OnBuilt();
                    Debug.Log(string.Format(StringTable.ozg(), decorateController.data.id));
                }
            }
        }

        Debug.Log(StringTable.ozh());
        // townData is replaced by reference near the end of the load.
        TownMng.Instance.townData = saveData.townSaveData.townData;

        // The settings are assigned first and then pushed into the settings UI.
        UIController.Instance.pnSetting.GetComponent<PnSetting>().settingData = saveData.settingData;
        UIController.Instance.pnSetting.GetComponent<PnSetting>().LoadSettingDataUI();

        // 加载Steam成就统计数据
        if (SteamAchievementTracker.Instance != null && saveData.steamAchievementStats != null)
        {
            // Saves without stats leave the tracker's current values in place and only log.
            SteamAchievementTracker.Instance.LoadStats(saveData.steamAchievementStats);
            Debug.Log(StringTable.ozi());
        }
        else
        {
            if (SteamAchievementTracker.Instance == null)
            {
                Debug.LogWarning(StringTable.ozj());
            }
            if (saveData.steamAchievementStats == null)
            {
                Debug.Log(StringTable.ozk());
            }
        }
        // 恢复教程状态
        isTutorialCompleted = saveData.townSaveData.isTutorialCompleted;
        // The tutorial flags come from townSaveData. Missing fields in older saves deserialize to
        // false.
        isAdvancedTutorialCompleted = saveData.townSaveData.isAdvancedTutorialCompleted; // 加载高级教程完成状态
        Debug.Log(StringTable.ozl() + (isTutorialCompleted ? StringTable.otk() : StringTable.otj()));
        // 恢复详细教程状态
        this.tutorialSaveData = saveData.townSaveData.tutorialSaveData;
        Debug.Log(string.Format(StringTable.ozm(), isTutorialCompleted, isAdvancedTutorialCompleted));

        // 同时记录详细的教程步骤信息
        if (this.tutorialSaveData != null)
        {
            Debug.Log(string.Format(StringTable.ozn(), this.tutorialSaveData.step, this.tutorialSaveData.pointType, this.tutorialSaveData.dialogueIndex));
        }

        // currentSlot changes only here, after every restore step, so later saves target the slot
        // that was loaded.
        currentSlot = slot;
        Debug.Log(string.Format(StringTable.ozo(), currentSlot));
        // 刷新红点状态
        if (RedDotManager.Instance != null)
        {
            // Red dot caches are refreshed last, from the restored data.
            RedDotManager.Instance.RefreshRedDotCaches();
        }
    }

    /// <summary>
    /// Summary of one slot built by GetAllSlotInfos and BuildSlotInfoChecked. When HasData is
    /// false, only SlotIndex and IsCurrentSlot carry values.
    /// </summary>
    public class SlotInfo
    {
        public int SlotIndex;
        public bool HasData;
        public int HotLevel;
        public int HotCycle;
        public long Honor;
        public long Coin;
        public int Gem;
        /// <summary>
        /// Play time from gameTime divided by GameTimeScale and twice by 60.
        /// </summary>
        public float PlayTime;
        public int HouseCount;
        public int ResidentCount;
        /// <summary>
        /// Write time of the main slot file. It stays DateTime.MinValue when the read failed before
        /// it was set.
        /// </summary>
        public DateTime LastWriteTime;
        /// <summary>
        /// Compared against currentSlot when the info is built; it does not follow later changes.
        /// </summary>
        public bool IsCurrentSlot;
    }

    /// <summary>
    /// One file in backupFolder as listed by ListBackupFileInfos, which sorts these by
    /// CreationTime, newest first.
    /// </summary>
    public class BackupFileInfo
    {
        public string FilePath;
        public string FileName;
        public DateTime CreationTime;
        public long FileSize;
    }

    /// <summary>
    /// Makes Json.NET work only with instance fields, public or private, and no properties. It
    /// skips any field whose type derives from UnityEngine.Object, which GameObject and Component
    /// do.
    /// </summary>
    public class SaveContractResolver : DefaultContractResolver
    {
        protected override List<MemberInfo> GetSerializableMembers(Type objectType)
        {
            // Type.GetFields with NonPublic returns private fields declared on the type itself but
            // not private fields of base classes, so those are not serialized.
            return objectType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Cast<MemberInfo>().ToList();
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            JsonProperty property = base.CreateProperty(member, memberSerialization);
            // 不序列化Unity对象引用
            if (typeof(UnityEngine.Object).IsAssignableFrom(property.PropertyType) || typeof(Component).IsAssignableFrom(property.PropertyType) || typeof(GameObject).IsAssignableFrom(property.PropertyType))
            {
                // Scene-object references are left out of the JSON. The loader therefore spawns
                // and re-registers objects instead of restoring such references.
                property.ShouldSerialize = instance => false;
            }
            return property;
        }
    }
}
