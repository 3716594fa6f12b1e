/*
 * Stores a level and a counter, and reads LevelTable capacity for the row one below the current
 * level, so level 1 reads row "0".
 */
using System;

[Serializable]
public class PnDecorateData
{
    public int lv;
    public int c_tablet;
    public int PreviousLevelValue
    {
        get
        {
            return int.Parse(LevelTable.Get((lv - 1).ToString()).GetCapacity());
        }
    }
    public int now => PreviousLevelValue;

    public void ResetProgress()
    {
        lv = 1;
        c_tablet = 0;
    }

    public void AdvanceLevel()
    {
        lv += 1;
    }
}
