using System;
using System.Collections.Generic;
using UnityEngine;

public class DataRegistry
{
	private static DataRegistry instance;

	public static DataRegistry Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new DataRegistry();
			}
			return instance;
		}
	}

	public void PreloadAll()
	{
		CurrencyTable.Load();
		LookupTable.Load();
		HeroTable.Load();
		MonsterDataLookup.Load();
		BuildingDataTable.Load();
		StatDatabase.Load();
		ConfigTable.Load();
		DataRecordTable.Load();
		SupportTable.Load();
		PrefabCatalog.Load();
		LevelFormatter.Load();
		StringRepository.Load();
		EntryRepository.Load();
		ExtraTable.Load();
		QualityDatabase.Load();
		LevelTable2.Load();
		BuffDataTable.Load();
		BuildDataTable.Load();
		LevelTable.Load();
		AbilityTable.Load();
		MonsterDataSource.Load();
		TownFormulas.Load();
		AbilityDatabase.Load();
		BuffRepository.Load();
		AuxiliaryTable.Load();
		BlessDatabase.Load();
		BuildingDataLookup.Load();
	}

	public string ResolveName(string id)
	{
		string name = Strings.StringTable.GetString114();
		if (CurrencyTable.Get(id) != null)
		{
			name = CurrencyTable.Get(id).GetName();
		}
		else if (LookupTable.Get(id) != null)
		{
			name = LookupTable.Get(id).GetName();
		}
		else if (HeroTable.Get(id) != null)
		{
			name = HeroTable.Get(id).GetName();
		}
		else if (BuildingDataTable.Get(id) != null)
		{
			name = BuildingDataTable.Get(id).GetName();
		}
		else if (MonsterDataLookup.Get(id) != null)
		{
			name = MonsterDataLookup.Get(id).GetName();
		}
		else if (BuildDataTable.Get(id) != null)
		{
			name = BuildDataTable.Get(id).GetName();
		}
		return name;
	}
}

public class GameConstants
{
	public static int[] Thresholds = new int[] { 10, 100, 200 };

	public static int MaximumValue = 300;
}

public class ColliderBuildBoxEvent : MonoBehaviour
{
	private bool isOccupied;

	public List<GameObject> buildBoxColliders = new List<GameObject>();

	public event Action OnBuildBoxTriggerExitAction;

	public event Action OnBuildBoxTriggerEnterAction;

	public bool IsOccupied
	{
		get
		{
			return isOccupied;
		}
		set
		{
			if (isOccupied != value)
			{
				isOccupied = value;
				if (isOccupied)
				{
					OnBuildBoxTriggerEnterAction?.Invoke();
					return;
				}
				OnBuildBoxTriggerExitAction?.Invoke();
			}
		}
	}

	public void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.tag == Strings.StringTable.BuildBoxTagFirst() || other.gameObject.tag == Strings.StringTable.BuildBoxTagSecond())
		{
			if (other.transform.parent.gameObject != BuildController.Instance.currentBuilding)
			{
				buildBoxColliders.Add(other.gameObject);
				IsOccupied = true;
			}
		}
	}

	public void OnTriggerExit(Collider other)
	{
		if (other.gameObject.tag == Strings.StringTable.BuildBoxTagFirst() || other.gameObject.tag == Strings.StringTable.BuildBoxTagSecond())
		{
			if (other.transform.parent.gameObject != BuildController.Instance.currentBuilding)
			{
				buildBoxColliders.Remove(other.gameObject);
				IsOccupied = buildBoxColliders.Count > 0;
			}
		}
	}
}

public class DecorateBar : DecorateController
{
	public string DataLabel
	{
		get
		{
			return data.ReadEntryStatsA()[1];
		}
	}

	public List<string> Residents
	{
		get
		{
			if (MenuDataManager.Instance.bar_data == null)
			{
				MenuDataManager.Instance.bar_data = new DecorateBarData();
			}
			return MenuDataManager.Instance.bar_data.residents;
		}
		set
		{
			if (MenuDataManager.Instance.bar_data == null)
			{
				MenuDataManager.Instance.bar_data = new DecorateBarData();
			}
			MenuDataManager.Instance.bar_data.residents = value;
		}
	}

	public override void LoadData(DecorateData decorateData, bool flag = true)
	{
		base.LoadData(decorateData, flag);
		if (MenuDataManager.Instance.bar_data == null)
		{
			MenuDataManager.Instance.bar_data = new DecorateBarData();
		}
		Debug.Log(Strings.StringTable.BarDataLoadedLog());
	}

	public void OnBarEnterNotify(GameObject hero)
	{
		TweenHelper.RewindAndPlayTween(gameObject, Strings.StringTable.BarTweenId());
		AddResident(hero);
	}

	public void OnBarExitNotify(GameObject hero)
	{
		TweenHelper.RewindAndPlayTween(gameObject, Strings.StringTable.BarTweenId());
		RemoveResident(hero);
	}

	public void AddResident(GameObject hero)
	{
		if (hero == null)
		{
			Debug.LogError(Strings.StringTable.AddResidentNullObjectLog());
			return;
		}
		HeroManager heroManager = hero.GetComponent<HeroManager>();
		if (heroManager == null || heroManager.heroUnit == null)
		{
			Debug.LogError(Strings.StringTable.AddResidentNoHeroLog());
			return;
		}
		string guid = heroManager.heroUnit.guid;
		if (string.IsNullOrEmpty(guid))
		{
			Debug.LogError(Strings.StringTable.AddResidentNoGuidLog());
			return;
		}
		if (Residents.Contains(guid))
		{
			Debug.LogError(Strings.StringTable.AddResidentDuplicatePrefix() + guid + Strings.StringTable.AddResidentDuplicateSuffix());
			return;
		}
		Residents.Add(guid);
		Debug.Log(string.Format(Strings.StringTable.AddResidentAddedFormat(), guid, Residents.Count));
		PruneMissingResidents();
	}

	public void RemoveResident(GameObject hero)
	{
		if (hero == null)
		{
			Debug.LogError(Strings.StringTable.RemoveResidentNullObjectLog());
			return;
		}
		HeroManager heroManager = hero.GetComponent<HeroManager>();
		if (heroManager == null || heroManager.heroUnit == null)
		{
			Debug.LogError(Strings.StringTable.RemoveResidentNoHeroLog());
			return;
		}
		string guid = heroManager.heroUnit.guid;
		if (string.IsNullOrEmpty(guid))
		{
			Debug.LogError(Strings.StringTable.RemoveResidentNoGuidLog());
			return;
		}
		int index = Residents.IndexOf(guid);
		if (index == -1)
		{
			Debug.LogWarning(Strings.StringTable.RemoveResidentMissingPrefix() + guid + Strings.StringTable.RemoveResidentMissingSuffix());
			return;
		}
		Residents.RemoveAt(index);
		Debug.Log(string.Format(Strings.StringTable.RemoveResidentRemovedFormat(), guid, Residents.Count));
	}

	private void PruneMissingResidents()
	{
		if (TownMng.Instance == null)
		{
			Debug.LogWarning(Strings.StringTable.PruneNoTownLog());
			return;
		}
		for (int i = Residents.Count - 1; i >= 0; i--)
		{
			string guid = Residents[i];
			if (string.IsNullOrEmpty(guid))
			{
				Residents.RemoveAt(i);
				Debug.Log(string.Format(Strings.StringTable.PruneEmptyIdFormat(), i));
			}
			else if (TownMng.Instance.GetHeroById(guid) == null)
			{
				Residents.RemoveAt(i);
				Debug.Log(Strings.StringTable.PruneMissingHeroPrefix() + guid + Strings.StringTable.PruneMissingHeroSuffix());
			}
		}
	}

	public override void OnBuilt()
	{
		OnTierLocked();
	}

	public override void OnTierLocked()
	{
	}

	public override void RebuildState()
	{
		OnTierLocked();
		OnBuilt();
	}

	public override void RecycleBuilding()
	{
		base.RecycleBuilding();
	}

	public override void Update()
	{
		base.Update();
	}
}
