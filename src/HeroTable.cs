using System.Collections.Generic;
using CSVTool;

// The hero table, keyed by hero id: "0".."3" are the summoned heroes, 4..23 the heroic spirits,
// 24 a civilian, 25..30 the egg heroes (one of each pair of races, hatched from eggs).
public static class HeroTable
{
    private static readonly CsvTable<HeroCodex> table = new CsvTable<HeroCodex>("Data/HeroTable");

    public static void Load() => table.Load();

    public static HeroCodex Get(string id) => table.Get(id);
    public static HeroCodex Find(string id) => Get(id);
    public static HeroCodex GetById(string id) => Get(id);
    public static HeroCodex GetDataById(string id) => Get(id);
    public static HeroCodex GetRecord(string id) => Get(id);
    public static HeroCodex GetMyRecord(string id) => Get(id);
    public static HeroCodex GetSceneData(string id) => Get(id);

    public static Dictionary<string, HeroCodex> GetAll()
    {
        Dictionary<string, HeroCodex> all = new Dictionary<string, HeroCodex>();
        foreach (HeroCodex hero in table.Rows) all[hero.GetHeroId()] = hero;
        return all;
    }
}
