/*
 * Finds slot save files under the persistent data folder, moves up to three fixed archive files
 * aside as backups, and migrates each slot file whose stored game version needs migrating to
 * Application.version. MigrationRoutine drives the flow. CreateBackup runs once, then each file
 * goes through NeedsMigration, which reads its version with ReadSaveVersion and asks
 * SaveMigrationManager.PlanVersionMigration; the migration itself is done by
 * SaveMigrationManager.BackupAndMigrateFile. The routine yields a frame after each file. When at
 * least one file migrated, NotifyMigrationComplete asks the scene's SaveManager to reload the slot
 * with the newest write time. In the code here, the coroutine is started only through
 * BeginMigration or BeginMigrationDeferred, and both require an active GameObject.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json.Linq;
using Strings;

public class SaveMigrationBootstrap : MonoBehaviour
{
    [Header("迁移设置")]
    [Tooltip("是否在启动时自动执行迁移")]
    public bool autoMigrateOnStart = true;
    
    /// <summary>
    /// Combined with Application.persistentDataPath by both MigrationRoutine and
    /// RefreshSaveManager, so it must be a relative path.
    /// </summary>
    [Tooltip("存档文件目录路径（相对于persistentDataPath）")]
    public string saveDirectoryPath = "Saves";
    
    [Tooltip("存档文件搜索模式")]
    public string saveFilePattern = "SaveFile*.dat";
    
    [Header("调试选项")]
    [Tooltip("是否显示详细日志")]
    public bool enableVerboseLogging = true;

    /// <summary>
    /// Gains one record per successful migration and is never cleared here, so running the routine
    /// twice keeps the earlier run's records.
    /// </summary>
    private List<MigratedSaveInfo> migratedSaves = new List<MigratedSaveInfo>();

    /// <summary>
    /// 在游戏启动时执行存档迁移
    /// </summary>
    System.Collections.IEnumerator MigrationRoutine()
    {
        yield return null; // 等待一帧确保其他系统初始化完成
        
        Debug.Log("开始检查并迁移存档文件...");
        
        string saveDirectory = Path.Combine(Application.persistentDataPath, saveDirectoryPath);
        
        // A missing directory ends the routine before CreateBackup, so neither backup nor
        // migration happens.
        if (!Directory.Exists(saveDirectory))
        {
            Debug.Log($"存档目录不存在: {saveDirectory}");
            yield break;
        }
        
        // 首先创建备份
        CreateBackup(saveDirectory);
        
        // 获取所有存档文件
        string[] saveFiles = Directory.GetFiles(saveDirectory, saveFilePattern);
        
        // CreateBackup has already run by this point, so archive files may have been moved even
        // when no slot file is found.
        if (saveFiles.Length == 0)
        {
            Debug.Log("没有找到需要迁移的存档文件");
            yield break;
        }
        
        Debug.Log($"找到 {saveFiles.Length} 个存档文件，开始检查迁移需求...");
        
        // Only exceptions increase failedCount. A false return from BackupAndMigrateFile is logged
        // only with verbose logging and counts toward neither total.
        int migratedCount = 0;
        int failedCount = 0;
        
        foreach (string filePath in saveFiles)
        {
            // The try covers a single file, so an exception on one save is logged and the loop
            // moves on to the next.
            try
            {
                if (enableVerboseLogging)
                {
                    Debug.Log($"检查存档文件: {Path.GetFileName(filePath)}");
                }
                
                Debug.Log($"处理存档文件: {filePath}");

                // 检查是否需要迁移
                if (NeedsMigration(filePath))
                {
                    // 读取原始版本
                    string originalVersion = ReadSaveVersion(filePath);
                    
                    // 从文件名提取槽位编号
                    Match match = Regex.Match(Path.GetFileName(filePath), @"SaveFile(\d+)\.dat");
                    // For example, SaveFile3.dat gives slot 3. ReadSaveVersion above reads, and
                    // may decrypt, the file a second time, and a null version returned there is
                    // passed to BackupAndMigrateFile as is.
                    int slotIndex = match.Success ? int.Parse(match.Groups[1].Value) : 0;
                    
                    // 执行迁移
                    if (SaveMigrationManager.BackupAndMigrateFile(filePath, originalVersion, Application.version))
                    {
                        migratedCount++;
                        
                        // 记录迁移信息
                        migratedSaves.Add(new MigratedSaveInfo
                        {
                            originalPath = filePath,
                            slotIndex = slotIndex,
                            originalVersion = originalVersion,
                            targetVersion = Application.version,
                            migrationTime = DateTime.Now
                        });
                        
                        if (enableVerboseLogging)
                        {
                            Debug.Log($"成功迁移存档文件: {Path.GetFileName(filePath)} ({originalVersion} → {Application.version})");
                        }
                    }
                    else
                    {
                        if (enableVerboseLogging)
                        {
                            Debug.Log($"存档文件迁移失败: {Path.GetFileName(filePath)}");
                        }
                    }
                }
                else
                {
                    if (enableVerboseLogging)
                    {
                        Debug.Log($"存档文件无需迁移: {Path.GetFileName(filePath)}");
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogError($"处理存档文件失败 {Path.GetFileName(filePath)}: {e.Message}");
                failedCount++;
            }
            
            // Yielding after every file, migrated or not, spreads the work over one file per
            // frame.
            yield return null;
        }
        
        Debug.Log($"存档迁移处理完成 - 总计: {saveFiles.Length}, 成功迁移: {migratedCount}, 处理失败: {failedCount}");
        
        // 如果有成功迁移的存档，通知游戏管理器刷新显示
        NotifyMigrationComplete(migratedCount, failedCount);
    }
    
    /// <summary>
    /// 存档迁移信息
    /// </summary>
    [Serializable]
    public class MigratedSaveInfo
    {
        /// <summary>
        /// Full path as returned by Directory.GetFiles, not only the file name.
        /// </summary>
        public string originalPath;
        /// <summary>
        /// Parsed from the digits in the file name, or 0 when the name has none.
        /// </summary>
        public int slotIndex;
        public string originalVersion;
        public string targetVersion;
        /// <summary>
        /// Set from DateTime.Now, so this is local time.
        /// </summary>
        public DateTime migrationTime;
    }
    
    /// <summary>
    /// 测试迁移功能
    /// </summary>
    [ContextMenu("测试存档迁移")]
    public void RunMigrationSelfTest()
    {
        Debug.Log("=== 开始测试存档迁移 ===");
        
        // Fixed versions are fed to the planner without touching any file; the method only logs
        // the returned MigrationResult.
        string testOldVersion = "v0.9.0.0";
        string testNewVersion = "v0.12.0.0";
        
        MigrationResult testResult = SaveMigrationManager.PlanVersionMigration(testOldVersion, testNewVersion);
        
        Debug.Log($"测试迁移: {testOldVersion} → {testNewVersion}");
        Debug.Log($"需要迁移: {testResult.Compatible}");
        Debug.Log($"有路径: {testResult.MigrationNeeded}");
        Debug.Log($"迁移路径深度: {testResult.Error}");
        // MigrationPath is checked for null and for being empty before it is joined.
        if (testResult.MigrationPath != null && testResult.MigrationPath.Count > 0)
        {
            Debug.Log($"经过的版本: {string.Join(" → ", testResult.MigrationPath)}");
        }
    }

    /// <summary>
    /// 创建存档备份
    /// </summary>
    void CreateBackup(string saveDirectory)
    {
        try
        {
            Debug.Log("开始创建存档备份...");
            
            bool backupExists = false;
            // If any of the three backup names already exists, the whole step is skipped. Backups
            // are therefore made at most once per directory and are never overwritten.
            for (int i = 0; i < 3; i++)
            {
                string backupPath = Path.Combine(saveDirectory, string.Format("archiveDataBackup_v{0}.dat", i));
                if (File.Exists(backupPath))
                {
                    backupExists = true;
                    break;
                }
            }
            
            if (backupExists)
            {
                Debug.Log("检测到已存在备份文件，跳过备份创建");
                return;
            }
            
            int backupCount = 0;
            // Each source maps to a backup by index: ArchiveData.dat becomes
            // archiveDataBackup_v0.dat, FreeArchiveData.dat becomes _v1, and SYSTEMSAVE.dat
            // becomes _v2. These names do not start with SaveFile, so the default pattern never
            // picks them up.
            string[] archiveFiles = new string[] { "ArchiveData.dat", "FreeArchiveData.dat", "SYSTEMSAVE.dat" };
            for (int i = 0; i < archiveFiles.Length; i++)
            {
                string sourcePath = Path.Combine(saveDirectory, archiveFiles[i]);
                string backupPath = Path.Combine(saveDirectory, string.Format("archiveDataBackup_v{0}.dat", i));
                if (File.Exists(sourcePath))
                {
                    // The inner try means one failed move is logged while the remaining files are
                    // still tried.
                    try
                    {
                        // File.Move renames rather than copies, so afterwards the original file
                        // name no longer exists in the directory.
                        File.Move(sourcePath, backupPath);
                        backupCount++;
                        Debug.Log(string.Format(StringTable.kgw(), archiveFiles[i], i));
                    }
                    catch (Exception e)
                    {
                        Debug.LogError(StringTable.kgx() + archiveFiles[i] + ": " + e.Message);
                    }
                }
            }
            
            if (backupCount > 0)
            {
                Debug.Log($"存档备份创建完成，共备份 {backupCount} 个文件");
            }
            else
            {
                Debug.Log("没有找到需要备份的存档文件");
            }
        }
        catch (Exception e)
        {
            // Failures outside the per-file moves are logged and swallowed, so the routine still
            // goes on to migration.
            Debug.LogError($"创建存档备份失败: {e.Message}");
        }
    }

    /// <summary>
    /// 检测存档是否需要迁移
    /// </summary>
    bool NeedsMigration(string filePath)
    {
        try
        {
            // Checks run cheapest first: the extension, then the name shape, then the file
            // content.
            string fileName = Path.GetFileName(filePath);
            
            // 检查是否为存档文件
            if (Path.GetExtension(fileName).ToLower() != ".dat")
            {
                if (enableVerboseLogging)
                {
                    Debug.Log($"跳过非存档文件: {fileName}");
                }
                return false;
            }
            
            // 检查文件名模式
            if (!fileName.StartsWith("SaveFile") || !Regex.IsMatch(fileName, @"SaveFile\d+\.dat"))
            {
                if (enableVerboseLogging)
                {
                    Debug.Log($"跳过不匹配模式的文件: {fileName}");
                }
                return false;
            }
            
            // A missing or empty gameVersion returns true, so a file that cannot be read,
            // decrypted or parsed is still sent to migration.
            string originalVersion = ReadSaveVersion(filePath);
            if (string.IsNullOrEmpty(originalVersion))
            {
                // 无法读取原始版本，可能是旧格式，尝试迁移
                Debug.LogWarning($"无法读取存档版本，尝试迁移: {fileName}");
                return true;
            }
            
            string currentVersion = Application.version;
            
            // 检查是否需要迁移
            MigrationResult migrationResult = SaveMigrationManager.PlanVersionMigration(originalVersion, currentVersion);
            
            // Both flags must be true; an incompatible plan returns false and the file is left
            // untouched.
            return migrationResult.Compatible && migrationResult.MigrationNeeded;
        }
        catch (Exception e)
        {
            // Any exception here makes the file count as not needing migration rather than as a
            // failure.
            Debug.LogError($"检测存档迁移失败: {e.Message}");
            return false;
        }
    }

    /// <summary>
    /// 读取存档文件的实际版本号
    /// </summary>
    string ReadSaveVersion(string filePath)
    {
        try
        {
            string jsonText;
            
            // Files with a version header are read as bytes and decrypted; all others are read as
            // plain JSON text.
            if (CryptoVault.FileHasVersionHeader(filePath))
            {
                byte[] encryptedData = File.ReadAllBytes(filePath);
                jsonText = CryptoVault.DecryptString(encryptedData);
            }
            else
            {
                jsonText = File.ReadAllText(filePath);
            }
            
            var saveData = JObject.Parse(jsonText);
            // A missing gameVersion key gives null through the null-conditional operator, the same
            // result as a read or parse failure in the catch below.
            return saveData["gameVersion"]?.ToString();
        }
        catch (Exception e)
        {
            Debug.LogWarning($"读取存档版本失败 {Path.GetFileName(filePath)}: {e.Message}");
            return null;
        }
    }

    /// <summary>
    /// 执行单个存档迁移
    /// </summary>
    public void ApplyMigrationToFile(string filePath)
    {
        try
        {
            // 读取原始版本
            string originalVersion = ReadSaveVersion(filePath);
            // Unlike the routine, this path replaces an unreadable version with v0.9.0.0. It also
            // migrates without calling NeedsMigration or the planner.
            if (string.IsNullOrEmpty(originalVersion))
            {
                originalVersion = "v0.9.0.0"; // 使用已知的最低支持版本
            }
            
            // 执行迁移
            bool migrationSuccess = SaveMigrationManager.BackupAndMigrateFile(filePath, originalVersion, Application.version);
            
            if (migrationSuccess)
            {
                Debug.Log($"成功迁移存档文件: {Path.GetFileName(filePath)}");
            }
            else
            {
                Debug.LogError($"迁移存档文件失败: {Path.GetFileName(filePath)}");
            }
        }
        catch (Exception e)
        {
            Debug.LogError($"迁移存档文件异常 {Path.GetFileName(filePath)}: {e.Message}");
        }
    }

    /// <summary>
    /// 通知游戏存档已迁移
    /// </summary>
    void NotifyMigrationComplete(int migratedCount, int failedCount)
    {
        // A reload is requested only when something migrated; failures on their own produce only a
        // warning.
        if (migratedCount > 0)
        {
            Debug.Log($"存档迁移完成，已迁移 {migratedCount} 个文件，开始刷新SaveManager缓存...");
            
            RefreshSaveManager();
        }
        else
        {
            Debug.Log("没有存档需要迁移");
        }
        
        if (failedCount > 0)
        {
            Debug.LogWarning($"有 {failedCount} 个存档处理失败，请检查日志");
        }
    }

    /// <summary>
    /// 让SaveManager重新加载最近写入的存档
    /// </summary>
    void RefreshSaveManager()
    {
        try
        {
            string saveDirectory = Path.Combine(Application.persistentDataPath, saveDirectoryPath);
            // The pattern here is fixed to SaveFile*.dat rather than taken from saveFilePattern.
            string[] saveFiles = Directory.GetFiles(saveDirectory, "SaveFile*.dat");
            
            if (saveFiles.Length == 0)
            {
                Debug.Log(StringTable.khd());
                return;
            }
            
            string latestFile = null;
            DateTime latestWriteTime = DateTime.MinValue;
            
            // Picks the newest last-write time across all slot files, not only the entries in
            // migratedSaves. The strict comparison keeps the first file found when two times are
            // equal.
            foreach (string filePath in saveFiles)
            {
                if (Path.GetExtension(filePath).ToLower() != ".dat")
                {
                    continue;
                }
                
                DateTime writeTime = File.GetLastWriteTime(filePath);
                if (writeTime > latestWriteTime)
                {
                    latestWriteTime = writeTime;
                    latestFile = filePath;
                }
            }
            
            if (latestFile != null)
            {
                string fileName = Path.GetFileName(latestFile);
                
                Match match = Regex.Match(fileName, @"SaveFile(\d+)\.dat");
                // The slot is taken from the file name as in the routine, defaulting to 0 when the
                // name has no digits.
                int slotIndex = match.Success ? int.Parse(match.Groups[1].Value) : 0;
                
                Debug.Log(string.Format(StringTable.khf(), fileName, slotIndex));
                
                // FindObjectOfType finds only an active SaveManager; if there is none, only a
                // warning is logged.
                SaveManager saveManager = FindObjectOfType<SaveManager>();
                if (saveManager != null)
                {
                    saveManager.RequestLoadRestart(slotIndex);
                }
                else
                {
                    Debug.LogWarning(StringTable.khg());
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogError($"刷新SaveManager缓存失败: {e.Message}");
        }
    }
    
    void Start()
    {
    }
    
    /// <summary>
    /// 强制执行迁移（用于手动调用）
    /// </summary>
    public void BeginMigration()
    {
        // StartCoroutine needs an active GameObject, so on an inactive one this logs an error and
        // starts nothing.
        if (!gameObject.activeInHierarchy)
        {
            Debug.LogError("SaveMigrationBootstrap GameObject is inactive, cannot start coroutine. Please move it to SplashScreenController.");
            return;
        }
        StartCoroutine(MigrationRoutine());
    }
    
    /// <summary>
    /// 手动触发迁移（用于开发调试）
    /// </summary>
    public void BeginMigrationDeferred()
    {
        // Same check and same coroutine as BeginMigration. Each call starts a new run of the
        // routine, and nothing stops two runs from overlapping.
        if (!gameObject.activeInHierarchy)
        {
            Debug.LogError("SaveMigrationBootstrap GameObject is inactive, cannot start coroutine. Please move it to SplashScreenController.");
            return;
        }
        StartCoroutine(MigrationRoutine());
    }
}
