/*
 * Exercises the CryptoVault encryption helpers and a SaveManager found in the scene, logging each
 * result to the Unity console. RunAllTests calls five checks in a fixed order. A check signals
 * failure by throwing, which skips the remaining checks, and the single catch reports the error
 * with its stack trace. Each check builds its own input, and no state is kept between runs apart
 * from the two inspector flags.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// 存档加密功能测试类 - 验证加密系统是否正常工作
/// </summary>
public class SaveEncryptionTest : MonoBehaviour
{
    [Header("测试设置")]
    [SerializeField] private bool autoRunTests = false;
    [SerializeField] private bool detailedLogs = true;
    
    void Start()
    {
        if (autoRunTests)
        {
            RunAllTests();
        }
    }
    
    [ContextMenu("运行所有测试")]
    public void RunAllTests()
    {
        Debug.Log("开始存档加密功能测试...");
        
        // Because failures are exceptions, the first failing check ends the run, and the success
        // line below is never logged.
        try
        {
            // 测试1: 基本加密解密
            TestBasicEncryption();
            
            // 测试2: 文件格式检测
            ValidateFileFormat();
            
            // 测试3: 数据完整性验证
            TestIntegrityBitFlip();
            
            // 测试4: 性能测试
            BenchmarkEncodingLimits();
            
            // 测试5: SaveManager集成测试
            TestSaveManagerIntegration();
            
            Debug.Log("✓ 所有加密功能测试通过！");
        }
        catch (Exception ex)
        {
            Debug.LogError($"✗ 加密功能测试失败: {ex.Message}");
            Debug.LogError(ex.StackTrace);
        }
    }
    
    [ContextMenu("测试基本加密解密")]
    public void TestBasicEncryption()
    {
        Debug.Log("正在测试基本加密解密功能...");
        
        // This is a verbatim string, so its embedded line breaks are part of the data and must
        // survive the round trip exactly.
        string testData = @"Level,1,0,1,1,2,0,system.Boolean
01,True,01,True,5
02,True,02,False,3
03,True,03,True,4";
        
        // 加密数据
        byte[] encryptedData = CryptoVault.EncryptString(testData);
        
        // Compares a character count with an encrypted byte count, so the two numbers are in
        // different units.
        Debug.Log($"原始数据长度: {testData.Length}");
        Debug.Log($"加密后长度: {encryptedData.Length}");
        
        // 解密数据
        string decryptedData = CryptoVault.DecryptString(encryptedData);
        
        // 验证
        if (testData == decryptedData)
        {
            Debug.Log("✓ 基本加密解密功能正常");
        }
        else
        {
            // String equality here is ordinal, so any differing character, including a changed
            // line ending, lands here and aborts RunAllTests.
            throw new Exception("加密解密结果与原始数据不匹配");
        }
    }
    
    [ContextMenu("测试文件格式检测")]
    public void ValidateFileFormat()
    {
        Debug.Log("正在测试文件格式检测功能...");
        
        string plainCsvData = @"Level,1,0,1,1,2,0,system.Boolean
01,True,01,True,5";
        
        // 加密数据
        byte[] encryptedData = CryptoVault.EncryptString(plainCsvData);
        // The plain UTF-8 bytes of the same text give the negative case, so the header check must
        // tell the two buffers apart.
        byte[] plainBytes = Encoding.UTF8.GetBytes(plainCsvData);
        
        // 测试加密格式检测
        if (CryptoVault.HasMagicHeader(encryptedData))
        {
            Debug.Log("✓ 正确检测到加密格式");
        }
        else
        {
            throw new Exception("未能检测到加密格式");
        }
        
        // 测试明文格式检测
        if (!CryptoVault.HasMagicHeader(plainBytes))
        {
            Debug.Log("✓ 正确检测到明文格式");
        }
        else
        {
            throw new Exception("错误地将明文识别为加密格式");
        }
    }
    
    [ContextMenu("测试数据完整性")]
    public void TestIntegrityBitFlip()
    {
        Debug.Log("正在测试数据完整性验证...");
        
        // Non-ASCII text makes multi-byte UTF-8 characters pass through encryption as well.
        string testData = "这是一个测试数据";
        byte[] encryptedData = CryptoVault.EncryptString(testData);
        
        // 复制加密数据并修改最后一个字节
        byte[] corruptedData = new byte[encryptedData.Length];
        Array.Copy(encryptedData, corruptedData, encryptedData.Length);
        // XOR with 0xFF inverts every bit of the final byte, so 0x3A becomes 0xC5 and the byte is
        // sure to differ.
        corruptedData[corruptedData.Length - 1] ^= 0xFF; // 翻转所有位
        
        // 尝试解密损坏的数据
        try
        {
            string result = CryptoVault.DecryptString(corruptedData);
            // If decryption returns normally, this throw is caught just below. Its message lacks
            // the expected text, so it is rethrown as an integrity error.
            throw new Exception("损坏的数据解密应该失败");
        }
        catch (Exception ex)
        {
            // The check passes only when the message contains this substring, so rewording
            // CryptoVault's error would make it fail.
            if (ex.Message.Contains("校验失败"))
            {
                Debug.Log("✓ 数据完整性验证功能正常");
            }
            else
            {
                throw new Exception($"数据完整性验证异常: {ex.Message}");
            }
        }
    }
    
    [ContextMenu("测试性能")]
    public void BenchmarkEncodingLimits()
    {
        Debug.Log("正在测试加密性能...");
        
        // 生成大量测试数据
        string largeData = GenerateLargeCsvData();
        
        // DateTime.Now differences give a coarse wall-clock time that includes any first-call
        // cost.
        DateTime startTime = DateTime.Now;
        
        // 测试加密性能
        byte[] encrypted = CryptoVault.EncryptString(largeData);
        TimeSpan encryptTime = DateTime.Now - startTime;
        
        // 测试解密性能
        startTime = DateTime.Now;
        CryptoVault.DecryptString(encrypted);
        TimeSpan decryptTime = DateTime.Now - startTime;
        
        Debug.Log($"数据大小: {largeData.Length} 字符");
        Debug.Log($"加密时间: {encryptTime.TotalMilliseconds}ms");
        Debug.Log($"解密时间: {decryptTime.TotalMilliseconds}ms");
        // Divides encrypted bytes by input characters, so 3000 bytes from 2500 characters logs
        // 1.20.
        Debug.Log($"压缩比: {(float)encrypted.Length / largeData.Length:F2}");
        
        // 性能基准检查
        if (encryptTime.TotalMilliseconds <= 100 && decryptTime.TotalMilliseconds <= 100)
        {
            // Both timings must be at most 100 ms. Exceeding either one only logs a warning, so
            // slow results never fail the suite.
            Debug.Log("✓ 加密性能测试通过");
        }
        else
        {
            Debug.LogWarning("⚠ 加密性能可能需要优化");
        }
    }
    
    [ContextMenu("测试SaveManager集成")]
    public void TestSaveManagerIntegration()
    {
        Debug.Log("正在测试SaveManager集成...");
        
        SaveManager saveManager = FindObjectOfType<SaveManager>();
        if (saveManager == null)
        {
            Debug.LogWarning("未找到SaveManager实例，跳过集成测试");
            // A missing SaveManager counts as a skip, not a failure, so RunAllTests can still
            // report success.
            return;
        }
        
        // 测试读取存档槽位数据
        bool[] progress = saveManager.GetSlotHasSaveFlags();
        // Joins the flags as text, for example "[True, False, True]".
        Debug.Log($"成功加载进度数据: [{string.Join(", ", progress)}]");
        
        // This line is reached whenever the call above returns without throwing, because the flag
        // values are not checked.
        Debug.Log("✓ SaveManager集成测试通过");
    }
    
    [ContextMenu("升级现有存档到加密格式")]
    public void UpgradeSaveToEncrypted()
    {
        // RunAllTests never calls this method, so it runs only when chosen from the context menu.
        SaveManager saveManager = FindObjectOfType<SaveManager>();
        if (saveManager == null)
        {
            // Unlike the integration test, a missing SaveManager is logged here as an error.
            Debug.LogError("未找到SaveManager实例，无法升级存档");
            return;
        }
        
        Debug.Log("开始升级现有存档到加密格式...");
        int validSlots = saveManager.EncryptAllSlots();
        Debug.Log(string.Format("存档升级完成，有效存档数: {0}", validSlots));
    }
    
    /// <summary>
    /// 生成大量CSV测试数据
    /// </summary>
    private string GenerateLargeCsvData()
    {
        // Builds seven header rows, fifty five-row blocks and four trailing rows, 261 lines in
        // total.
        StringBuilder csv = new StringBuilder();
        
        // CSV头部
        csv.AppendLine("Level,1,0,1,1,2,0,system.Boolean");
        csv.AppendLine("communicationLevelCompleted,True,01,True,1,2,0,system.Boolean");
        csv.AppendLine("assistantTalk,True,02,True,1,2,0,system.Boolean");
        csv.AppendLine("levelIndex,5,03,9,1,2,0,system.Int32");
        csv.AppendLine("currentGuide,1,04,1,1,2,0,system.Int32");
        csv.AppendLine("currentDialog,1,05,1,1,2,0,system.Int32");
        csv.AppendLine("bonustime,0,06,0,1,2,0,system.Int32");
        
        // 生成大量关卡数据（模拟50个关卡）
        for (int i = 0; i < 50; i++)
        {
            csv.AppendLine("levelRecord,True,00,True,1,2,0,system.Boolean");
            csv.AppendLine(string.Format("levelNumber,{0},01,{0},1,2,0,system.Int32", i));
            // Random.Range with int arguments excludes the upper bound. Stars fall in 1..9 and
            // positions in -10..9, so the output differs between runs.
            csv.AppendLine(string.Format("levelStars,{0},02,{0},1,2,0,system.Int32", UnityEngine.Random.Range(1, 10)));
            csv.AppendLine(string.Format("levelPosition,{0},03,{1},1,2,0,system.Int32", UnityEngine.Random.Range(-10, 10), UnityEngine.Random.Range(-10, 10)));
            // Only the last block, where i is 49, gets the True marker.
            csv.AppendLine(i < 49 ? "levelEnd,False,04,False,1,2,0,system.Boolean" : "levelEnd,True,04,True,1,2,0,system.Boolean");
        }
        
        // 添加其他系统数据
        csv.AppendLine("guideAll,254,ff,250,1,0,0,system.Int32");
        csv.AppendLine("doGuide1,False,1,False,1,0,0,system.Boolean");
        csv.AppendLine("doGuide2,True,2,True,1,0,0,system.Boolean");
        csv.AppendLine("doGuide3,True,3,True,1,0,0,system.Boolean");
        
        // AppendLine uses Environment.NewLine, so the text and its length depend on the platform.
        return csv.ToString();
    }
}
