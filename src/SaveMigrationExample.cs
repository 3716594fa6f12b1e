/*
 * Checks a save file's version against the running application version and migrates the file when
 * a plan says so. It also provides editor menu actions that log how version planning behaves.
 * TryMigrateSaveFile reads the version from the file's JSON content and asks
 * SaveMigrationManager.PlanVersionMigration for a plan. It calls BackupAndMigrateFile only when
 * that plan succeeds and needs migration. Three filename readers try a regex on the file name
 * first and fall back to the same content reader. Each method catches its own exceptions and turns
 * them into log output plus a false or fallback return value.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Strings;
using UnityEngine;

public class SaveMigrationExample : MonoBehaviour
{
    [ContextMenu("测试存档迁移")]
    public void RunMigrationCasesSetOne()
    {
        // Each call pairs a save version with a current version and only logs the resulting plan;
        // nothing is read from disk or migrated.
        TestNewVersionDetection(StringTable.kmy(), StringTable.kmz());
        TestNewVersionDetection(StringTable.kna(), StringTable.knb());
        TestNewVersionDetection(StringTable.knc(), StringTable.knd());
        TestNewVersionDetection(StringTable.kne(), StringTable.knf());
    }

    /// <summary>
    /// 检查并迁移单个存档文件
    /// </summary>
    /// <param name="filePath">存档文件路径</param>
    /// <returns>是否执行了迁移</returns>
    public bool TryMigrateSaveFile(string filePath)
    {
        // Returns true only when a migration ran and succeeded. A failed plan, a failed migration,
        // an exception and an already-current save all return false, so false alone does not tell
        // an error from a no-op.
        try
        {
            File.ReadAllText(filePath);
            // The version comes from the file's JSON content, not its name. If that lookup fails,
            // the StringTable.kog() fallback is what gets planned against.
            string fileVersion = ExtractVersionFromFileContent(filePath);
            string currentVersion = Application.version;

            Debug.Log(StringTable.knh() + fileVersion + StringTable.kni() + currentVersion);

            MigrationResult checkResult = SaveMigrationManager.PlanVersionMigration(fileVersion, currentVersion);

            // IsSuccess is checked before NeedsMigration, so an unsuccessful plan never reaches
            // the backup-and-migrate step even if it also flags migration.
            if (!checkResult.IsSuccess)
            {
                ReportError(checkResult.Message);
                return false;
            }

            if (checkResult.NeedsMigration)
            {
                Debug.Log(StringTable.knj());
                ReportProgress(StringTable.knk());

                // 执行迁移
                if (!SaveMigrationManager.BackupAndMigrateFile(filePath, fileVersion, currentVersion))
                {
                    ReportError(StringTable.knl());
                    return false;
                }

                Debug.Log(StringTable.knm());
                ReportSuccess(StringTable.knn());
                // OnMigrationComplete runs on both the migrated path and the already-current path,
                // but on no error path.
                OnMigrationComplete(filePath);
                return true;
            }

            Debug.Log(StringTable.kno());
            OnMigrationComplete(filePath);
            return false;
        }
        catch (Exception ex)
        {
            // Exceptions from reading or planning end here; they are logged and reported, and the
            // method returns false instead of rethrowing.
            Debug.LogError(StringTable.knp() + ex.Message);
            ReportError(StringTable.knq());
            return false;
        }
    }

    /// <summary>
    /// 测试版本检测逻辑
    /// </summary>
    /// <param name="saveVersion">存档版本</param>
    /// <param name="currentVersion">当前版本</param>
    private void TestNewVersionDetection(string saveVersion, string currentVersion)
    {
        var result = SaveMigrationManager.PlanVersionMigration(saveVersion, currentVersion);
        Debug.Log(StringTable.knt() + saveVersion + StringTable.bxw() + currentVersion + StringTable.kfu() + string.Format(StringTable.knu(), result.IsSuccess, result.NeedsMigration) + StringTable.knv() + result.Message);
        // InvalidVersions is printed only when it is non-null and non-empty. Its entries are
        // joined with the same StringTable.bxw() separator used between the two versions above.
        if (result.InvalidVersions != null && result.InvalidVersions.Count > 0)
        {
            Debug.Log(StringTable.kit() + string.Join(StringTable.bxw(), result.InvalidVersions));
        }
    }

    private void ReportError(string message)
    {
        Debug.LogError(StringTable.knw() + message);
    }

    private void ReportProgress(string message)
    {
        Debug.Log(StringTable.knx() + message);
    }

    /// <summary>
    /// 从文件名中解析版本号，解析失败时读取文件内容
    /// </summary>
    /// <param name="filePath">存档文件路径</param>
    /// <returns>版本号</returns>
    public string ReadVersionFromFileName(string filePath)
    {
        try
        {
            string fileName = Path.GetFileName(filePath);
            Debug.Log(StringTable.kny() + fileName);

            // Group 1 of the StringTable.knz() pattern is taken as the version. If the pattern has
            // no first capture group, a successful match yields an empty string as the version.
            Match match = new Regex(StringTable.knz()).Match(fileName);
            if (match.Success)
            {
                string version = match.Groups[1].Value;
                Debug.Log(StringTable.koa() + fileName + StringTable.kob() + version);
                return version;
            }

            Debug.LogWarning(StringTable.koc() + fileName + StringTable.kod());
            Debug.Log(StringTable.koe());
            // On no match the version is read from the JSON content instead, and that reader has
            // its own catch and fallback.
            return ExtractVersionFromFileContent(filePath);
        }
        catch (Exception ex)
        {
            Debug.LogError(StringTable.kof() + ex.Message);
            // Uses the same StringTable.kog() fallback as the content reader, so callers see one
            // fallback value whichever step failed.
            return StringTable.kog();
        }
    }

    [ContextMenu("测试存档迁移")]
    public void RunMigrationCasesSetTwo()
    {
        TestNewVersionDetection(StringTable.koh(), StringTable.koi());
        TestNewVersionDetection(StringTable.koj(), StringTable.kok());
        TestNewVersionDetection(StringTable.kol(), StringTable.kom());
        TestNewVersionDetection(StringTable.kon(), StringTable.koo());
    }

    /// <summary>
    /// 从存档文件的JSON内容中提取版本号
    /// </summary>
    /// <param name="filePath">存档文件路径</param>
    /// <returns>存档文件中的版本号</returns>
    private string ExtractVersionFromFileContent(string filePath)
    {
        try
        {
            Debug.Log(StringTable.kop() + Path.GetFileName(filePath));

            // 使用SaveMigrationManager的方法来读取解密内容
            string decryptedContent = SaveMigrationManager.ReadFileTextOrDecoded(filePath);

            if (!string.IsNullOrEmpty(decryptedContent))
            {
                // JObject.Parse throws when the text is not a JSON object, which lands in the
                // catch below. A missing key gives null through ?. and is treated like an empty
                // value.
                string version = JObject.Parse(decryptedContent)[StringTable.kid()]?.ToString();
                if (!string.IsNullOrEmpty(version))
                {
                    Debug.Log(StringTable.koq() + version);
                    return version;
                }
                Debug.LogWarning(StringTable.kor());
            }

            // Reached both for empty content and for a missing or empty version key; the second
            // case logs both warnings.
            Debug.LogWarning(StringTable.kos());
            // Every failure path returns StringTable.kog() rather than null, so callers always get
            // a string.
            return StringTable.kog();
        }
        catch (Exception ex)
        {
            Debug.LogError(StringTable.kot() + ex.Message);
            return StringTable.kog();
        }
    }

    private void ReportSuccess(string message)
    {
        Debug.Log(StringTable.kou() + message);
    }

    [ContextMenu("测试存档迁移")]
    public void RunMigrationCasesSetThree()
    {
        // StringTable.kio() is the current version in three of the four cases, and the third case
        // compares it with itself.
        TestNewVersionDetection(StringTable.kin(), StringTable.kio());
        TestNewVersionDetection(StringTable.kov(), StringTable.kio());
        TestNewVersionDetection(StringTable.kio(), StringTable.kio());
        TestNewVersionDetection(StringTable.kin(), StringTable.kow());
    }

    public string ExtractVersionFromName(string filePath)
    {
        try
        {
            // Same flow as ReadVersionFromFileName, with pattern StringTable.koy(). The catch
            // returns StringTable.kpf(), but the no-match path still yields the content reader's
            // StringTable.kog() when content lookup fails.
            string fileName = Path.GetFileName(filePath);
            Debug.Log(StringTable.kox() + fileName);

            Match match = new Regex(StringTable.koy()).Match(fileName);
            if (match.Success)
            {
                string version = match.Groups[1].Value;
                Debug.Log(StringTable.koz() + fileName + StringTable.kpa() + version);
                return version;
            }

            Debug.LogWarning(StringTable.kpb() + fileName + StringTable.kpc());
            Debug.Log(StringTable.kpd());
            return ExtractVersionFromFileContent(filePath);
        }
        catch (Exception ex)
        {
            Debug.LogError(StringTable.kpe() + ex.Message);
            return StringTable.kpf();
        }
    }

    public string ExtractVersionFromPath(string filePath)
    {
        try
        {
            // Same flow again, with pattern StringTable.kpt() and catch fallback
            // StringTable.kqa(); a content-lookup failure on the no-match path still yields
            // StringTable.kog().
            string fileName = Path.GetFileName(filePath);
            Debug.Log(StringTable.kps() + fileName);

            Match match = new Regex(StringTable.kpt()).Match(fileName);
            if (match.Success)
            {
                string version = match.Groups[1].Value;
                Debug.Log(StringTable.kpu() + fileName + StringTable.kpv() + version);
                return version;
            }

            Debug.LogWarning(StringTable.kpw() + fileName + StringTable.kpx());
            Debug.Log(StringTable.kpy());
            return ExtractVersionFromFileContent(filePath);
        }
        catch (Exception ex)
        {
            Debug.LogError(StringTable.kpz() + ex.Message);
            return StringTable.kqa();
        }
    }

    [ContextMenu("调试版本检测")]
    public void CheckDebugSaveFiles()
    {
        // 设置测试存档文件夹路径
        string directoryPath = Path.Combine(Application.persistentDataPath, StringTable.kkt());
        Debug.Log(StringTable.krg() + directoryPath);
        
        // 检查文件夹是否存在
        if (Directory.Exists(directoryPath))
        {
            // GetFiles with a search pattern looks only in the top folder, not in subfolders.
            string[] files = Directory.GetFiles(directoryPath, StringTable.krh());
            Debug.Log(string.Format(StringTable.kri(), files.Length));
            
            foreach (string filePath in files)
            {
                string fileName = Path.GetFileName(filePath);
                Debug.Log(StringTable.krj() + fileName);
                
                // 测试文件名版本检测
                string fileNameVersion = ReadVersionFromFileName(filePath);
                // Only the filename reader is exercised here; files are neither planned nor
                // migrated.
                Debug.Log(StringTable.krk() + fileNameVersion);
            }
        }
        else
        {
            // A missing folder is only logged; it is not created.
            Debug.LogError(StringTable.krl() + directoryPath);
        }
    }

    [ContextMenu("测试存档迁移")]
    public void RunMigrationCasesSetFour()
    {
        // Logs four more save-version and current-version plans through TestNewVersionDetection,
        // without touching any file.
        TestNewVersionDetection(StringTable.krr(), StringTable.krs());
        TestNewVersionDetection(StringTable.krt(), StringTable.kru());
        TestNewVersionDetection(StringTable.krv(), StringTable.krw());
        TestNewVersionDetection(StringTable.krx(), StringTable.kry());
    }

    [ContextMenu("测试存档迁移")]
    public void RunMigrationCasesSetFive()
    {
        // Logs another four planning cases; like the other sets, it only writes to the log.
        TestNewVersionDetection(StringTable.krz(), StringTable.ksa());
        TestNewVersionDetection(StringTable.ksb(), StringTable.ksc());
        TestNewVersionDetection(StringTable.ksd(), StringTable.kse());
        TestNewVersionDetection(StringTable.ksf(), StringTable.ksg());
    }

    private void OnMigrationComplete(string filePath)
    {
        // Only logs the file name; no state is updated after a migration or a no-op.
        Debug.Log(StringTable.ksh() + Path.GetFileName(filePath));
    }
}
