using System.Collections.Generic;

// LevelTable under the name PnDecorate calls it by.
public static class jg
{
    public static LevelTable.Row fot(string index) => LevelTable.Get(index);
    public static List<LevelTable.Row> fov() => LevelTable.GetAll();
}
