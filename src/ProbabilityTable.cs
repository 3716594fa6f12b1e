using System.Collections.Generic;
using CSVTool;

// The recruit pools: for each pool (AltarLevelTable recruit_group) the hero qualities it gives and their weights.
public static class ProbabilityTable
{
    private static readonly CsvTable<ProbabilityEntry> table = new CsvTable<ProbabilityEntry>("Data/ProbabilityTable");

    public static List<ProbabilityEntry> GetAll() => table.Rows;
}
