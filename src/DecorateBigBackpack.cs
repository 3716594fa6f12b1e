/*
 * A town decoration that, while its join-egg flag is on, gives special abilities to heroes and
 * heroic spirits whose ids appear in its entry stats. Hero ids, ability ids and ability values are
 * parallel '|'-separated lists, matched by position. OnBuilt calls RemoveEffect first and then
 * adds abilities again. RecycleBuilding calls RemoveEffect before base recycling. Removal rebuilds
 * SpecialAbility objects from the same data fields that were used to add them.
 */
using Strings;
using UnityEngine;

public class DecorateBigBackpack : DecorateController
{
    /// <summary>
    /// Both accessors create big_backpack_data when it is null, so a read gives false instead of
    /// throwing, and a write is stored on the data object.
    /// </summary>
    public bool JoinEggEnabled
    {
        get
        {
            if (data.big_backpack_data == null)
            {
                data.big_backpack_data = new DecorateBigBackpackData();
            }

            return data.big_backpack_data.isJoinEgg;
        }
        set
        {
            if (data.big_backpack_data == null)
            {
                data.big_backpack_data = new DecorateBigBackpackData();
            }

            data.big_backpack_data.isJoinEgg = value;
        }
    }
    
    /// <summary>
    /// Field 1 of the entry stats. Entry i lines up with AbilityIds[i] and AbilityValues[i]: with
    /// heroes "a|b", abilities "x|y" and values "5|8", hero b gets ability y with value 8. Each
    /// read parses the stats and splits the string again.
    /// </summary>
    private string[] HeroIds
    {
        get
        {
            return data.ReadEntryStatsA()[1].Split('|');
        }
    }

    private string[] AbilityIds
    {
        get { return data.ReadEntryStatsA()[2].Split('|'); }
    }

    private string[] AbilityValues
    {
        get { return data.ReadEntryStatsA()[3].Split('|'); }
    }

    /// <summary>
    /// Field 4 is read as a percentage bonus, so "25" gives 1 + 25/100 = 1.25. An empty field logs
    /// an error and gives 1. Text that is not a number makes float.Parse throw.
    /// </summary>
    public float BackpackMultiplier
    {
        get
        {
            string extentProperty = data.ReadEntryStatsA()[4];
            if (string.IsNullOrEmpty(extentProperty))
            {
                Debug.LogError("属性数值)没有");
                return 1;
            }

            return 1 + float.Parse(extentProperty) / 100;
        }
    }
    /// <summary>
    /// This only sets the flag. Abilities change on the next OnBuilt.
    /// </summary>
    public void ActivateJoinEggMode()
    {
        JoinEggEnabled = true;
    }

    public void DisableJoinEgg()
    {
        JoinEggEnabled = false;
    }

    /// <summary>
    /// 所有英雄小技能增加
    /// </summary>
    public override void OnBuilt()
    {
        RemoveEffect();
        // RemoveEffect has already run at this point, so with the flag off the building leaves no
        // granted abilities behind.
        if (!JoinEggEnabled)
        {
            Debug.Log("装备效果不具备");
            return;
        }

        foreach (GameObject hero in TownMng.Instance.heros)
        {
            for (int i = 0; i < HeroIds.Length; i++)
            {
                // A position is skipped if its hero id is empty or if either ability list is too
                // short to reach it. Ability entries past the end of HeroIds are never used.
                if (!string.IsNullOrEmpty(HeroIds[i]) && i < AbilityIds.Length  && i < AbilityValues.Length)
                {
                    // Only this hero loop logs a config error. The heroic spirit loop below skips
                    // the same entries without logging.
                    if (string.IsNullOrEmpty(AbilityIds[i]) || string.IsNullOrEmpty(AbilityValues[i]))
                    {
                        Debug.LogError("建築數據配置有誤" + HeroIds[i] + " + " + AbilityIds[i] + " + " + AbilityValues[i] );
                        continue;
                    }
                    if (HeroIds[i] == hero.GetComponent<HeroManager>().heroUnit.id)
                    {
                        // The ability is built from the ability id, the parsed value, the building
                        // level, an empty string and the building id. RemoveEffect builds it from
                        // the same arguments.
                        hero.GetComponent<HeroManager>().AddAbility(new SpecialAbility(AbilityIds[i],float.Parse(AbilityValues[i]),data.lv,"",data.id.ToString()));
                        Debug.Log("隨機存檔" + hero.GetComponent<HeroManager>().heroUnit.id + "添加特技" + AbilityIds[i]);
                    }
                }
            }
        }
        // 转换形态
        foreach (GameObject heroicspirit in TownMng.Instance.heroicSpirits)
        {
            for (int i = 0; i < HeroIds.Length; i++)
            {
                if (!string.IsNullOrEmpty(HeroIds[i]) && i < AbilityIds.Length  && i < AbilityValues.Length )
                {
                    if (string.IsNullOrEmpty(AbilityIds[i]) || string.IsNullOrEmpty(AbilityValues[i])) continue;
                    if (HeroIds[i] == heroicspirit.GetComponent<HeroManager>().heroUnit.id)
                    { 
                        heroicspirit.GetComponent<HeroManager>().AddAbility(new SpecialAbility(AbilityIds[i],float.Parse(AbilityValues[i]),data.lv,"",data.id.ToString()));
                        Debug.Log("已变形象" + heroicspirit.GetComponent<HeroManager>().heroUnit.id + "添加特技" + AbilityIds[i]);
                    }
                }
            }
        }
        Debug.Log("給已有英雄小技能加額外的小技能增長");
    }

    #region 移除
    
    
    #endregion

    #region Other calculation methods
    public override void LoadData(DecorateData a, bool b = true)
    {
        // This only loads data. It does not add or remove abilities.
        base.LoadData(a, b);
        Debug.Log("重置");
    }
    
    public override void Update()
    {
        base.Update();
    }

    public override void OnClickDecorate()
    {
        base.OnClickDecorate();
    }
    
    public override void RecycleBuilding()
    {
        // Abilities are removed before base recycling, while data is still in place to look up ids
        // and values.
        RemoveEffect();
        base.RecycleBuilding();
    }

    public override void RemoveEffect()
    {
        // Unlike OnBuilt, this does not check JoinEggEnabled, so it always runs. It uses the same
        // matching and skip rules for heroes and heroic spirits.
        foreach (GameObject hero in TownMng.Instance.heros)
        {
            for (int i = 0; i < HeroIds.Length; i++)
            {
                if (!string.IsNullOrEmpty(HeroIds[i]) && i < AbilityIds.Length  && i < AbilityValues.Length )
                {
                    if (string.IsNullOrEmpty(AbilityIds[i]) || string.IsNullOrEmpty(AbilityValues[i])) continue;
                    if (HeroIds[i] == hero.GetComponent<HeroManager>().heroUnit.id)
                    { 
                        hero.GetComponent<HeroManager>().RemoveAbility(new SpecialAbility(AbilityIds[i],float.Parse(AbilityValues[i]),data.lv,"",data.id.ToString()));
                    }
                }
            }
        }

        foreach (GameObject heroicspirit in TownMng.Instance.heroicSpirits)
        {
            for (int i = 0; i < HeroIds.Length; i++)
            {
                if (!string.IsNullOrEmpty(HeroIds[i]) && i < AbilityIds.Length && i < AbilityValues.Length)
                {
                    if (string.IsNullOrEmpty(AbilityIds[i]) || string.IsNullOrEmpty(AbilityValues[i])) continue;
                    if (HeroIds[i] == heroicspirit.GetComponent<HeroManager>().heroUnit.id)
                    { 
                        heroicspirit.GetComponent<HeroManager>().RemoveAbility(new SpecialAbility(AbilityIds[i],float.Parse(AbilityValues[i]),data.lv,"",data.id.ToString()));
                    }
                }
            }
        }
        Debug.Log("一阶级小赛季结束");
        
    }
    
    #endregion
}
