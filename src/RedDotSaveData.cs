/*
 * Serializable container that holds the list of red dot records for saving.
 */
using System.Collections.Generic;
[System.Serializable]
public class RedDotSaveData
{
    public List<RedDotData> redDotDataList;
}
