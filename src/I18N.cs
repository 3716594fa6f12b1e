// The gem-cost text handed to the general tooltip when it shows no cost row.
public static class I18N
{
    public static string c_language = "";
}
