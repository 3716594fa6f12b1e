using System.Collections.Generic;
using CSVTool;

// Monster stats by monster and level, keyed "monsterId|level" (MonsterUnit reads the level off the key's end).
public static class MonsterDataSource
{
    private static readonly CsvTable<MonsterData> table = new CsvTable<MonsterData>("Data/MonsterDataSource");

    public static void Load() => table.Load();

    public static List<MonsterData> GetAll() => table.Rows;
}
