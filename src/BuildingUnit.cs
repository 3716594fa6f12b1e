/*
 * Holds the saved state of one placed building and reads its per-level stats from
 * BuildingDataTable by its numeric id. Each table column is a '|'-separated string parsed into a
 * list, cached in a JsonIgnore field, and indexed by level - 1. Initialize sets id and starts
 * level at 1, and the level-raising methods then move the stat properties along those lists.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

[System.Serializable]
public class BuildingUnit{

    public int id;
    public string guid;
    public int level;
    public Vector3  build_pos;
    public int tax;
    public bool needWaitingForTakeTax;
    public bool is_already_build = true;
    public bool isBuild = false;
    public float build_time = 0f;

    [JsonIgnore]
    private int cachedTax = -1;
    [JsonIgnore]
    private float cachedPatrolRadius = -1f;

    [JsonIgnore]
    List<int> _max_hero_levels;
    [JsonIgnore]
    List<int> _upgrade_capacities;

    [JsonIgnore]
    List<int> _honor_costs;
    [JsonIgnore]
    List<float> _build_times;
    [JsonIgnore]
    List<int> _tax_caps;
    [JsonIgnore]
    List<int> _coin_costs;

    [JsonIgnore]
    int cached_id = -1;

    public List<string> residents = new List<string>();
    public List<string> herosInBuilding = new List<string>();
    public List<int> hatch_index_list = new List<int>();

    public float stamina_recovery_speed = 5f;

    /// <summary>
    /// Level is 1-based. With a capacity column of "10|20|30" and level 2, this reads index 1,
    /// which is 20. Level 0, or a level past the list length, throws ArgumentOutOfRangeException.
    /// </summary>
    public int CurrentCapacity { get { return UpgradeCapacities[level - 1]; } }
    public int MaxHeroLevel { get { return MaxHeroLevels[level - 1]; } }
    public int TaxCap { get { return TaxCaps[level - 1]; } }
    public int HonorCost { get { return HonorCosts[level - 1]; } }
    public float CurrentBuildTime { get { return BuildTimes[level - 1]; } }
    public int CoinCost { get { return CoinCosts[level - 1]; } }
    [JsonIgnore] public int capacity => CurrentCapacity;
    [JsonIgnore] public int Capacity => CurrentCapacity;
    [JsonIgnore] public int MaxResidents => CurrentCapacity;
    [JsonIgnore] public int default_residents_num => CurrentCapacity;
    [JsonIgnore] public List<int> levels => MaxHeroLevels;
    [JsonIgnore] public int taxMax => TaxCap;
    [JsonIgnore] public float housePatrolRadius => PatrolRadius;

    /// <summary>
    /// int.Parse throws FormatException if any '|'-separated piece is not an integer, including an
    /// empty piece from a trailing '|'.
    /// </summary>
    public List<int> UpgradeCapacities { get { if (_upgrade_capacities == null || cached_id != id) {
                _upgrade_capacities = BuildingDataTable.GetById(id.ToString()).GetUpgradeCapacity().Split(new char[] { '|' }).ToList().Select(int.Parse).ToList();
            } return _upgrade_capacities; }  }
    public List<int> HonorCosts { get { if (_honor_costs == null || cached_id != id) {
                _honor_costs = BuildingDataTable.GetById(id.ToString()).GetHonorCosts().Split(new char[] { '|' }).ToList().Select(int.Parse).ToList();
            } return _honor_costs; }  }
    public List<int> MaxHeroLevels { get { if (_max_hero_levels == null || cached_id != id) {
                _max_hero_levels = BuildingDataTable.GetById(id.ToString()).GetMaxHeroLevels().Split(new char[] { '|' }).ToList().Select(int.Parse).ToList(); cached_id = id;
            } return _max_hero_levels; }  }
    public List<int> TaxCaps { get { if (_tax_caps == null || cached_id != id) {
                _tax_caps = BuildingDataTable.GetById(id.ToString()).GetTaxCaps().Split(new char[] { '|' }).ToList().Select(int.Parse).ToList();
            } return _tax_caps; }  }
    public List<int> CoinCosts { get { if (_coin_costs == null || cached_id != id) {
                _coin_costs = BuildingDataTable.GetById(id.ToString()).GetCoinCosts().Split(new char[] { '|' }).ToList().Select(int.Parse).ToList();
            } return _coin_costs; }  }
    public List<float> BuildTimes { get { if (_build_times == null || cached_id != id) {
                // The build times come from the table's upgrade-stamina column, parsed as floats.
                _build_times = BuildingDataTable.GetById(id.ToString()).GetUpgradeStamina().Split(new char[] { '|' }).ToList().Select(float.Parse).ToList();
            } return _build_times; }  }

    public int TaxValue { get {
            if (cachedTax == -1 || cached_id != id) {
                // The whole tax cell must parse as an int, or int.Parse throws.
                cachedTax = int.Parse(BuildingDataTable.GetById(id.ToString()).GetTax());
            }
            return cachedTax; }  }

    public float PatrolRadius { get {
            if (cachedPatrolRadius < 0f || cached_id != id) {
                var cell_str = BuildingDataTable.GetById(id.ToString());
                // The radius comes from the table's capacity-limit column. A missing row, an empty
                // cell or a non-numeric value all fall back to 150.
                if(cell_str != null && !string.IsNullOrEmpty(cell_str.GetCapacityLimit())){
                    float _float;
                    if(float.TryParse(cell_str.GetCapacityLimit(), out _float)){
                        cachedPatrolRadius = _float;
                    }else{
                        cachedPatrolRadius = 150f;
                    }
                }else{
                    cachedPatrolRadius = 150f;
                }
                // Setting cached_id here also counts as a refresh for the list caches, even though
                // they were not reloaded.
                cached_id = id;
            }
            return cachedPatrolRadius; }  }

    public void Initialize(string _id){
        // The stored id comes from the table row's own id. If no row matches _id, cell_str is null
        // and the GetId call throws.
        var cell_str = BuildingDataTable.GetById(_id);
        level = 1;

        guid = Guid.NewGuid().ToString();
        id = int.Parse(cell_str.GetId());
        tax = 0;

    }


    public void Upgrade(){
        // None of the level-raising methods checks the upper bound. Raising past the last table
        // entry makes the per-level properties throw on the next read.
        level += 1;
    }

    public void AdvanceLevel()
    {
        level += 1;
    }

    public void RaiseLevel()
    {
        level += 1;
    }

    public void IncrementLevel(){
        level += 1;
    }

    public void BumpLevel(){
        level +=1 ;
    }

}
