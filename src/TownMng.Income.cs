/*
 * Runs the town's economy and object bookkeeping. It spends and grants coin, honor, gem and
 * inventory items, collects building tax and decoration harvests, spawns heroes, buildings and
 * tombs, and switches stage modes. The spend methods resolve a currency id through CurrencyTable
 * to a kind name and compare the matching balance with the cost. When the balance covers it they
 * call the matching Add method with the negated cost; otherwise they show a translated notice and
 * return false. The spawn methods load a Resources prefab, place it under a named child of the
 * game scene, initialize its controller and record it in the town's lists. PruneFinishedEntries
 * adds Time.deltaTime on each call, so it must be called every frame for its periodic cleanup to
 * run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OPS.Obfuscator.Attribute;
using Strings;
using TMPro;
using UnityEngine;

public partial class TownMng : MonoBehaviour
{
	/// <summary>
	/// Once refreshTimer reaches DefaultRemainTime, every registry dictionary is rebuilt keeping
	/// only entries whose value is not null. Unity's overloaded null comparison makes destroyed
	/// objects count as null, so entries for destroyed objects are dropped. The timer resets to
	/// zero rather than subtracting the interval, so any overshoot past the threshold is discarded.
	/// </summary>
	private void PruneFinishedEntries()
	{
		this.refreshTimer += Time.deltaTime;
		if (this.refreshTimer >= DefaultRemainTime)
		{
			this.refreshTimer = 0f;
			// ToDictionary builds a new dictionary object, so a reference to the old dictionary
			// taken before this point keeps seeing the destroyed entries.
			this.heroesByGuid = this.heroesByGuid.Where((KeyValuePair<string, HeroManager> keyValuePair) => keyValuePair.Value != null).ToDictionary((KeyValuePair<string, HeroManager> keyValuePair) => keyValuePair.Key, (KeyValuePair<string, HeroManager> keyValuePair) => keyValuePair.Value);
			this.eggsByGuid = this.eggsByGuid.Where((KeyValuePair<string, EggManager> keyValuePair) => keyValuePair.Value != null).ToDictionary((KeyValuePair<string, EggManager> keyValuePair) => keyValuePair.Key, (KeyValuePair<string, EggManager> keyValuePair) => keyValuePair.Value);
			this.buildingsByGuid = this.buildingsByGuid.Where((KeyValuePair<string, BuildingController> keyValuePair) => keyValuePair.Value != null).ToDictionary((KeyValuePair<string, BuildingController> keyValuePair) => keyValuePair.Key, (KeyValuePair<string, BuildingController> keyValuePair) => keyValuePair.Value);
			this.monstersByGuid = this.monstersByGuid.Where((KeyValuePair<string, MonsterManager> keyValuePair) => keyValuePair.Value != null).ToDictionary((KeyValuePair<string, MonsterManager> keyValuePair) => keyValuePair.Key, (KeyValuePair<string, MonsterManager> keyValuePair) => keyValuePair.Value);
			this.decoratesByKey = this.decoratesByKey.Where((KeyValuePair<string, DecorateController> keyValuePair) => keyValuePair.Value != null).ToDictionary((KeyValuePair<string, DecorateController> keyValuePair) => keyValuePair.Key, (KeyValuePair<string, DecorateController> keyValuePair) => keyValuePair.Value);
			this.cachedObjectsByKey = this.cachedObjectsByKey.Where((KeyValuePair<string, GameObject> keyValuePair) => keyValuePair.Value != null).ToDictionary((KeyValuePair<string, GameObject> keyValuePair) => keyValuePair.Key, (KeyValuePair<string, GameObject> keyValuePair) => keyValuePair.Value);
			Debug.Log(StringTable.RegistryPrunedLog());
		}
	}

	/// <summary>
	/// Returns null and logs the partner and caller ids when lockInTarget is missing. Otherwise the
	/// hero is instantiated with an offset, initialized, registered, assigned to the target, and
	/// then moved to the target's x.
	/// </summary>
	public GameObject SpawnHero3(string partnerID, Vector3 vector3, GameObject lockInTarget, string debugCallerID)
	{
		if (lockInTarget == null)
		{
			Debug.LogError(StringTable.SpawnHeroNoTargetPrefix() + partnerID + StringTable.SpawnHeroNoTargetCaller() + debugCallerID + StringTable.SpawnHeroNoTargetSuffix());
			return null;
		}
		GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(Resources.Load<GameObject>(StringTable.HeroPrefabPath() + partnerID), vector3 + new Vector3(8563f, 4802f, UnityEngine.Random.Range(4500f, 8563f)), base.transform.rotation, MainController.Instance.GameScene.transform.Find(StringTable.HeroLayerName()));
		if (gameObject == null)
		{
			Debug.LogError(StringTable.HeroPrefabMissingPrefix() + partnerID + StringTable.HeroPrefabMissingSuffix());
			return null;
		}
		HeroManager component = gameObject.GetComponent<HeroManager>();
		if (component == null)
		{
			Debug.LogError(StringTable.HeroManagerMissingPrefix() + partnerID + StringTable.HeroManagerMissingSuffix());
			// Without this Destroy, a prefab that lacks HeroManager would stay in the scene as an
			// unregistered object.
			UnityEngine.Object.Destroy(gameObject);
			return null;
		}
		component.InitializeHero(partnerID, true, false, debugCallerID);
		this.AddSummonedHero(gameObject, null);
		this.AssignResidentChecked(gameObject, lockInTarget);
		// Only x is taken from the target; y and z keep the offset applied at instantiation.
		gameObject.transform.position = new Vector3(lockInTarget.transform.position.x, gameObject.transform.position.y, gameObject.transform.position.z);
		PnHeroManager.Instance.RefreshHeroList();
		return gameObject;
	}

	/// <summary>
	/// Draws a weighted random quality for the recruit group of the current altar level. Each
	/// ProbabilityTable row in that group contributes its weight. A repeated quality overwrites its
	/// earlier weight, and int.Parse throws on a weight that is not numeric.
	/// </summary>
	private string RollRecruitQuality()
	{
		string text = AltarLevelTable.ForLevel(Instance.altar.GetComponent<AltarController>().altarUnit.level.ToString()).GetRecruitGroup();
		Debug.Log(StringTable.RecruitGroupLog() + text);
		Dictionary<string, int> dictionary = new Dictionary<string, int>();
		foreach (ProbabilityEntry entry in ProbabilityTable.GetAll())
		{
			if (entry.GetGroup() == text)
			{
				dictionary[entry.GetQuality()] = int.Parse(entry.GetWeight());
			}
		}
		// An empty group, or weights that sum to zero or less, falls back to RollFallbackQuality
		// instead of rolling.
		if (dictionary.Count == 0 || dictionary.Values.Sum() <= 0)
		{
			Debug.LogWarning(StringTable.RecruitTableEmptyWarning());
			return this.RollFallbackQuality();
		}
		// The int overload of UnityEngine.Random.Range excludes its maximum, so the roll lies in 0
		// to sum-1. With weights A=60, B=30, C=10 the sum is 100. A roll of 75 fails against the
		// running total 60, then passes against 90, so B is chosen.
		int num = UnityEngine.Random.Range(0, dictionary.Values.Sum());
		int num2 = 0;
		foreach (KeyValuePair<string, int> keyValuePair in dictionary)
		{
			num2 += keyValuePair.Value;
			if (num < num2)
			{
				Debug.Log(string.Format(StringTable.RecruitRollFormat(), keyValuePair.Key, num2, dictionary.Values.Sum(), num));
				return keyValuePair.Key;
			}
		}
		// Reached when no running total exceeded the roll, which can happen if negative weights
		// pull the totals down. The last key is then used.
		if (dictionary.Count > 0)
		{
			Debug.LogError(StringTable.RecruitRollFallbackError());
			return dictionary.Keys.Last();
		}
		return this.RollFallbackQuality();
	}

	/// <summary>
	/// Counts entries whose first two flags are both false. Every list must have at least two
	/// elements, or the indexing throws.
	/// </summary>
	public int CountUnlockedMonsters()
	{
		int num = 0;
		foreach (KeyValuePair<string, List<bool>> keyValuePair in this.MonsterUnlockStates)
		{
			if (!keyValuePair.Value[0] && !keyValuePair.Value[1])
			{
				num++;
			}
		}
		return num;
	}

	public static TownMng GetInstance()
	{
		return TownMng.instance;
	}

	/// <summary>
	/// Uses the same filters as CollectAllIncome, so true means that a collection call has at least
	/// one building with tax above zero or one decoration off cooldown to act on. Null entries are
	/// skipped, and two empty lists return false at once.
	/// </summary>
	public bool HasCollectableIncome()
	{
		if (this.buildings.Count == 0 && this.decorates.Count == 0)
		{
			return false;
		}
		foreach (GameObject gameObject in this.buildings)
		{
			if (gameObject != null && gameObject.GetComponent<BuildingController>().buildingUnit.tax > 0)
			{
				return true;
			}
		}
		foreach (GameObject gameObject2 in this.decorates)
		{
			if (gameObject2 != null)
			{
				DecorateField component = gameObject2.GetComponent<DecorateField>();
				if (component != null && !component.is_cd)
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// The balance never goes below zero. With CoinCount 50 and value -80 the sum is -30, which is
	/// clamped to 0. The popup and townData still receive -80, the requested amount rather than the
	/// 50 actually removed.
	/// </summary>
	public void AddCoin2(int value)
	{
		this.CoinCount += (long)value;
		if (this.CoinCount < 0L)
		{
			this.CoinCount = 0L;
		}
		this.ShowCoinPopup(value);
		this.townData.AddCoinGet(value);
	}

	/// <summary>
	/// RemoveAll deletes every buff with this id, so duplicates added through AddTownBuff2 go
	/// together. The FindTownBuff check only exits early when none exists.
	/// </summary>
	public void RemoveTownBuff(string buffId)
	{
		if (this.FindTownBuff(buffId) == null)
		{
			return;
		}
		this.townBuffs.RemoveAll(townBuff => townBuff.TBuffId == buffId);
	}

	[NotObfuscatedCause("Because the method might be a gui method.")]
	public void AddHonor(int value, GameObject target)
	{
		// Clamped at zero like coins. The effect and the townData total use the requested value,
		// not the amount actually applied.
		this.HonorCount += (long)value;
		if (this.HonorCount < 0L)
		{
			this.HonorCount = 0L;
		}
		this.ShowHonorEffect(value, target);
		this.townData.AddHonorGet(value);
	}

	/// <summary>
	/// Looks for a hero component first, then a monster, then an egg, and the first one found
	/// supplies the unit. Returns null when nothing is cached under the id or none of the three
	/// components is present.
	/// </summary>
	public MemberUnit GetMemberUnit(string uniqueID)
	{
		if (this.GetCachedObject(uniqueID) != null)
		{
			if (this.GetCachedObject(uniqueID).GetComponent<HeroManager>() != null)
			{
				return this.GetCachedObject(uniqueID).GetComponent<HeroManager>().heroUnit;
			}
			if (this.GetCachedObject(uniqueID).GetComponent<MonsterManager>() != null)
			{
				return this.GetCachedObject(uniqueID).GetComponent<MonsterManager>().monsterUnit;
			}
			if (this.GetCachedObject(uniqueID).GetComponent<EggManager>() != null)
			{
				return this.GetCachedObject(uniqueID).GetComponent<EggManager>().eggUnit;
			}
		}
		return null;
	}

	/// <summary>
	/// Only checks whether every cost can be paid; it changes no balance. Each key must parse as an
	/// integer currency id. The first key that fails to parse, or the first amount that can't be
	/// afforded, returns false. An empty dictionary returns true.
	/// </summary>
	public bool TrySpendCurrencies(Dictionary<string, int> all_costs)
	{
		foreach (KeyValuePair<string, int> keyValuePair in all_costs)
		{
			int id;
			if (!int.TryParse(keyValuePair.Key, out id))
			{
				Debug.LogError(StringTable.CostIdParseError() + keyValuePair.Key);
				return false;
			}
			if (!this.CanAfford(id, keyValuePair.Value))
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Runs the same per-entry parse and CanAfford check as TrySpendCurrencies, with its own log
	/// message for unparsable ids.
	/// </summary>
	public bool TryReclaimCurrencies(Dictionary<string, int> all_essential_items)
	{
		foreach (KeyValuePair<string, int> keyValuePair in all_essential_items)
		{
			int id;
			if (!int.TryParse(keyValuePair.Key, out id))
			{
				Debug.LogError(StringTable.ReclaimIdParseError() + keyValuePair.Key);
				return false;
			}
			if (!this.CanAfford(id, keyValuePair.Value))
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Reads the hot points needed at the current HotLevel from ConfigTable. float.Parse throws if
	/// the config text is not a number.
	/// </summary>
	public float HotPointsNeeded
	{
		get
		{
			return float.Parse(ConfigTable.Get(this.HotLevel.ToString()).GetNeedHot());
		}
	}

	/// <summary>
	/// Deducts cost from the currency tied to productID or currency_type. The honor, coin and gem
	/// branches deduct only when the balance covers the cost. For example, cost 30 against
	/// CoinCount 100 calls AddCoin(-30), leaving 70 and returning true. Against CoinCount 20 it
	/// shows a notice and returns false with the balance unchanged. A kind matching no branch
	/// returns false without a notice.
	/// </summary>
	public bool TryConsumeCost(string productID, int cost, GameObject lockInTarget, string currency_type = "")
	{
		// In auto mode every CurrencyTable entry is scanned and the last name matching productID
		// wins. If none matches, currency_type keeps the sentinel value and the checks below see
		// it unchanged.
		if (currency_type == StringTable.ConsumeAutoCurrency())
		{
			foreach (CurrencyEntry currencyEntry in CurrencyTable.GetAll())
			{
				if (currencyEntry.GetName() == productID)
				{
					currency_type = currencyEntry.GetCurrencyId();
				}
			}
		}
		if (currency_type == StringTable.ConsumeNoCurrency())
		{
			Debug.Log(StringTable.ConsumeNoCurrencyPrefix() + productID + StringTable.ConsumeNoCurrencyCost() + cost.ToString());
			return false;
		}
		string currencyKind = CurrencyTable.Find(currency_type).GetName();
		if (currencyKind == StringTable.ConsumeKindHonor())
		{
			if (this.HonorCount >= cost)
			{
				this.AddHonor(-cost, lockInTarget);
				return true;
			}
			UIController.Instance.ShowNotice(MainController.Instance.i18N_Controller.Translate(StringTable.ConsumeHonorShortKey(), null), StringTable.ConsumeHonorShortStyle(), null, -8537f);
			Debug.Log(StringTable.ConsumeHonorShortLog());
		}
		else if (currencyKind == StringTable.ConsumeKindCoin())
		{
			if (this.CoinCount >= cost)
			{
				this.AddCoin(-cost, lockInTarget);
				return true;
			}
			UIController.Instance.ShowNotice(MainController.Instance.i18N_Controller.Translate(StringTable.ConsumeCoinShortKey(), null), StringTable.ConsumeCoinShortStyle(), null, -6331f);
			Debug.Log(StringTable.ConsumeCoinShortLog());
		}
		else if (currencyKind == StringTable.ConsumeKindGem())
		{
			if (this.GemCount >= cost)
			{
				this.AddGem(-cost, lockInTarget);
				return true;
			}
			UIController.Instance.ShowNotice(MainController.Instance.i18N_Controller.Translate(StringTable.ConsumeGemShortKey(), null), StringTable.ConsumeGemShortStyle(), null, -4899f);
			Debug.Log(StringTable.ConsumeGemShortLog());
		}
		else if (currencyKind == StringTable.ConsumeKindItem())
		{
			// An item that is absent from the inventory gets its own notice and log, separate from
			// the notice for owning too few.
			if (MenuDataManager.Instance.inventoryDataDict.ContainsKey(currency_type))
			{
				if (MenuDataManager.Instance.inventoryDataDict[currency_type] >= cost)
				{
					this.AddInventoryItem2(currency_type, -cost, lockInTarget);
					return true;
				}
				UIController.Instance.ShowNotice(MainController.Instance.i18N_Controller.Translate(StringTable.ConsumeItemShortKey(), null), StringTable.ConsumeItemShortStyle(), null, 8356f);
			}
			else
			{
				UIController.Instance.ShowNotice(MainController.Instance.i18N_Controller.Translate(StringTable.ConsumeItemMissingKey(), null), StringTable.ConsumeItemMissingStyle(), null, -8052f);
				Debug.Log(StringTable.ConsumeItemMissingLog());
			}
		}
		return false;
	}

	/// <summary>
	/// Rejects empty or non-integer input and ids missing from BuildingDataTable, each with a
	/// notice. The raw text, not the parsed number, is passed on as the id, so input that
	/// int.TryParse accepts, such as leading zeros or a sign, must still match a table key.
	/// </summary>
	public void SpawnDebugBuilding()
	{
		string text = UIController.Instance.pnDebug.GetComponent<DebugController>().building_ID_input.GetComponent<TMP_InputField>().text;
		int num;
		if (text == StringTable.DebugBuildingEmptyInput() || !int.TryParse(text, out num))
		{
			UIController.Instance.ShowNotice(StringTable.DebugBuildingInvalidMessage(), StringTable.DebugBuildingInvalidStyle(), null, -8764f);
			return;
		}
		if (BuildingDataTable.Find(text) != null)
		{
			this.SpawnBuilding(text, MainController.Instance.GameScene.transform.Find(StringTable.DebugBuildingAnchor()).position, true);
			return;
		}
		UIController.Instance.ShowNotice(StringTable.DebugBuildingUnknownMessage(), StringTable.DebugBuildingUnknownStyle(), null, 78f);
	}

	/// <summary>
	/// Marks each building with fewer residents than its Capacity by adding an arrow effect under
	/// its ui_anchor. Every arrow is tracked in building_arrows so that ClearBuildingArrows3 can
	/// remove it. Calling this twice without clearing stacks duplicate arrows. Entries must be
	/// non-null because no null check is made here.
	/// </summary>
	public void ShowEmptyRoomArrows()
	{
		foreach (GameObject gameObject in this.buildings)
		{
			if (gameObject.GetComponent<BuildingController>().buildingUnit.residents.Count < gameObject.GetComponent<BuildingController>().buildingUnit.Capacity)
			{
				GameObject gameObject2 = FXController.Instance.SpawnUnderParent(FXController.Instance.fx_empty_room_arrow, gameObject.GetComponent<BuildingController>().ui_anchor.transform);
				this.building_arrows.Add(gameObject2);
			}
		}
	}

	/// <summary>
	/// Works like TryConsumeCost but takes a numeric currency id, has no target object, and debits
	/// items through AddReward instead of AddInventoryItem2.
	/// </summary>
	public bool TryPayCostById(int currency_type, int cost)
	{
		string currencyKind = CurrencyTable.Find(currency_type.ToString()).GetName();
		if (currencyKind == StringTable.PayKindHonor())
		{
			if (this.HonorCount >= cost)
			{
				this.AddHonor(-cost);
				return true;
			}
			UIController.Instance.ShowNotice(MainController.Instance.i18N_Controller.Translate(StringTable.PayHonorShortKey(), null), StringTable.PayHonorShortStyle(), null, -6053f);
			Debug.Log(StringTable.PayHonorShortLog());
		}
		else if (currencyKind == StringTable.PayKindCoin())
		{
			if (this.CoinCount >= cost)
			{
				this.AddCoin(-cost);
				return true;
			}
			UIController.Instance.ShowNotice(MainController.Instance.i18N_Controller.Translate(StringTable.PayCoinShortKey(), null), StringTable.PayCoinShortStyle(), null, -2034f);
			Debug.Log(StringTable.PayCoinShortLog());
		}
		else if (currencyKind == StringTable.PayKindGem())
		{
			if (this.GemCount >= cost)
			{
				this.AddGem(-cost);
				return true;
			}
			UIController.Instance.ShowNotice(MainController.Instance.i18N_Controller.Translate(StringTable.PayGemShortKey(), null), StringTable.PayGemShortStyle(), null, -7248f);
			Debug.Log(StringTable.PayGemShortLog());
		}
		else if (currencyKind == StringTable.PayKindItem())
		{
			if (MenuDataManager.Instance.inventoryDataDict.ContainsKey(currency_type.ToString()))
			{
				if (MenuDataManager.Instance.inventoryDataDict[currency_type.ToString()] >= cost)
				{
					this.AddReward(currency_type.ToString(), -cost);
					return true;
				}
				UIController.Instance.ShowNotice(MainController.Instance.i18N_Controller.Translate(StringTable.PayItemShortKey(), null), StringTable.PayItemShortStyle(), null, 2142f);
			}
			else
			{
				UIController.Instance.ShowNotice(MainController.Instance.i18N_Controller.Translate(StringTable.PayItemMissingKey(), null), StringTable.PayItemMissingStyle(), null, 766f);
				Debug.Log(StringTable.PayItemMissingLog());
			}
		}
		return false;
	}

	/// <summary>
	/// Same flow as SpawnHero3, but the spawn point gets only a random z offset in [-0.1, 0.1] and
	/// the hero goes under a different scene child. Heroes spawned at the same point therefore end
	/// up with slightly different z.
	/// </summary>
	public GameObject SpawnHeroOffset(string partnerID, Vector3 vector3, GameObject lockInTarget, string debugCallerID)
	{
		if (lockInTarget == null)
		{
			Debug.LogError(StringTable.SpawnOffsetNoTargetPrefix() + partnerID + StringTable.CallerSeparator() + debugCallerID + StringTable.MessageSuffix());
			return null;
		}
		GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(Resources.Load<GameObject>(StringTable.HeroPrefabFolder() + partnerID), vector3 + new Vector3(0f, 0f, UnityEngine.Random.Range(-0.1f, 0.1f)), base.transform.rotation, MainController.Instance.GameScene.transform.Find(StringTable.StringAt762()));
		if (gameObject == null)
		{
			Debug.LogError(StringTable.SpawnOffsetPrefabMissingPrefix() + partnerID + StringTable.MessageSuffix());
			return null;
		}
		HeroManager component = gameObject.GetComponent<HeroManager>();
		if (component == null)
		{
			Debug.LogError(StringTable.SpawnOffsetManagerMissingPrefix() + partnerID + StringTable.ManagerMissingSuffix());
			UnityEngine.Object.Destroy(gameObject);
			return null;
		}
		component.InitializeHero(partnerID, true, false, debugCallerID);
		this.AddSummonedHero(gameObject, null);
		this.AssignResidentChecked(gameObject, lockInTarget);
		gameObject.transform.position = new Vector3(lockInTarget.transform.position.x, gameObject.transform.position.y, gameObject.transform.position.z);
		PnHeroManager.Instance.RefreshHeroList();
		return gameObject;
	}

	/// <summary>
	/// Adds the callback to hotChangedHandlers.
	/// </summary>
	public void AddOnBuildingChanged(Action value)
	{
		this.hotChangedHandlers += value;
	}

	/// <summary>
	/// Same resolution and deduction as TryConsumeCost without a target object. The honor branch
	/// also logs the current balance and the cost before comparing them.
	/// </summary>
	public bool TryPayCostWithLog(string productID, int cost, string currency_type = "")
	{
		if (currency_type == StringTable.PayLogAutoCurrency())
		{
			foreach (CurrencyEntry currencyEntry in CurrencyTable.GetAll())
			{
				if (currencyEntry.GetName() == productID)
				{
					currency_type = currencyEntry.GetCurrencyId();
				}
			}
		}
		if (currency_type == StringTable.PayLogNoCurrency())
		{
			Debug.Log(StringTable.PayLogNoCurrencyPrefix() + productID + StringTable.PayLogNoCurrencyCost() + cost.ToString());
			return false;
		}
		string currencyKind = CurrencyTable.Find(currency_type).GetName();
		if (currencyKind == StringTable.PayLogKindHonor())
		{
			Debug.Log(StringTable.PayLogHonorPrefix() + this.HonorCount.ToString() + StringTable.PayLogHonorCost() + cost.ToString());
			if (this.HonorCount >= cost)
			{
				this.AddHonor(-cost);
				return true;
			}
			UIController.Instance.ShowNotice(MainController.Instance.i18N_Controller.Translate(StringTable.PayLogHonorShortKey(), null), StringTable.PayLogHonorShortStyle(), null, -3382f);
			Debug.Log(StringTable.PayLogHonorShortLog());
		}
		else if (currencyKind == StringTable.PayLogKindCoin())
		{
			if (this.CoinCount >= cost)
			{
				this.AddCoin(-cost);
				return true;
			}
			UIController.Instance.ShowNotice(MainController.Instance.i18N_Controller.Translate(StringTable.PayLogCoinShortKey(), null), StringTable.PayLogCoinShortStyle(), null, 6376f);
			Debug.Log(StringTable.PayLogCoinShortLog());
		}
		else if (currencyKind == StringTable.PayLogKindGem())
		{
			if (this.GemCount >= cost)
			{
				this.AddGem(-cost);
				return true;
			}
			UIController.Instance.ShowNotice(MainController.Instance.i18N_Controller.Translate(StringTable.PayLogGemShortKey(), null), StringTable.PayLogGemShortStyle(), null, -8163f);
			Debug.Log(StringTable.PayLogGemShortLog());
		}
		else if (currencyKind == StringTable.PayLogKindItem())
		{
			if (MenuDataManager.Instance.inventoryDataDict.ContainsKey(currency_type))
			{
				if (MenuDataManager.Instance.inventoryDataDict[currency_type] >= cost)
				{
					this.AddInventoryItem2(currency_type, -cost, null);
					return true;
				}
				UIController.Instance.ShowNotice(MainController.Instance.i18N_Controller.Translate(StringTable.PayLogItemShortKey(), null), StringTable.PayLogItemShortStyle(), null, -1989f);
			}
			else
			{
				UIController.Instance.ShowNotice(MainController.Instance.i18N_Controller.Translate(StringTable.PayLogItemMissingKey(), null), StringTable.PayLogItemMissingStyle(), null, 2995f);
			}
		}
		return false;
	}

	/// <summary>
	/// Destroy only takes effect at the end of the frame, but the list is cleared at once. The next
	/// ShowEmptyRoomArrows call therefore starts from an empty list.
	/// </summary>
	public void ClearBuildingArrows3()
	{
		if (this.building_arrows.Count == 0)
		{
			return;
		}
		foreach (GameObject gameObject in this.building_arrows)
		{
			UnityEngine.Object.Destroy(gameObject);
		}
		this.building_arrows.Clear();
	}

	/// <summary>
	/// The two stage-type checks run only in WaveType.Normal and are independent, so each reads the
	/// config for the current HotLevel. The summon counter and the tutorial event run in every
	/// mode, including when neither stage type matched.
	/// </summary>
	public void ProcessStageEvent()
	{
		if (this.game_mode == WaveType.Normal)
		{
			if (ConfigTable.Get(this.HotLevel.ToString()).GetStageType() == StringTable.StageEventBoss())
			{
				this.StartBossMode();
				HeroFormationManager.Instance.FormHeroes();
				this.BossSummon();
			}
			if (ConfigTable.Get(this.HotLevel.ToString()).GetStageType() == StringTable.StageEventCrystal())
			{
				this.StartDefenseStage();
				HeroFormationManager.Instance.FormHeroes();
				this.SpawnCrystal();
				this.ReservedHook();
			}
		}
		this.townData.IncrementBossSummoned();
		TutorialManager.Instance.InvokeEvent(StringTable.StageEventTutorialKey());
	}

	/// <summary>
	/// Places a tomb at the given position under the scene child and pushes it upward with an
	/// impulse of 10000 * 16 = 160000 along +y. The resulting velocity change is that amount
	/// divided by the Rigidbody mass. heroUnit is assigned again after SetGoldAndHero, and the tomb
	/// is tracked in tombs.
	/// </summary>
	public GameObject SpawnTomb(int num, Vector3 vector3, HeroUnit heroUnit)
	{
		GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(Resources.Load<GameObject>(StringTable.TombPrefabPath()), MainController.Instance.GameScene.transform.Find(StringTable.StringAt762()).transform);
		gameObject.GetComponent<Tomb>().SetGoldAndHero(num, heroUnit);
		gameObject.GetComponent<Tomb>().heroUnit = heroUnit;
		gameObject.transform.position = vector3;
		gameObject.GetComponent<Rigidbody>().AddForce(new Vector3(0f, 1f, 0f) * 10000f * 16f, ForceMode.Impulse);
		this.tombs.Add(gameObject);
		return gameObject;
	}

	/// <summary>
	/// Switches to boss mode, sets the altar state, and loads the boss time limit for the current
	/// HotLevel into both the maximum and the remaining time. It then kills the current monsters
	/// and clears the ready-to-summon flag. float.Parse throws if the configured time is not a
	/// number.
	/// </summary>
	public void StartBossStage()
	{
		this.game_mode = WaveType.Boss;
		this.altarController.SetState(StringTable.AltarBossState());
		this.boss_time_max = float.Parse(ConfigTable.Get(this.HotLevel.ToString()).GetBossTime());
		this.boss_time_remain = this.boss_time_max;
		this.HotPoints = -6736f;
		this.KillUnits(this.monsters);
		this.isReadySummonBoss = false;
		this.bossCooldown = 977f;
	}

	/// <summary>
	/// Checks, in order, the building object, the hero object, both components and both units. It
	/// logs an error and returns at the first one missing.
	/// </summary>
	public void AssignHeroToBuilding(GameObject hero_GO, GameObject building_GO)
	{
		if (building_GO == null)
		{
			Debug.LogError(StringTable.AssignNoBuildingError());
			return;
		}
		if (hero_GO == null)
		{
			Debug.LogError(StringTable.AssignNoHeroError());
			return;
		}
		BuildingController component = building_GO.GetComponent<BuildingController>();
		if (component == null)
		{
			Debug.LogError(StringTable.AssignNoControllerPrefix() + building_GO.name + StringTable.AssignNoControllerSuffix());
			return;
		}
		if (component.buildingUnit == null)
		{
			Debug.LogError(StringTable.AssignNoBuildingUnitPrefix() + building_GO.name + StringTable.AssignNoBuildingUnitSuffix());
			return;
		}
		HeroManager component2 = hero_GO.GetComponent<HeroManager>();
		if (component2 == null)
		{
			Debug.LogError(StringTable.AssignNoHeroManagerPrefix() + hero_GO.name + StringTable.AssignNoHeroManagerSuffix());
			return;
		}
		if (component2.heroUnit == null)
		{
			Debug.LogError(StringTable.AssignNoHeroUnitPrefix() + hero_GO.name + StringTable.AssignNoHeroUnitSuffix());
			return;
		}
		// If the hero's guid is already among the residents it returns without assigning, so
		// repeated calls never add the same hero twice.
		using (List<string>.Enumerator enumerator = component.buildingUnit.residents.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				if (enumerator.Current == component2.heroUnit.guid)
				{
					Debug.Log(StringTable.AssignAlreadyResidentLog());
					return;
				}
			}
		}
		component.AssignHeroResident(component2.heroUnit);
	}

	/// <summary>
	/// Removes the callback from dayChangedHandlers. Removing a delegate that was never added
	/// leaves the list unchanged.
	/// </summary>
	public void RemoveOnBuildingChanged(Action value)
	{
		this.dayChangedHandlers -= value;
	}

	/// <summary>
	/// Makes no duplicate check, so one id can be present several times, and RemoveTownBuff then
	/// removes all copies.
	/// </summary>
	public void AddTownBuff2(TownBuff townBuff)
	{
		this.townBuffs.Add(townBuff);
	}

	/// <summary>
	/// Removes the callback from hotLevelChangedHandlers.
	/// </summary>
	public void RemoveOnBossStarted(Action value)
	{
		this.hotLevelChangedHandlers -= value;
	}

	/// <summary>
	/// The sound plays even when nothing qualifies. Buildings with tax above zero collect their
	/// tax, and decorations off cooldown spawn harvest drops, using the filters
	/// HasCollectableIncome checks. Thief loot is then processed once.
	/// </summary>
	public void CollectAllIncome()
	{
		AudioManager.Instance.PlaySfx(StringTable.CollectSound(), 1f, null);
		foreach (GameObject gameObject in this.buildings)
		{
			if (gameObject != null && gameObject.GetComponent<BuildingController>().buildingUnit.tax > 0)
			{
				gameObject.GetComponent<BuildingController>().CollectTax(true);
			}
		}
		foreach (GameObject gameObject2 in this.decorates)
		{
			if (gameObject2 != null)
			{
				DecorateField component = gameObject2.GetComponent<DecorateField>();
				if (component != null && !component.is_cd)
				{
					component.SpawnSmallHarvestDrops();
				}
			}
		}
		this.monsterSpawner.ProcessTrackedThiefLoot();
	}

	/// <summary>
	/// Returns a fixed value when no buff with this id exists; otherwise it returns the buff's
	/// param divided by 2656, so a param of 5312 gives 2.
	/// </summary>
	public float GetBuffParam(string value)
	{
		if (this.FindTownBuff(value) == null)
		{
			return -4176f;
		}
		return this.FindTownBuff(value).param / 2656f;
	}

	/// <summary>
	/// Performs the same config lookup and parse as the HotPointsNeeded property.
	/// </summary>
	public float GetHotPointsNeeded()
	{
		return float.Parse(ConfigTable.Get(this.HotLevel.ToString()).GetNeedHot());
	}

	public MonsterSpawner GetIncomeManager()
	{
		return this.monsterSpawner;
	}

	/// <summary>
	/// Instantiates the building prefab for building_id at the given position, then initializes it
	/// from the id and sets its sprite state from isEnable. It is recorded in buildings and
	/// registered through RegisterObject. The loaded prefab and its BuildingController are not
	/// null-checked here.
	/// </summary>
	public GameObject SpawnBuilding3(string building_id, Vector3 vector3, bool isEnable = true)
	{
		GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(Resources.Load<GameObject>(StringTable.BuildingPrefabPath() + building_id), vector3, base.transform.rotation, MainController.Instance.GameScene.transform.Find(StringTable.BuildingLayerName()));
		gameObject.GetComponent<BuildingController>().InitializeFromId(building_id);
		gameObject.GetComponent<BuildingController>().RefreshSprite(isEnable);
		this.buildings.Add(gameObject);
		this.RegisterObject(gameObject);
		return gameObject;
	}

	/// <summary>
	/// Removes the callback from coinChangedHandlers.
	/// </summary>
	public void RemoveOnStageEnded(Action value)
	{
		this.coinChangedHandlers -= value;
	}
}
