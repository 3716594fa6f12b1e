/*
 * Grants hero-specific special abilities, read from this decoration's stat entry, to matching
 * heroes and heroic spirits in the town. Entries 1, 2 and 3 of the stats are parallel
 * '|'-separated lists, so position i pairs a hero id with an ability name and a numeric value.
 * OnBuilt first withdraws the current grants through RemoveEffect and then adds one SpecialAbility
 * per matching slot, tagged with the decoration level and id. RebuildState repeats that cycle, and
 * RecycleBuilding withdraws the grants before the base teardown.
 */
using UnityEngine;
using Strings;

public class DecorateSpecialAbility : DecorateController
{
    public override void LoadData(DecorateData decorateData, bool isNew = true)
    {
        base.LoadData(decorateData, isNew);
        Debug.Log(StringTable.LoadedLog());
    }

    public override void Update()
    {
        base.Update();
    }

    public override void RebuildState()
    {
        RemoveEffect();
        // Re-applies the grants using the current stats and data.lv.
        OnBuilt();
    }

    public override void OnChildRemoved(GameObject target)
    {
    }

    public DecorateSpecialAbility()
    {

    }

    public override void RemoveEffect()
    {
        foreach (GameObject hero in TownMng.Instance.heros)
        {
            for (int i = 0; i < HeroIds.Length; i++)
            {
                // A slot is skipped if it has no hero id, if the name or value list is shorter
                // than i, or if the name or value is empty. For example, ids "h1|h2" with names
                // "atk" skip slot 1 because 1 is not less than 1.
                if (!string.IsNullOrEmpty(HeroIds[i]) && i < AbilityNames.Length && i < AbilityValues.Length && !string.IsNullOrEmpty(AbilityNames[i]) && !string.IsNullOrEmpty(AbilityValues[i]) && HeroIds[i] == hero.GetComponent<HeroManager>().heroUnit.id)
                {
                    // The ability is built from the same arguments that OnBuilt passes to
                    // AddAbility.
                    hero.GetComponent<HeroManager>().RemoveAbility(new SpecialAbility(AbilityNames[i], float.Parse(AbilityValues[i]), data.lv, StringTable.GetString114(), data.id.ToString()));
                }
            }
        }
        foreach (GameObject heroicSpirit in TownMng.Instance.heroicSpirits)
        {
            for (int i = 0; i < HeroIds.Length; i++)
            {
                if (!string.IsNullOrEmpty(HeroIds[i]) && i < AbilityNames.Length && i < AbilityValues.Length && !string.IsNullOrEmpty(AbilityNames[i]) && !string.IsNullOrEmpty(AbilityValues[i]) && HeroIds[i] == heroicSpirit.GetComponent<HeroManager>().heroUnit.id)
                {
                    heroicSpirit.GetComponent<HeroManager>().RemoveAbility(new SpecialAbility(AbilityNames[i], float.Parse(AbilityValues[i]), data.lv, StringTable.GetString114(), data.id.ToString()));
                }
            }
        }
    }

    public override void OnBuilt()
    {
        // Withdraws the grants made from the current stats before adding them again.
        RemoveEffect();
        foreach (GameObject hero in TownMng.Instance.heros)
        {
            for (int i = 0; i < HeroIds.Length; i++)
            {
                if (!string.IsNullOrEmpty(HeroIds[i]) && i < AbilityNames.Length && i < AbilityValues.Length)
                {
                    // For heroes only, a slot that has an id but an empty name or value is logged
                    // as an error once per hero iterated, and nothing is applied for it.
                    if (string.IsNullOrEmpty(AbilityNames[i]) || string.IsNullOrEmpty(AbilityValues[i]))
                    {
                        Debug.LogError(StringTable.AbilityErrorPrefix() + HeroIds[i] + StringTable.AbilityErrorNameLabel() + AbilityNames[i] + StringTable.AbilityErrorValueLabel() + AbilityValues[i]);
                    }
                    else if (HeroIds[i] == hero.GetComponent<HeroManager>().heroUnit.id)
                    {
                        // float.Parse uses the current culture and throws a FormatException on a
                        // non-numeric value.
                        hero.GetComponent<HeroManager>().AddAbility(new SpecialAbility(AbilityNames[i], float.Parse(AbilityValues[i]), data.lv, StringTable.GetString114(), data.id.ToString()));
                    }
                }
            }
        }
        foreach (GameObject heroicSpirit in TownMng.Instance.heroicSpirits)
        {
            for (int i = 0; i < HeroIds.Length; i++)
            {
                if (!string.IsNullOrEmpty(HeroIds[i]) && i < AbilityNames.Length && i < AbilityValues.Length && !string.IsNullOrEmpty(AbilityNames[i]) && !string.IsNullOrEmpty(AbilityValues[i]) && HeroIds[i] == heroicSpirit.GetComponent<HeroManager>().heroUnit.id)
                {
                    heroicSpirit.GetComponent<HeroManager>().AddAbility(new SpecialAbility(AbilityNames[i], float.Parse(AbilityValues[i]), data.lv, StringTable.GetString114(), data.id.ToString()));
                }
            }
        }
    }

    public override void RecycleBuilding()
    {
        RemoveEffect();
        base.RecycleBuilding();
    }

    string[] HeroIds
    {
        get
        {
            // Each access re-reads and re-splits the stats. An empty entry gives [""], which the
            // IsNullOrEmpty checks skip.
            return data.ReadEntryStatsA()[1].Split('|');
        }
    }

    string[] AbilityNames
    {
        get
        {
            return data.ReadEntryStatsA()[2].Split('|');
        }
    }

    string[] AbilityValues
    {
        get
        {
            return data.ReadEntryStatsA()[3].Split('|');
        }
    }
}
