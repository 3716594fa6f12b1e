/*
 * Outcome of checking a save's version: whether it is compatible, whether migration is needed and
 * through which versions, plus an error text and any invalid versions. The extra properties only
 * alias those fields.
 */
using System.Collections.Generic;

// 存档版本迁移评估结果
public class MigrationResult
{
    public bool Compatible;            // 是否兼容
    public bool MigrationNeeded;            // 是否需要迁移
    public List<string> MigrationPath;    // 迁移经过的版本
    public string Error;          // 错误信息
    public List<string> InvalidVersions;

    public bool isCompatible => Compatible;
    public bool IsSuccess => Compatible;
    public bool requiresMigration => MigrationNeeded;
    public bool NeedsMigration => MigrationNeeded;
    public string errorMessage => Error;
    public string Message => Error;
}
