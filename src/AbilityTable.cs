/*
 * Loads the decoration level rows from Data/AbilityTable and looks one up by its key; GetAll hands
 * back every loaded row.
 */
using System.Collections.Generic;
using CSVTool;

// The decorations' levels, keyed "decorateId_lv" (StringTable.fux).
public static class AbilityTable
{
    private static readonly CsvTable<AbilityRecord> table = new CsvTable<AbilityRecord>("Data/AbilityTable");

    public static void Load() => table.Load();

    public static AbilityRecord Get(string key) => table.Get(key);
    public static List<AbilityRecord> GetAll() => table.Rows;
}
