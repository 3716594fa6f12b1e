using CSVTool;

// A row of CurrencyTable: the item id, the kind of resource it is (the TownMng spend/grant switches compare it),
// its name key, icon path and price.
public class CurrencyEntry : CsvRow
{
    public string GetId() => Cell("id");
    public string GetTypeKey() => GetId();
    public string GetConsumeType() => GetId();
    public string GetKind() => GetId();
    public string GetCurrencyId() => GetId();
    public string GetOwnerId() => GetId();
    public string GetTypes() => GetId();

    public string GetResType() => Cell("type");
    public string GetCode() => GetResType();
    public string GetKey() => GetResType();
    public string GetIndex() => GetResType();
    public string GetCategory() => GetResType();
    public string GetValueMethod() => GetResType();
    public string GetTownDataType() => GetResType();

    public string GetName() => Cell("name");
    public string item_name => GetName();
    public string item_type => GetResType();

    public string GetIconPath() => Cell("icon");
    public string item_icon => GetIconPath();
    public string image_path => GetIconPath();
    public string itemSpritePath => GetIconPath();

    public string GetPrice() => Cell("price");
}
