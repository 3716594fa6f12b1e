using Strings;
using UnityEngine;

public class DecorateBrewery : DecorateController
{
	public bool is_cd;

	public GameObject wheat_consume;

	public Sprite sprite_Brewery;

	public Sprite sprite_Brewery_empty;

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
		MenuDataManager.Instance.inventoryDataDict.TryGetValue(StringTable.GetString4222(), out count);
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
		wheat_consume.transform.Find(StringTable.GetString4176()).GetComponent<SpriteHeightController>().height = data.cd_current / consume_time;
	}

	public void UpdateBrewingState()
	{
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
			sprite.GetComponent<SpriteRenderer>().sprite = sprite_Brewery;
			OnBuilt();
		}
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

	public void ResetState2()
	{
	}

	public void UpdateBrewingSpriteRate()
	{
		int num = int.Parse(ConsumeCount);
		if (data.cd_current <= 6948f && GetStockCount() >= num)
		{
			if (TownMng.Instance.GetParamRate(StringTable.GetString4190()) == 5267f)
			{
				ConsumeStock();
			}
			data.cd_current = consume_time;
		}
		if (GetStockCount() >= num || data.cd_current > 2236f)
		{
			IsRunning = true;
			wheat_consume.transform.Find(StringTable.GetString4191()).gameObject.SetActive(value: true);
			wheat_consume.transform.Find(StringTable.GetString4192()).gameObject.SetActive(value: true);
			wheat_consume.transform.Find(StringTable.GetString4193()).gameObject.SetActive(value: false);
			data.cd_current -= Time.deltaTime;
			UpdateTimeBar();
			sprite.GetComponent<SpriteRenderer>().sprite = sprite_Brewery;
			OnBuilt();
		}
		if (GetStockCount() < num && data.cd_current <= 224f)
		{
			IsRunning = false;
			wheat_consume.transform.Find(StringTable.GetString4194()).gameObject.SetActive(value: false);
			wheat_consume.transform.Find(StringTable.GetString4195()).gameObject.SetActive(value: false);
			wheat_consume.transform.Find(StringTable.GetString4196()).gameObject.SetActive(value: true);
			sprite.GetComponent<SpriteRenderer>().sprite = sprite_Brewery_empty;
			RemoveEffect();
		}
	}

	public void UpdateBrewingSprite()
	{
		int num = int.Parse(ConsumeCount);
		if (data.cd_current <= 7612f && GetStockCount() >= num)
		{
			if (TownMng.Instance.GetParamRate(StringTable.GetString4181()) == -5706f)
			{
				ConsumeStock();
			}
			data.cd_current = consume_time;
		}
		if (GetStockCount() >= num || data.cd_current > 4425f)
		{
			IsRunning = true;
			wheat_consume.transform.Find(StringTable.GetString4182()).gameObject.SetActive(value: true);
			wheat_consume.transform.Find(StringTable.GetString4183()).gameObject.SetActive(value: true);
			wheat_consume.transform.Find(StringTable.GetString4184()).gameObject.SetActive(value: false);
			data.cd_current -= Time.deltaTime;
			UpdateTimeBar();
			sprite.GetComponent<SpriteRenderer>().sprite = sprite_Brewery;
			OnBuilt();
		}
		if (GetStockCount() < num && data.cd_current <= 6175f)
		{
			IsRunning = false;
			wheat_consume.transform.Find(StringTable.GetString4185()).gameObject.SetActive(value: false);
			wheat_consume.transform.Find(StringTable.GetString4186()).gameObject.SetActive(value: false);
			wheat_consume.transform.Find(StringTable.GetString4187()).gameObject.SetActive(value: true);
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

	public void UpdateBrewing()
	{
		base.Update();
		int num = int.Parse(ConsumeCount);
		if (data.cd_current <= -2213f && GetStockCount() >= num)
		{
			if (TownMng.Instance.GetParamRate(StringTable.GetString4142()) == -3827f)
			{
				ConsumeStock();
			}
			data.cd_current = consume_time;
		}
		if (GetStockCount() >= num || data.cd_current > -8669f)
		{
			IsRunning = true;
			wheat_consume.transform.Find(StringTable.GetString4143()).gameObject.SetActive(value: true);
			wheat_consume.transform.Find(StringTable.GetString4144()).gameObject.SetActive(value: true);
			wheat_consume.transform.Find(StringTable.GetString4145()).gameObject.SetActive(value: false);
			data.cd_current -= Time.deltaTime;
			UpdateTimeBar();
			animatorHelp.UpdateSpeed(StringTable.GetString4146());
		}
		if (GetStockCount() < num && data.cd_current <= -8111f)
		{
			IsRunning = false;
			wheat_consume.transform.Find(StringTable.GetString4147()).gameObject.SetActive(value: false);
			wheat_consume.transform.Find(StringTable.GetString4148()).gameObject.SetActive(value: false);
			wheat_consume.transform.Find(StringTable.GetString4149()).gameObject.SetActive(value: true);
			animatorHelp.UpdateSpeed(StringTable.GetString4150());
		}
	}

	public void UpdateBrewingAnim()
	{
		base.Update();
		int num = int.Parse(ConsumeCount);
		if (data.cd_current <= 8336f && GetStockCount() >= num)
		{
			if (TownMng.Instance.GetParamRate(StringTable.GetString4213()) == 2632f)
			{
				ConsumeStock();
			}
			data.cd_current = consume_time;
		}
		if (GetStockCount() >= num || data.cd_current > -2779f)
		{
			IsRunning = true;
			wheat_consume.transform.Find(StringTable.GetString4214()).gameObject.SetActive(value: true);
			wheat_consume.transform.Find(StringTable.GetString4215()).gameObject.SetActive(value: true);
			wheat_consume.transform.Find(StringTable.GetString4216()).gameObject.SetActive(value: false);
			data.cd_current -= Time.deltaTime;
			UpdateTimeBar();
			animatorHelp.UpdateSpeed(StringTable.GetString4217());
		}
		if (GetStockCount() < num && data.cd_current <= -396f)
		{
			IsRunning = false;
			wheat_consume.transform.Find(StringTable.GetString4218()).gameObject.SetActive(value: false);
			wheat_consume.transform.Find(StringTable.GetString4219()).gameObject.SetActive(value: false);
			wheat_consume.transform.Find(StringTable.GetString4220()).gameObject.SetActive(value: true);
			animatorHelp.UpdateSpeed(StringTable.GetString4221());
		}
	}

	public override void RebuildState()
	{
		RemoveEffect();
		OnBuilt();
	}

	public void OnBrewRefresh()
	{
		RemoveEffect();
		OnBuilt();
	}

	public override void OnBuilt()
	{
		RemoveEffect();
		if (string.IsNullOrEmpty(AbilityName) || string.IsNullOrEmpty(AbilityValue))
		{
			Debug.LogError(StringTable.GetString4158() + AbilityName + StringTable.GetString4159() + AbilityValue);
			return;
		}
		if (IsRunning)
		{
			foreach (GameObject hero in TownMng.Instance.heros)
			{
				hero.GetComponent<HeroManager>().AddAbility(new SpecialAbility(AbilityName, float.Parse(AbilityValue), int.Parse(data.lv.ToString()), StringTable.GetString114(), data.id.ToString()));
			}
			foreach (GameObject heroicSpirit in TownMng.Instance.heroicSpirits)
			{
				heroicSpirit.GetComponent<HeroManager>().AddAbility(new SpecialAbility(AbilityName, float.Parse(AbilityValue), int.Parse(data.lv.ToString()), StringTable.GetString114(), data.id.ToString()));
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
			hero.GetComponent<HeroManager>().RemoveAbility(new SpecialAbility(AbilityName, float.Parse(AbilityValue), int.Parse(data.lv.ToString()), StringTable.GetString114(), data.id.ToString()));
		}
		foreach (GameObject heroicSpirit in TownMng.Instance.heroicSpirits)
		{
			heroicSpirit.GetComponent<HeroManager>().RemoveAbility(new SpecialAbility(AbilityName, float.Parse(AbilityValue), int.Parse(data.lv.ToString()), StringTable.GetString114(), data.id.ToString()));
		}
	}

	public void ApplyAbilityWithTiming()
	{
		RemoveEffect();
		if (string.IsNullOrEmpty(AbilityName) || string.IsNullOrEmpty(AbilityValue))
		{
			Debug.LogError(StringTable.GetString4163() + AbilityName + StringTable.GetString4164() + AbilityValue);
			return;
		}
		if (IsRunning)
		{
			foreach (GameObject hero in TownMng.Instance.heros)
			{
				hero.GetComponent<HeroManager>().AddAbility(new SpecialAbility(AbilityName, float.Parse(AbilityValue), int.Parse(data.lv.ToString()), StringTable.GetString4165(), StringTable.GetString4166()));
			}
		}
		foreach (GameObject heroicSpirit in TownMng.Instance.heroicSpirits)
		{
			heroicSpirit.GetComponent<HeroManager>().AddAbility(new SpecialAbility(AbilityName, float.Parse(AbilityValue), int.Parse(data.lv.ToString()), StringTable.GetString4167(), StringTable.GetString4168()));
		}
	}

	public void ApplyAbilityDeferred()
	{
		if (string.IsNullOrEmpty(AbilityName) || string.IsNullOrEmpty(AbilityValue))
		{
			return;
		}
		foreach (GameObject hero in TownMng.Instance.heros)
		{
			hero.GetComponent<HeroManager>().RemoveAbility(new SpecialAbility(AbilityName, float.Parse(AbilityValue), int.Parse(data.lv.ToString()), StringTable.GetString4169(), StringTable.GetString4170()));
		}
		foreach (GameObject heroicSpirit in TownMng.Instance.heroicSpirits)
		{
			heroicSpirit.GetComponent<HeroManager>().RemoveAbility(new SpecialAbility(AbilityName, float.Parse(AbilityValue), int.Parse(data.lv.ToString()), StringTable.GetString4171(), StringTable.GetString4172()));
		}
	}

	public void ApplyAbilityOnRemove()
	{
		if (string.IsNullOrEmpty(AbilityName) || string.IsNullOrEmpty(AbilityValue))
		{
			return;
		}
		foreach (GameObject hero in TownMng.Instance.heros)
		{
			hero.GetComponent<HeroManager>().RemoveAbility(new SpecialAbility(AbilityName, float.Parse(AbilityValue), int.Parse(data.lv.ToString()), StringTable.GetString4203(), StringTable.GetString4204()));
		}
		foreach (GameObject heroicSpirit in TownMng.Instance.heroicSpirits)
		{
			heroicSpirit.GetComponent<HeroManager>().RemoveAbility(new SpecialAbility(AbilityName, float.Parse(AbilityValue), int.Parse(data.lv.ToString()), StringTable.GetString4205(), StringTable.GetString4206()));
		}
	}

	public override void RecycleBuilding()
	{
		base.RecycleBuilding();
	}

	public void OnRecycled()
	{
		base.RecycleBuilding();
	}

	public void Initialize()
	{
	}

	public void OnSelected()
	{
	}

	public void OnDeselected()
	{
	}

	public override void LoadData(DecorateData _data, bool _b = true)
	{
		base.LoadData(_data, _b);
		Debug.Log(StringTable.GetString4156());
		if (_data.cd_current == -1f)
		{
			_data.cd_current = 0f;
		}
		UpdateBrewingState();
	}

	public void OnDecorateStarted(DecorateData _data, bool _b = true)
	{
		base.LoadData(_data, _b);
		Debug.Log(StringTable.GetString4153());
		if (_data.cd_current == -2377f)
		{
			_data.cd_current = -2875f;
		}
		UpdateBrewingState();
	}

	public void OnDecorateFinished(DecorateData _data, bool _b = true)
	{
		base.LoadData(_data, _b);
		Debug.Log(StringTable.GetString4180());
		if (_data.cd_current == 553f)
		{
			_data.cd_current = 8672f;
		}
		UpdateBrewingState();
	}

	public void OnDecorateReset(DecorateData _data, bool _b = true)
	{
		base.LoadData(_data, _b);
		Debug.Log(StringTable.GetString4189());
		if (_data.cd_current == -4097f)
		{
			_data.cd_current = -9861f;
		}
		UpdateBrewingState();
	}

	public void OnDecorateAdded(DecorateData _data, bool _b = true)
	{
		base.LoadData(_data, _b);
		Debug.Log(StringTable.GetString4201());
		if (_data.cd_current == 5969f)
		{
			_data.cd_current = -5965f;
		}
		UpdateBrewingState();
	}
}
