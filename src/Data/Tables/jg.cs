using System.Collections.Generic;

// LevelTable under the name PnDecorate calls it by.
public static class jg
{
    public static LevelTable.Row fot(string index) => LevelTable.fot(index);
    public static List<LevelTable.Row> fov() => LevelTable.fov();
}
