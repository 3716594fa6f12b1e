/*
 * Unity component holding a file path field and a list of ConditionResultEntry rules.
 */
using System.Collections.Generic;
using UnityEngine;

public class ConditionResultLoader : MonoBehaviour
{
    public string excelFilePath; // Excel 文件路径
    public List<ConditionResultEntry> conditionResultEntries; // 存储加载后的规则
            
}
