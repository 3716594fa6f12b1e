using System.Collections.Generic;

// 存档版本迁移评估结果
public class MigrationResult
{
    public bool kdu;            // 是否兼容
    public bool kdv;            // 是否需要迁移
    public List<string> kdw;    // 迁移经过的版本
    public string kdx;          // 错误信息
    public List<string> InvalidVersions;

    public bool isCompatible => kdu;
    public bool IsSuccess => kdu;
    public bool requiresMigration => kdv;
    public bool NeedsMigration => kdv;
    public string errorMessage => kdx;
    public string Message => kdx;
}
