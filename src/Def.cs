// Names shared between the code that creates an object pool and the code that returns objects to it.
public static class Def
{
    public static string UI_伤害数字 => Strings.StringTable.ukc();
}
