using CSVTool;

// A decoration of BuildDataTable: coin cost, tablet cost, materials ("|" item ids and counts), prefab paths, sprite
// and name key.
public class BuildDefinition : CsvRow
{
    public string GetName() => Cell("name");
    public string GetNameKey() => GetName();
    public string decorate_name => GetName();
    public string GetCoinCost() => Cell("coin");
    public string GetTabletCost() => Cell("tablet");
    public string GetMaterials() => Cell("materials");
    public string GetMaterialCounts() => Cell("material_counts");
    public string GetPrefabPath() => Cell("prefab");
    public string GetBlueprintPrefabPath() => Cell("blueprint");
    public string GetSpritePath() => Cell("sprite");
    public string decorate_icon => GetSpritePath();
}
