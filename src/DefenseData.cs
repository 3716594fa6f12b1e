/*
 * Holds defense entries as a Unity asset. LoadItems rebuilds the list from the rows returned by
 * TownFormulas.GetAll(), parsing each row's monster text and its numeric fields. The lookup
 * methods scan that list for the first entry whose id matches, so the list must be filled first,
 * either by LoadItems or by serialized asset data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Defense Data
[Serializable]
public class DefenseData : ScriptableObject
{
    [SerializeField]
    public List<DefenseDataItem> defenceDataItems;

    /// <summary>
    /// Scans the list in order and returns the first entry with an equal id, or null when none
    /// matches. FindEntryById, FindRecordById and FindDataItemById repeat the same scan.
    /// </summary>
    public DefenseDataItem FindItemById(string id) 
    {
        foreach (DefenseDataItem entry in defenceDataItems)
        {
            if (entry.id == id)
            {
                return entry;
            }
        }
        return null;
    }

    public DefenseDataItem FindEntryById(string id)
    {
        foreach (DefenseDataItem entry in defenceDataItems)
        {
            if (entry.id == id)
            {
                return entry;
            }
        }
        return null;
    }

    public DefenseDataItem FindRecordById(string id)
    {
        foreach (DefenseDataItem entry in defenceDataItems)
        {
            if (entry.id == id)
            {
                return entry;
            }
        }
        return null;
    }

    /// <summary>
    /// FindLevel and GetByCategory only forward to FindRecordById, so they also match on id.
    /// </summary>
    public DefenseDataItem FindLevel(string id) => FindRecordById(id);

    public DefenseDataItem GetByCategory(string id) => FindRecordById(id);

    public void LoadItems()
    {
        // Replaces the list, so calling LoadItems again drops earlier entries instead of appending
        // to them.
        defenceDataItems = new List<DefenseDataItem>();
        for (int i = 0; i < TownFormulas.GetAll().Count; i++)
        {
            DefenseDataItem item = new DefenseDataItem();
            item.id = TownFormulas.GetAll()[i].GetId();
            item.monsters = new List<DefenseMonsterData>();
            string[] monstersInfo = TownFormulas.GetAll()[i].GetMonsters().Split(new string[] { "\n" }, StringSplitOptions.None);
            for (int k = 0; k < monstersInfo.Length; k++)
            {
                // Each newline-separated line becomes one monster built from its first three comma
                // fields. For example, lines "a,b,c" and "d,e" yield one monster; the second line
                // has two fields, so it is logged and skipped.
                string[] dataStr = monstersInfo[k].Split(new string[] { "," }, StringSplitOptions.None);
                if (dataStr.Length < 3)
                {
                    Debug.LogError($"DefenseData - InitData: {i}, {k}, {dataStr.Length}, {monstersInfo[k]}");
                    continue;
                }
                item.monsters.Add(new DefenseMonsterData(dataStr[0], dataStr[1], dataStr[2]));
            }
            // These Parse calls throw on text that isn't a number, which stops the load part-way
            // through.
            item.rate = float.Parse(TownFormulas.GetAll()[i].GetRate());
            item.gen_amount = int.Parse(TownFormulas.GetAll()[i].GetAmount());
            item.duration = float.Parse(TownFormulas.GetAll()[i].GetDuration());
            item.crystal_hp = int.Parse(TownFormulas.GetAll()[i].GetCrystalHp());
            item.drop_id = TownFormulas.GetAll()[i].GetDropId();
            item.drop_count = int.Parse(TownFormulas.GetAll()[i].GetDropCount());
            defenceDataItems.Add(item);
        }
    }

    public DefenseDataItem FindDataItemById(string id) 
    {
        foreach (DefenseDataItem entry in defenceDataItems)
        {
            if (entry.id == id)
            {
                return entry;
            }
        }
        return null;
    }
}
