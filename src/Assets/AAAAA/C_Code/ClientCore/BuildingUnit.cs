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
    private float cachedCapacityLimit = -1f;

    [JsonIgnore]
    List<int> _upgrade_costs;
    [JsonIgnore]
    List<int> _upgrade_capacities;

    [JsonIgnore]
    List<int> _upgrade_times;
    [JsonIgnore]
    List<float> _upgrade_staminas;
    [JsonIgnore]
    List<int> _upgrade_incomes;
    [JsonIgnore]
    List<int> _upgrade_outputs;

    [JsonIgnore]
    int cached_id = -1;

    public List<string> residents = new List<string>();
    public List<string> herosInBuilding = new List<string>();
    public List<int> hatch_index_list = new List<int>();

    public float stamina_recovery_speed = 5f;

    public int CurrentCapacity { get { return UpgradeCapacities[level - 1]; } }
    public int CurrentCost { get { return UpgradeCosts[level - 1]; } }
    public int CurrentIncome { get { return UpgradeIncomes[level - 1]; } }
    public int CurrentTime { get { return UpgradeTimes[level - 1]; } }
    public float CurrentStamina { get { return UpgradeStaminas[level - 1]; } }
    public int CurrentOutput { get { return UpgradeOutputs[level - 1]; } }
    [JsonIgnore] public int capacity => CurrentCapacity;
    [JsonIgnore] public int Capacity => CurrentCapacity;
    [JsonIgnore] public int MaxResidents => CurrentCapacity;
    [JsonIgnore] public int default_residents_num => CurrentCapacity;
    [JsonIgnore] public int residentCount => CurrentCapacity;
    [JsonIgnore] public int maxLevel => CurrentCost;
    [JsonIgnore] public List<int> levels => UpgradeCosts;
    [JsonIgnore] public int taxMax => CurrentIncome;
    [JsonIgnore] public float housePatrolRadius => CapacityLimit;

    public List<int> UpgradeCapacities { get { if (_upgrade_capacities == null || cached_id != id) {
                _upgrade_capacities = BuildingDataTable.GetById(id.ToString()).GetUpgradeCapacity().Split(new char[] { '|' }).ToList().Select(int.Parse).ToList();
            } return _upgrade_capacities; }  }
    public List<int> UpgradeTimes { get { if (_upgrade_times == null || cached_id != id) {
                _upgrade_times = BuildingDataTable.GetById(id.ToString()).GetHonorCosts().Split(new char[] { '|' }).ToList().Select(int.Parse).ToList();
            } return _upgrade_times; }  }
    public List<int> UpgradeCosts { get { if (_upgrade_costs == null || cached_id != id) {
                _upgrade_costs = BuildingDataTable.GetById(id.ToString()).GetMaxHeroLevels().Split(new char[] { '|' }).ToList().Select(int.Parse).ToList(); cached_id = id;
            } return _upgrade_costs; }  }
    public List<int> UpgradeIncomes { get { if (_upgrade_incomes == null || cached_id != id) {
                _upgrade_incomes = BuildingDataTable.GetById(id.ToString()).GetTaxCaps().Split(new char[] { '|' }).ToList().Select(int.Parse).ToList();
            } return _upgrade_incomes; }  }
    public List<int> UpgradeOutputs { get { if (_upgrade_outputs == null || cached_id != id) {
                _upgrade_outputs = BuildingDataTable.GetById(id.ToString()).GetCoinCosts().Split(new char[] { '|' }).ToList().Select(int.Parse).ToList();
            } return _upgrade_outputs; }  }
    public List<float> UpgradeStaminas { get { if (_upgrade_staminas == null || cached_id != id) {
                _upgrade_staminas = BuildingDataTable.GetById(id.ToString()).GetUpgradeStamina().Split(new char[] { '|' }).ToList().Select(float.Parse).ToList();
            } return _upgrade_staminas; }  }

    public int TaxValue { get {
            if (cachedTax == -1 || cached_id != id) {
                cachedTax = int.Parse(BuildingDataTable.GetById(id.ToString()).GetTax());
            }
            return cachedTax; }  }

    public float CapacityLimit { get {
            if (cachedCapacityLimit < 0f || cached_id != id) {
                var cell_str = BuildingDataTable.GetById(id.ToString());
                if(cell_str != null && !string.IsNullOrEmpty(cell_str.GetCapacityLimit())){
                    float _float;
                    if(float.TryParse(cell_str.GetCapacityLimit(), out _float)){
                        cachedCapacityLimit = _float;
                    }else{
                        cachedCapacityLimit = 150f;
                    }
                }else{
                    cachedCapacityLimit = 150f;
                }
                cached_id = id;
            }
            return cachedCapacityLimit; }  }

    public void Initialize(string _id){
        var cell_str = BuildingDataTable.GetById(_id);
        level = 1;

        guid = Guid.NewGuid().ToString();
        id = int.Parse(cell_str.GetId());
        tax = 0;

    }


    public void Upgrade(){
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
