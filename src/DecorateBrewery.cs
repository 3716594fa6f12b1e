/*
 * Runs a timed brewing cycle for a decoration and gives its ability to every hero and heroic
 * spirit while the cycle is active. Each frame, Update does three things: it starts a new cycle
 * when the countdown in data.cd_current has run out and enough stock exists, it counts that
 * countdown down, and it drives the wheat_consume child objects and the time bar. On load,
 * UpdateBrewingState does the same once. Changing IsRunning adds the ability through OnBuilt or
 * takes it away through RemoveEffect. The consume count, ability name and ability value come from
 * fixed positions of data.ReadEntryStatsA().
 */
using Strings;
using UnityEngine;

public class DecorateBrewery : DecorateController
{
	public bool is_cd;

	public GameObject wheat_consume;

	public Sprite sprite_Brewery;

	public Sprite sprite_Brewery_empty;

	/// <summary>
	/// Length of one cycle, counted down by Time.deltaTime; it is also the divisor for the time
	/// bar.
	/// </summary>
	public float consume_time = 900f;

	private bool isRunning;

	public bool IsRunning
	{
		get
		{
			return isRunning;
		}
		private set
		{
			// Apply runs only on a real change, so Update setting true every frame does not
			// re-apply the ability each frame.
			if (isRunning != value)
			{
				isRunning = value;
				Apply();
			}
		}
	}

	private string ConsumeCount
	{
		get
		{
			// Entries 1 to 3 of the stats array are parsed later with int.Parse or float.Parse,
			// which throw if the text is not a number.
			return data.ReadEntryStatsA()[1];
		}
	}

	private string AbilityName
	{
		get
		{
			return data.ReadEntryStatsA()[2];
		}
	}

	private string AbilityValue
	{
		get
		{
			return data.ReadEntryStatsA()[3];
		}
	}

	public bool GetIsRunning()
	{
		return isRunning;
	}

	private void Apply()
	{
		if (IsRunning)
		{
			OnBuilt();
			Debug.Log(StringTable.GetString4208());
			return;
		}
		RemoveEffect();
		Debug.Log(StringTable.GetString4209());
	}

	private int GetStockCount()
	{
		int count;
		// TryGetValue leaves count at 0 when the item is missing.
		MenuDataManager.Instance.inventoryDataDict.TryGetValue(StringTable.GetString4222(), out count);
		// When this rate is above zero, stock is reported as exactly the consume count, so the
		// stock check always passes; the callers then skip ConsumeStock, so cycles repeat without
		// using inventory.
		if (TownMng.Instance.GetParamRate(StringTable.GetString4174()) > 0f)
		{
			count = int.Parse(ConsumeCount);
		}
		return count;
	}

	private void ConsumeStock()
	{
		MenuDataManager.Instance.RemoveInventoryItem(StringTable.GetString4222(), int.Parse(ConsumeCount));
		SteamAchievementMng.Instance.CountBreweryRuns();
	}

	private void UpdateTimeBar()
	{
		// The fill ratio is remaining time over cycle length; for example, 450 left of 900 gives a
		// height of 0.5.
		wheat_consume.transform.Find(StringTable.GetString4176()).GetComponent<SpriteHeightController>().height = data.cd_current / consume_time;
	}

	public void UpdateBrewingState()
	{
		int num = int.Parse(ConsumeCount);
		// A new cycle starts only when the countdown is at or below zero and stock covers one
		// batch. For example, with a consume count of 3 and 5 in stock, 3 are removed and the
		// countdown resets to 900.
		if (data.cd_current <= 0f && GetStockCount() >= num)
		{
			if (TownMng.Instance.GetParamRate(StringTable.GetString4174()) == 0f)
			{
				ConsumeStock();
			}
			data.cd_current = consume_time;
		}
		// It stays running while a cycle is still counting down, even if stock is now short.
		if (GetStockCount() >= num || data.cd_current > 0f)
		{
			IsRunning = true;
			wheat_consume.transform.Find(StringTable.GetString4175()).gameObject.SetActive(value: true);
			wheat_consume.transform.Find(StringTable.GetString4176()).gameObject.SetActive(value: true);
			wheat_consume.transform.Find(StringTable.GetString4177()).gameObject.SetActive(value: false);
			data.cd_current -= Time.deltaTime;
			UpdateTimeBar();
			sprite.GetComponent<SpriteRenderer>().sprite = sprite_Brewery;
			// OnBuilt first calls RemoveEffect, then adds the ability again if running.
			OnBuilt();
		}
		// Because the countdown was lowered in the block above, the frame that ends a cycle with
		// too little stock can pass through both blocks and finish stopped.
		if (GetStockCount() < num && data.cd_current <= 0f)
		{
			IsRunning = false;
			wheat_consume.transform.Find(StringTable.GetString4175()).gameObject.SetActive(value: false);
			wheat_consume.transform.Find(StringTable.GetString4176()).gameObject.SetActive(value: false);
			wheat_consume.transform.Find(StringTable.GetString4177()).gameObject.SetActive(value: true);
			sprite.GetComponent<SpriteRenderer>().sprite = sprite_Brewery_empty;
			RemoveEffect();
		}
	}

	public override void Update()
	{
		base.Update();
		int num = int.Parse(ConsumeCount);
		if (data.cd_current <= 0f && GetStockCount() >= num)
		{
			if (TownMng.Instance.GetParamRate(StringTable.GetString4174()) == 0f)
			{
				ConsumeStock();
			}
			data.cd_current = consume_time;
		}
		if (GetStockCount() >= num || data.cd_current > 0f)
		{
			IsRunning = true;
			wheat_consume.transform.Find(StringTable.GetString4175()).gameObject.SetActive(value: true);
			wheat_consume.transform.Find(StringTable.GetString4176()).gameObject.SetActive(value: true);
			wheat_consume.transform.Find(StringTable.GetString4177()).gameObject.SetActive(value: false);
			data.cd_current -= Time.deltaTime;
			UpdateTimeBar();
			// Update changes animator speed here, where UpdateBrewingState swaps sprites.
			animatorHelp.UpdateSpeed(StringTable.GetString4178());
		}
		if (GetStockCount() < num && data.cd_current <= 0f)
		{
			IsRunning = false;
			wheat_consume.transform.Find(StringTable.GetString4175()).gameObject.SetActive(value: false);
			wheat_consume.transform.Find(StringTable.GetString4176()).gameObject.SetActive(value: false);
			wheat_consume.transform.Find(StringTable.GetString4177()).gameObject.SetActive(value: true);
			animatorHelp.UpdateSpeed(StringTable.GetString4179());
		}
	}

	public override void RebuildState()
	{
		RemoveEffect();
		OnBuilt();
	}

	public override void OnBuilt()
	{
		RemoveEffect();
		// Empty ability data is logged as an error, and nothing is added.
		if (string.IsNullOrEmpty(AbilityName) || string.IsNullOrEmpty(AbilityValue))
		{
			Debug.LogError(StringTable.GetString4158() + AbilityName + StringTable.GetString4159() + AbilityValue);
			return;
		}
		// The ability is added only while brewing; otherwise the RemoveEffect call above leaves it
		// removed.
		if (IsRunning)
		{
			foreach (GameObject hero in TownMng.Instance.heros)
			{
				hero.GetComponent<HeroManager>().AddAbility(new SpecialAbility(AbilityName, float.Parse(AbilityValue), data.lv, StringTable.GetString114(), data.id.ToString()));
			}
			foreach (GameObject heroicSpirit in TownMng.Instance.heroicSpirits)
			{
				heroicSpirit.GetComponent<HeroManager>().AddAbility(new SpecialAbility(AbilityName, float.Parse(AbilityValue), data.lv, StringTable.GetString114(), data.id.ToString()));
			}
		}
	}

	public override void RemoveEffect()
	{
		if (string.IsNullOrEmpty(AbilityName) || string.IsNullOrEmpty(AbilityValue))
		{
			return;
		}
		foreach (GameObject hero in TownMng.Instance.heros)
		{
			hero.GetComponent<HeroManager>().RemoveAbility(new SpecialAbility(AbilityName, float.Parse(AbilityValue), data.lv, StringTable.GetString114(), data.id.ToString()));
		}
		foreach (GameObject heroicSpirit in TownMng.Instance.heroicSpirits)
		{
			heroicSpirit.GetComponent<HeroManager>().RemoveAbility(new SpecialAbility(AbilityName, float.Parse(AbilityValue), data.lv, StringTable.GetString114(), data.id.ToString()));
		}
	}

	public override void RecycleBuilding()
	{
		base.RecycleBuilding();
	}

	public override void LoadData(DecorateData _data, bool _b = true)
	{
		base.LoadData(_data, _b);
		Debug.Log(StringTable.GetString4156());
		// A stored countdown of -1 is replaced by 0, so the UpdateBrewingState call below can
		// start a cycle at once if stock allows.
		if (_data.cd_current == -1f)
		{
			_data.cd_current = 0f;
		}
		UpdateBrewingState();
	}

}
