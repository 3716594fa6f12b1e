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
            return int.Parse(LevelTable.fot((lv - 1).ToString()).fop());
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
