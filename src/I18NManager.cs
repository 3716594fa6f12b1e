// Rich-text colour tags used in the altar's blessing messages (closed by "</color>").
public static class I18NManager
{
    public const string Color_White = "<color=#FFFFFF>";
}
