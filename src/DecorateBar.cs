/*
 * Bar decoration that tracks the heroes inside it as hero guids kept in
 * MenuDataManager.Instance.bar_data, so the list lives outside this component. Enter and exit
 * notifications play the bar tween and then add or remove the hero's guid; each successful add
 * also prunes guids whose hero TownMng no longer finds. The bar has no gameplay effect of its own.
 */
using System.Collections.Generic;
using UnityEngine;

public class DecorateBar : DecorateController
{
	public string DataLabel
	{
		get
		{
			// Index 1 of the entry stats; throws if the array has fewer than two elements.
			return data.ReadEntryStatsA()[1];
		}
	}

	public List<string> Residents
	{
		// Creates the bar data on first access so callers get a list instead of a null reference.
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
		// Ensures bar_data exists right after the base load, before any resident change.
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
		// Duplicates are rejected with an error, so each guid appears at most once.
		if (Residents.Contains(guid))
		{
			Debug.LogError(Strings.StringTable.AddResidentDuplicatePrefix() + guid + Strings.StringTable.AddResidentDuplicateSuffix());
			return;
		}
		Residents.Add(guid);
		Debug.Log(string.Format(Strings.StringTable.AddResidentAddedFormat(), guid, Residents.Count));
		// Runs after every successful add, so the new guid is dropped again if TownMng cannot find
		// that hero.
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
		// Unknown guids only log a warning and change nothing.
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
		// Walks backward so RemoveAt does not shift entries still to visit; with three entries,
		// removing index 1 leaves index 0 untouched for the next step.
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
		RemoveEffect();
	}

	/// <summary>
	/// Empty, so OnBuilt and RebuildState have no effect beyond calling it.
	/// </summary>
	public override void RemoveEffect()
	{
	}

	public override void RebuildState()
	{
		RemoveEffect();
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
