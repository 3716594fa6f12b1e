/*
 * Reads save files that may be stored as plain JSON or in a headered encrypted form, and upgrades
 * them from one version string to another. BackupAndMigrateFile drives the flow:
 * PlanVersionMigration validates both versions and asks FindMigrationPath for a hop list built
 * from the shared _migrationMap, then the file is copied to a backup folder, read through
 * ReadFileTextOrDecoded, parsed, and passed through ApplyMigrationStep once per hop. The result is
 * written back in the same format the file had on disk. DecodeSaveBytes performs the same
 * plain-or-encrypted decision for bytes already in memory.
 */
using System.Text;
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json.Linq;
using Strings;

public class SaveMigrationManager : MonoBehaviour
{
    /// <summary>
    /// Maps each version to the single version that follows it, so a migration is a chain of
    /// one-hop lookups, and a version can have only one successor.
    /// </summary>
    private static Dictionary<string, string> _migrationMap;

    /// <summary>
    /// Runs once, before any static member is first used, so the bootstrapper is initialized before
    /// any read or migration.
    /// </summary>
    static SaveMigrationManager()
    {
        AppBootstrap.Bootstrapper.Initialize();
        _migrationMap = new Dictionary<string, string>();
    }

    /// <summary>
    /// Uses the file's header to choose between decrypting the bytes and reading the text directly.
    /// The missing-file exception is thrown inside the try, so it is wrapped like every other
    /// failure: callers always receive a new exception whose inner exception holds the cause.
    /// </summary>
    public static string ReadFileTextOrDecoded(string filePath)
    {
        try
        {
            if (!File.Exists(filePath))
            {
                throw new Exception("瀛樻。鏂囦欢涓嶅瓨鍦細" + filePath);
            }

            string json;

            if (CryptoVault.FileHasVersionHeader(filePath))
            {
                json = CryptoVault.DecryptString(File.ReadAllBytes(filePath));
                UnityEngine.Debug.Log($"[瀛樻。璇诲彇] 姝ｅ湪璇诲彇宸茬紪鐮佺殑瀛樻。鏂囦欢 (Base64): {Path.GetFileName(filePath)}");
            }
            else
            {
                json = File.ReadAllText(filePath);
                UnityEngine.Debug.Log($"[瀛樻。璇诲彇] 姝ｅ湪璇诲彇鏈紪鐮佺殑瀛樻。鏂囦欢: {Path.GetFileName(filePath)}");
            }
            
            return json;
        }
        catch (Exception ex)
        {
            UnityEngine.Debug.LogError($"[瀛樻。璇诲彇] 璇诲彇澶辫触: {Path.GetFileName(filePath)}, 閿欒: {ex.Message}");
            throw new Exception("璇诲彇瀛樻。鏂囦欢澶辫触: " + Path.GetFileName(filePath), ex);
        }
    }

    /// <summary>
    /// Requires exactly three dot-separated integers. For example, "1.2.3" gives Major 1, Minor 2
    /// and Patch 3. "1.2" fails the part count, and "1.x.3" stops at Minor, leaving Patch at zero.
    /// </summary>
    private static bool TryParseVersion(string version, out VersionInfo info)
    {
        info = default(VersionInfo);
        if (string.IsNullOrEmpty(version))
        {
            return false;
        }

        string[] parts = version.Split('.');
        if (parts.Length != 3)
        {
            return false;
        }

        return int.TryParse(parts[0], out info.Major)
            && int.TryParse(parts[1], out info.Minor)
            && int.TryParse(parts[2], out info.Patch);
    }

    /// <summary>
    /// The checks run in order: parse failure, major mismatch, equal strings, then path search. For
    /// example, "1.4.0" to "2.0.0" is rejected without any path lookup. Equality compares the raw
    /// strings, so "1.02.0" and "1.2.0" are not equal and go on to the path search.
    /// </summary>
    public static MigrationResult PlanVersionMigration(string fromVersion, string toVersion)
    {
        if (!TryParseVersion(fromVersion, out VersionInfo fromInfo) || !TryParseVersion(toVersion, out VersionInfo toInfo))
        {
            return new MigrationResult { Compatible = false, Error = StringTable.lda() };
        }

        if (fromInfo.Major != toInfo.Major)
        {
            return new MigrationResult { Compatible = false, Error = StringTable.ldb() };
        }

        if (fromVersion == toVersion)
        {
            return new MigrationResult { Compatible = true, MigrationNeeded = false, Error = StringTable.GetString114() };
        }

        List<string> path = FindMigrationPath(fromVersion, toVersion);
        if (path == null || path.Count == 0)
        {
            return new MigrationResult { Compatible = false, Error = StringTable.ldc() + fromVersion + StringTable.ldd() + toVersion };
        }

        return new MigrationResult { Compatible = true, MigrationNeeded = true, MigrationPath = path, Error = StringTable.GetString114() };
    }

    /// <summary>
    /// Follows successors from fromVersion. With entries 1.0.0→1.1.0 and 1.1.0→1.2.0, a request
    /// from 1.0.0 to 1.2.0 yields [1.1.0, 1.2.0]; the start version is excluded. A missing link
    /// returns null, and so does a cycle or chain that does not reach the target within 20 hops.
    /// </summary>
    private static List<string> FindMigrationPath(string fromVersion, string toVersion)
    {
        List<string> path = new List<string>();
        string currentVersion = fromVersion;
        int maxSteps = 20;

        for (int steps = 0; currentVersion != toVersion && steps < maxSteps; steps++)
        {
            if (!_migrationMap.TryGetValue(currentVersion, out string nextVersion))
            {
                return null;
            }

            path.Add(nextVersion);
            currentVersion = nextVersion;
        }

        return currentVersion == toVersion ? path : null;
    }

    /// <summary>
    /// Joins the two versions into a single step key, and only one key has a handler. Any other
    /// step logs a warning and returns false, which makes BackupAndMigrateFile stop before it
    /// writes anything.
    /// </summary>
    private static bool ApplyMigrationStep(JObject jsonData, string fromVersion, string toVersion)
    {
        string step = fromVersion + StringTable.kvl() + toVersion;
        if (step == StringTable.kvm())
        {
            return MigrateJsonTWCrashConsequence(jsonData);
        }

        UnityEngine.Debug.LogWarning(StringTable.kvn() + step);
        return false;
    }

    /// <summary>
    /// Fills a missing second field on each record from its flag field, true when the flag is true
    /// and false otherwise. Existing values are never overwritten, so a repeated run changes
    /// nothing more.
    /// </summary>
    private static bool MigrateJsonTWCrashConsequence(JObject jsonData)
    {
        try
        {
            UnityEngine.Debug.Log("[鐗堟湰杩佺Щ]閿熶茎纰夋嫹 閿熻緝璀ﹽON閿熶茎鐚存嫹閿熸枻鎷烽攤鐟曠载浼嶅鐚存嫹閿熸枻鎷烽攤浠ｉ攤浠ユ挱鎷烽檲绂忓村崥閿熸枻鎷?閿熶茎纰夋嫹 閿熻緝璀ﹶiften閿熸枻鎷烽攤鏂ゆ嫹閿熸枻鎷烽攤钃乶ull");

            if (jsonData.ContainsKey(StringTable.kxm()))
            {
                JObject historyList = jsonData[StringTable.kxm()] as JObject;
                if (historyList != null && historyList.ContainsKey(StringTable.kxn()))
                {
                    if (historyList[StringTable.kxn()] is JArray crashRecordsArray)
                    {
                        int migratedCount = 0;

                        // Entries that are not JSON objects are skipped without a log.
                        foreach (JToken token in crashRecordsArray)
                        {
                            if (token is JObject crashRecordTokens)
                            {
                                // Value<bool>() throws when the flag cannot be converted to bool;
                                // the catch below then turns that into a false return.
                                if (crashRecordTokens.ContainsKey(StringTable.kxo()) && crashRecordTokens[StringTable.kxo()].Value<bool>())
                                {
                                    if (!crashRecordTokens.ContainsKey(StringTable.kxp()))
                                    {
                                        crashRecordTokens[StringTable.kxp()] = true;
                                        migratedCount++;

                                        UnityEngine.Debug.Log($"[JSON缃戜箣绀抽敓瑙楃數JSON閿熸枻鎷疯殑JSON鏋簤閿熸枻鎷烽攤鏂ゆ嫝鎳掔錕KG:  {crashRecordTokens[StringTable.kxr()]}璀ﹶiften  {crashRecordTokens[StringTable.kxs()]}");
                                    }
                                }
                                else if (!crashRecordTokens.ContainsKey(StringTable.kxp()))
                                {
                                    crashRecordTokens[StringTable.kxp()] = false;
                                    UnityEngine.Debug.Log(string.Format(StringTable.kxt(), crashRecordTokens[StringTable.kxr()], crashRecordTokens[StringTable.kxs()]));
                                }
                            }
                        }

                        UnityEngine.Debug.Log($"[JSON缃戜箣璀鹊鏋?JSON閿熸枻鎷烽攤鏂ゆ嫹閿熸枻鎷烽攤鏂ゆ嫹閿熸枻鎷疯殑JSON鏋JSONQS閿熸枻鎷烽攤鏂ゆ嫝鎳掔錕閿熸枻鎷疯殑JSONJ閿熷彨纰夋嫹寰棗瀹告悜鎷烽攤鏂ゆ嫹閿?{migratedCount} 閿熸枻鎷烽攤鏂ゆ嫲閿熸枻鎷烽攤缁撳銇L閿熸枻鎷疯殑JSON");
                    }
                    else
                    {
                        UnityEngine.Debug.LogWarning(StringTable.kxv());
                    }
                }
                else
                {
                    UnityEngine.Debug.LogWarning(StringTable.kxw());
                }
            }
            else
            {
                UnityEngine.Debug.LogWarning(StringTable.kxx());
            }

            // A missing container, list key or array only produces a warning, and the step still
            // counts as successful.
            UnityEngine.Debug.Log(StringTable.kxy());
            return true;
        }
        catch (Exception err)
        {
            UnityEngine.Debug.LogError($"[JSON缃戜箣璀鹊鏋?JSON閿熸枻鎷烽攤鏂ゆ嫹閿熸枻鎷烽攤鏂ゆ嫝鎳掔錕閿熸枻鎷疯殑JSON鏋JSONQS閿熸枻鎷烽攤鏂ゆ嫝鎳掔錕閿熸枻鎷?error - {err.Message}");
            return false; 
        }
    }

    /// <summary>
    /// Planning comes first, so an incompatible or already-current version returns before the disk
    /// is touched. The backup is taken before the read, so the original content survives an
    /// overwrite. A failed step returns before writing, which leaves the file unchanged and the
    /// backup in place.
    /// </summary>
    public static bool BackupAndMigrateFile(string filePath, string fromVersion, string toVersion)
    {
        try
        {
            MigrationResult plan = PlanVersionMigration(fromVersion, toVersion);
            if (!plan.Compatible)
            {
                UnityEngine.Debug.LogError(StringTable.lbn() + plan.Error);
                return false;
            }

            if (!plan.MigrationNeeded)
            {
                UnityEngine.Debug.Log(StringTable.kno());
                return true;
            }

            string backupDirectory = Path.Combine(Path.GetDirectoryName(filePath), StringTable.lbo());
            if (!Directory.Exists(backupDirectory))
            {
                Directory.CreateDirectory(backupDirectory);
            }

            string fileName = Path.GetFileName(filePath);
            string backupFileName = string.Format(StringTable.lbp(), Path.GetFileNameWithoutExtension(fileName), DateTime.Now);
            // File.Copy does not overwrite here, so an existing backup with the same formatted
            // name throws, and the outer catch returns false.
            File.Copy(filePath, Path.Combine(backupDirectory, backupFileName));
            UnityEngine.Debug.Log(StringTable.lbq() + backupFileName);

            // A missing or unreadable file throws rather than returning empty; the outer catch
            // turns that into false.
            string content = ReadFileTextOrDecoded(filePath);
            if (string.IsNullOrEmpty(content))
            {
                UnityEngine.Debug.LogError(StringTable.lbr());
                return false;
            }

            JObject jsonData;
            try
            {
                jsonData = JObject.Parse(content);
            }
            catch (Exception parseError)
            {
                UnityEngine.Debug.LogError(StringTable.lbs() + parseError.Message);
                return false;
            }

            string currentVersion = fromVersion;
            foreach (string nextVersion in plan.MigrationPath)
            {
                UnityEngine.Debug.Log(StringTable.lbt() + currentVersion + StringTable.lbu() + nextVersion);
                if (!ApplyMigrationStep(jsonData, currentVersion, nextVersion))
                {
                    UnityEngine.Debug.LogError(StringTable.lbn() + currentVersion + StringTable.bxw() + nextVersion);
                    return false;
                }

                // The version field is set after each successful hop, so the saved JSON records
                // the last version reached, which is toVersion on success.
                jsonData[StringTable.kid()] = nextVersion;
                currentVersion = nextVersion;
            }

            string output = jsonData.ToString();
            // The header of the file on disk is checked again, so the output keeps the encrypted
            // or plain format of the input.
            if (CryptoVault.FileHasVersionHeader(filePath))
            {
                File.WriteAllBytes(filePath, CryptoVault.EncryptString(output));
                UnityEngine.Debug.Log(StringTable.lbv() + fileName);
            }
            else
            {
                File.WriteAllText(filePath, output);
                UnityEngine.Debug.Log(StringTable.lbw() + fileName);
            }

            UnityEngine.Debug.Log(StringTable.lbx() + fromVersion + StringTable.bxw() + toVersion + StringTable.lby() + fileName);
            return true;
        }
        catch (Exception ex)
        {
            UnityEngine.Debug.LogError(StringTable.lbz() + ex.Message);
            return false;
        }
    }

    /// <summary>
    /// Bytes without the magic header are treated as UTF-8 JSON. They are checked by a parse whose
    /// result is discarded, so the original text is returned unreformatted. A parse failure, or a
    /// failure in decryption, is logged and rethrown wrapped with the cause as its inner exception.
    /// </summary>
    public static string DecodeSaveBytes(byte[] saveBytes)
    {
        try
        {
            if (!CryptoVault.HasMagicHeader(saveBytes))
            {
                string rawJson = System.Text.Encoding.UTF8.GetString(saveBytes);
                try
                {
                    JObject.Parse(rawJson);
                    UnityEngine.Debug.Log("[閿熸枻鎷峰紡閿熺數IT 閿熸枻鎷穒LS鏂ゆ嫹閿熸枻鎷烽攤缁撳繀鐚存嫹閿熸枻锟角嶆?32 鐮旈敓鏂ゆ嫹閿?");
                    return rawJson;
                }
                catch
                {
                    throw new Exception("閿熸枻鎷烽攤缁炵鎷烽敓鏂ゆ嫹閿熷彨纰夋嫹寰棗瀹告悜鎷烽攤鏂ゆ嫹閿熸枻鎷烽敓鐑欓殣纰夋嫹ase64");
                }
            }

            return CryptoVault.DecryptString(saveBytes);
        }
        catch (Exception ex)
        {
            UnityEngine.Debug.LogError($"[閿熸枻鎷峰紡閿熺數IT閿熷彨纰夋嫹閿熸枻鎷烽攤鏂ゆ嫝娲圭癁 閿熼叺纰夋嫹閿熸枻鎷? {ex.Message}");
            throw new Exception("閿熸枻鎷烽攤缁炵鎷烽敓鏂ゆ嫹閿熷彨纰夋嫹寰棗瀹告悜鎷烽敓鑺傝揪鎷疯閿熸枻鎷?", ex);
        }
    }
}
