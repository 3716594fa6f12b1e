/*
 * Grants a special ability to heroes living in nearby buildings while this decoration stands. Its
 * settings come from the entry stats: radius at index 0, target building id at 1, ability id at 2,
 * value at 3 and extra parameter at 4. OnBuilt, which RebuildState and SetPreviewPosition also
 * reach, first strips the abilities this decoration gave. It then recomputes targetBuildings by
 * distance and building id and adds the ability to each resident hero. RecycleBuilding strips them
 * again from the collected buildings, and each ability carries the decoration's data id as its
 * source id.
 */
using System.Collections.Generic;
using Strings;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class DecorateRelateBuildingAbility : DecorateController
{
    /// <summary>
    /// Walks the buildings gathered by the last RefreshTargetBuildings and removes a SpecialAbility
    /// built from the same stats and source id that OnBuilt adds.
    /// </summary>
    public override void RemoveEffect()
    {
        // Without an ability id or value nothing was added, so this returns quietly, while OnBuilt
        // and RefreshTargetBuildings log an error in the same case.
        if (string.IsNullOrEmpty(abilityId) || string.IsNullOrEmpty(abilityValue))
        {
            return;
        }

        foreach (var building in targetBuildings)
        {
            if (building == null || building.buildingUnit == null)
            {
                continue;
            }

            foreach (string residentUnitId in building.buildingUnit.residents)
            {
                HeroManager heroManager = TownMng.Instance.GetHeroById(residentUnitId);
                if (heroManager == null)
                {
                    continue;
                }

                string effectSourceId = data.id.ToString();
                heroManager.RemoveAbility(new SpecialAbility(abilityId, float.Parse(abilityValue), data.lv, abilityParam,
                    effectSourceId));
            }
        }
    }

    /// <summary>
    /// Like the other stat properties, this reads the entry stats again on every access, so it
    /// always reflects the current data.
    /// </summary>
    string abilityParam => data.ReadEntryStatsA()[4];

    /// <summary>
    /// Rerunning the whole build step on each preview move lets the ability follow the decoration
    /// while it is dragged.
    /// </summary>
    public override void SetPreviewPosition(Vector3 position)
    {
        base.SetPreviewPosition(position);
        RebuildState();
    }

    public override void OnBuilt()
    {
        // Clearing effects from the previous target set comes first, so a moved decoration leaves
        // no ability on heroes it no longer reaches.
        RemoveEffect();

        RefreshTargetBuildings();

        if (string.IsNullOrEmpty(abilityId) || string.IsNullOrEmpty(abilityValue))
        {
            Debug.LogError(StringTable.glr() + abilityId + StringTable.gdz() + abilityValue);
            return;
        }

        foreach (var building in targetBuildings)
        {
            if (building == null || building.buildingUnit == null)
            {
                continue;
            }

            foreach (string residentUnitId in building.buildingUnit.residents)
            {
                HeroManager heroManager = TownMng.Instance.GetHeroById(residentUnitId);
                if (heroManager == null)
                {
                    continue;
                }

                string effectSourceId = data.id.ToString();
                heroManager.AddAbility(new SpecialAbility(abilityId, float.Parse(abilityValue), data.lv, abilityParam,
                    effectSourceId));
            }
        }
    }

    public override void RebuildState()
    {
        OnBuilt();
    }

    string abilityId => data.ReadEntryStatsA()[2];

    public override void LoadData(DecorateData decorateData, bool isPlace = true)
    {
        base.LoadData(decorateData, isPlace);
    }

    public override void PlaceBuilding(Vector3 position)
    {
        base.PlaceBuilding(position);
    }

    public void RefreshTargetBuildings()
    {
        if (string.IsNullOrEmpty(abilityId) || string.IsNullOrEmpty(abilityValue))
        {
            Debug.LogError(StringTable.glx() + abilityId + StringTable.gdz() + abilityValue);
            return;
        }

        foreach (var build in TownMng.Instance.buildings)
        {
            if (build == null)
            {
                continue;
            }

            BuildingController buildingController = build.GetComponent<BuildingController>();
            if (buildingController == null || buildingController.buildingUnit == null)
            {
                continue;
            }

            // A building passes when targetBuildingId equals the StringTable.gly() value, which
            // matches every building. Otherwise the id must parse to the same number as the unit
            // id.
            if (targetBuildingId != StringTable.gly() &&
                (string.IsNullOrEmpty(targetBuildingId) || buildingController.buildingUnit.id != int.Parse(targetBuildingId)))
            {
                continue;
            }

            foreach (string residentUnitId in buildingController.buildingUnit.residents)
            {
                // Residents that FindEgg2 finds are skipped before the hero lookup.
                if (TownMng.Instance.FindEgg2(residentUnitId) != null)
                {
                    continue;
                }

                HeroManager heroManager = TownMng.Instance.GetHeroById(residentUnitId);
                if (heroManager == null || heroManager.heroUnit == null)
                {
                    continue;
                }

                var effectSourceId = data.id.ToString();
                // This sweep covers every building regardless of distance. It touches only heroes
                // that hold an ability with this id and this decoration's source id, so heroes now
                // out of range are cleaned up too.
                if (heroManager.heroUnit.abilityUnits.Find(a => abilityId == a.id && a.sourceId == effectSourceId) == null)
                {
                    continue;
                }

                heroManager.RemoveAbility(new SpecialAbility(abilityId, float.Parse(abilityValue), data.lv, abilityParam,
                    effectSourceId));
            }
        }

        // The target list is rebuilt from scratch by the next loop.
        targetBuildings.Clear();

        foreach (var build in TownMng.Instance.buildings)
        {
            BuildingController buildingController = build.GetComponent<BuildingController>();
            if (buildingController == null || buildingController.buildingUnit == null)
            {
                continue;
            }

            float distance = Vector3.Distance(transform.position, buildingController.transform.position);
            string radiusNumStr = data.ReadEntryStatsA()[0];
            var errorStringToInt = StringTable.glz();
            if (string.IsNullOrEmpty(radiusNumStr))
            {
                Debug.LogError(errorStringToInt);
                continue;
            }

            // The radius check is inclusive. With radius "5", a building 5.0 units away is
            // included and one at 5.1 is not.
            bool isInSpecialAbilityRange = distance <= float.Parse(radiusNumStr);
            bool isCanAddNewBuilding = targetBuildingId == StringTable.gly() ||
                                       (!string.IsNullOrEmpty(targetBuildingId) && buildingController.buildingUnit.id == int.Parse(targetBuildingId));
            if (isInSpecialAbilityRange && isCanAddNewBuilding)
            {
                targetBuildings.Add(buildingController);
            }
        }
    }


    List<BuildingController> targetBuildings = new List<BuildingController>();

    string targetBuildingId => data.ReadEntryStatsA()[1];

    public override void RecycleBuilding()
    {
        base.RecycleBuilding();
        // Removal runs after base recycling and uses the target buildings from the last refresh.
        RemoveEffect();
    }

    string abilityValue => data.ReadEntryStatsA()[3];

    public override void Update()
    {
        base.Update();
    }
}
