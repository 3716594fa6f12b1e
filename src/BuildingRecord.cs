using CSVTool;

// A house of BuildingDataTable. The per-level cells hold one value per building level, "|"-separated: resident
// capacity, the highest hero level it trains, the honor and coin costs of the next level, the tax it holds, stamina rate.
public class BuildingRecord : CsvRow
{
    public string GetId() => Cell("id");
    public string GetName() => Cell("name");
    public string GetBuildName() => GetName();
    public string GetPrefabAddress() => Cell("prefab");
    public string GetValue() => Cell("weight");
    public string GetPoolSize() => GetValue();
    public string GetUpgradeCapacity() => Cell("capacity");
    public string GetHonorCosts() => Cell("honor_cost");
    public string GetMaxHeroLevels() => Cell("hero_level");
    public string GetTaxCaps() => Cell("tax_cap");
    public string GetCoinCosts() => Cell("coin_cost");
    public string GetUpgradeStamina() => Cell("stamina");
    public string GetTax() => Cell("tax");
    public string GetCapacityLimit() => Cell("capacity_limit");
}
