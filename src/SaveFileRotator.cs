/*
 * Renames the old save files UserFile.csv, UserFile1.csv and UserFile2.csv to UserFile_0.sav
 * through UserFile_2.sav in the given directory. File.Move leaves their contents as they are. The
 * migration is skipped entirely once any of the .sav slot files exists. HasSaveFiles reports
 * whether any of the old files is still present.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// 存档文件迁移工具
/// </summary>
public static class SaveFileRotator
{
    /// <summary>
    /// 将明文存档文件转换为加密格式
    /// </summary>
    /// <param name="saveDirectory">存档目录</param>
    public static void RotateBackupFiles(string saveDirectory)
    {
        if (!Directory.Exists(saveDirectory))
        {
            Debug.Log("存档目录不存在");
            return;
        }
        
        Debug.Log("开始执行存档文件加密迁移...");
        
        // 检查是否已经迁移
        bool alreadyMigrated = false;
        // Checks slot names 0 to 2; finding any one of them, for example only UserFile_1.sav,
        // counts as already migrated, and nothing is moved.
        for (int i = 0; i < 3; i++)
        {
            string encryptedPath = Path.Combine(saveDirectory, $"UserFile_{i}.sav");
            if (File.Exists(encryptedPath))
            {
                alreadyMigrated = true;
                break;
            }
        }
        
        if (alreadyMigrated)
        {
            Debug.Log("检测到已有加密文件，迁移可能已完成");
            return;
        }
        
        // 执行迁移
        int migratedCount = 0;
        // The position in this array sets the target slot: UserFile.csv goes to slot 0,
        // UserFile1.csv to 1 and UserFile2.csv to 2.
        string[] plainFiles = { "UserFile.csv", "UserFile1.csv", "UserFile2.csv" };
        
        for (int i = 0; i < plainFiles.Length; i++)
        {
            string plainPath = Path.Combine(saveDirectory, plainFiles[i]);
            string encryptedPath = Path.Combine(saveDirectory, $"UserFile_{i}.sav");
            
            if (File.Exists(plainPath))
            {
                // A failed move is logged and the loop carries on with the next file, so one
                // failure does not stop the others; migratedCount counts only successful moves.
                try
                {
                    // 重命名文件
                    File.Move(plainPath, encryptedPath);
                    migratedCount++;
                    Debug.Log($"成功迁移: {plainFiles[i]} → UserFile_{i}.sav");
                }
                catch (Exception ex)
                {
                    Debug.LogError($"迁移 {plainFiles[i]} 时出错: {ex.Message}");
                }
            }
        }
        
        if (migratedCount > 0)
        {
            Debug.Log($"存档迁移完成，共迁移 {migratedCount} 个文件");
        }
        else
        {
            Debug.Log("没有找到需要迁移的文件");
        }
    }
    
    /// <summary>
    /// 检查是否存在明文存档文件
    /// </summary>
    /// <param name="saveDirectory">存档目录</param>
    /// <returns>是否存在明文存档文件</returns>
    public static bool HasSaveFiles(string saveDirectory)
    {
        if (!Directory.Exists(saveDirectory))
            return false;
            
        // 检查是否存在明文文件
        string[] plainFiles = { "UserFile.csv", "UserFile1.csv", "UserFile2.csv" };
        
        // Returns true at the first old file found; a missing directory has already returned
        // false.
        foreach (string plainFile in plainFiles)
        {
            if (File.Exists(Path.Combine(saveDirectory, plainFile)))
            {
                return true;
            }
        }
        
        return false;
    }
}
