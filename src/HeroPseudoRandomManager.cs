using System.Collections.Generic;
using UnityEngine;

// The altar's pseudo-random draw (on MainController, saved with the town): rows 0-3 of HeroTable each start
// at their table weight; a row drawn falls back to its base weight while every other row gains its base weight, so
// long droughts grow less likely. Returns the drawn row's id, as TownMng's plain weighted draw does.
public class HeroPseudoRandomManager : MonoBehaviour
{
    List<HeroPseudoRandomData> dataList;

    public int NextHeroIndex()
    {
        if (dataList == null)
        {
            LoadSaveData(null);
        }
        int total = 0;
        foreach (HeroPseudoRandomData data in dataList)
        {
            total += data.currentWeight;
        }
        int roll = Random.Range(0, total);
        HeroPseudoRandomData drawn = dataList[dataList.Count - 1];
        foreach (HeroPseudoRandomData data in dataList)
        {
            roll -= data.currentWeight;
            if (roll < 0)
            {
                drawn = data;
                break;
            }
        }
        foreach (HeroPseudoRandomData data in dataList)
        {
            data.currentWeight = data == drawn ? data.baseWeight : data.currentWeight + data.baseWeight;
        }
        drawn.recruitCount++;
        return int.Parse(drawn.heroId);
    }

    public int GenerateBornRarity() => NextHeroIndex();
    public int getDrawHeroRarity() => NextHeroIndex();

    public List<HeroPseudoRandomData> GetSaveData()
    {
        return dataList;
    }

    // Saved weights, or (null: a new town or an old save) every row at its table weight.
    public void LoadSaveData(List<HeroPseudoRandomData> saved)
    {
        dataList = saved;
        if (dataList != null)
        {
            return;
        }
        dataList = new List<HeroPseudoRandomData>();
        for (int i = 0; i < 4; i++)
        {
            int weight = int.Parse(HeroTable.GetRecord(i.ToString()).GetWeight());
            dataList.Add(new HeroPseudoRandomData { heroId = HeroTable.GetRecord(i.ToString()).GetId(), baseWeight = weight, currentWeight = weight });
        }
    }
}
