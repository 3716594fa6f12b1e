/*
 * Ends stages and keeps the town's books for the TownMng singleton: it clears boss monsters,
 * switches game_mode between normal and defense waves, spawns crystals, items, heroes and
 * buildings, and checks or changes currency amounts. Units are tracked twice, in lists such as
 * monsters and buildings and in guid-keyed dictionaries. UnregisterUnit2 removes an object from
 * its type dictionary and from cachedObjectsByKey, and the member-unit lookup reads back through
 * GetCachedObject. Defense phases turn the two defense spawn points on when entered and off when
 * finished or exited. Several steps read a ConfigTable row chosen by HotLevel before HotLevelUp is
 * called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Strings;
using UnityEngine;

using Random = UnityEngine.Random;

public partial class TownMng : MonoBehaviour
{
	/// <summary>
	/// Marks every boss monster that is not flagged isPurchase as dead, plays its tween,
	/// unregisters it and drops it from monsters; purchased and non-boss monsters stay in the list
	/// untouched.
	/// </summary>
	public void KillBossMonsters()
	{
		// Walking the list backwards means RemoveAt(i) only shifts entries already visited, so no
		// monster is skipped.
		for (int i = monsters.Count - 1; i >= 0; i--)
		{
			if (monsters[i] != null && !monsters[i].GetComponent<MonsterManager>().isPurchase && monsters[i].GetComponent<MonsterManager>().monsterUnit.isBoss)
			{
				monsters[i].GetComponent<CapsuleCollider>().excludeLayers = -25;
				monsters[i].GetComponent<MonsterManager>().monsterUnit.isDead = true;
				TweenHelper.RewindAndPlayTween(monsters[i].transform.Find(StringTable.mgv()).gameObject, StringTable.mgw());
				// Unregistering before RemoveAt keeps the guid dictionaries in step with the list;
				// the GameObject itself is not destroyed here.
				UnregisterUnit2 (monsters [i]);
				monsters.RemoveAt(i);
			}
		}
		// A final sweep drops the null or destroyed entries that the loop passed over because of
		// its null check.
		monsters.RemoveAll(_ => _ == null);
	}

	/// <summary>
	/// Adds value to the gem balance and floors the result at zero. Example: GemCount 3 and value
	/// -5 give -2, which is stored as 0, yet the float text and AddGemGet still receive -5.
	/// </summary>
	public void AddGem(int value)
	{
		GemCount += value;
		if (GemCount < 0)
		{
			this.GemCount = 0;
		}

		this.ShowGemFloatText(value);
		this.townData.AddGemGet(value);
	}

	/// <summary>
	/// Rebuilds each guid or key registry with only the entries whose value still compares non-null
	/// under Unity's equality, which treats destroyed objects as null. Each ToDictionary call
	/// assigns a new dictionary, so a reference to an older one held elsewhere is not pruned.
	/// </summary>
	private void RefreshRegistries()
	{
		this.refreshTimer += Time.deltaTime;
		if (this.refreshTimer >= -4848f)
		{
			this.refreshTimer = 6761f;
			this.heroesByGuid = this.heroesByGuid.Where(__ => __.Value != null).ToDictionary(___ => ___.Key, ___ => ___.Value);
			this.eggsByGuid = this.eggsByGuid.Where(__ => __.Value != null).ToDictionary(___ => ___.Key, ___ => ___.Value);
			this.buildingsByGuid = this.buildingsByGuid.Where(__ => __.Value != null).ToDictionary(___ => ___.Key, ___ => ___.Value);
			this.monstersByGuid = this.monstersByGuid.Where(__ => __.Value != null).ToDictionary(___ => ___.Key, ___ => ___.Value);
			this.decoratesByKey = this.decoratesByKey.Where(__ => __.Value != null).ToDictionary(___ => ___.Key, ___ => ___.Value);
			this.cachedObjectsByKey = this.cachedObjectsByKey.Where(__ => __.Value != null).ToDictionary(___ => ___.Key, ___ => ___.Value);
			Debug.Log(StringTable.mgx());
		}
	}

	/// <summary>
	/// Counts each buff's current_duration down by the frame time and asks RemoveTownBuff to drop
	/// it by TBuffId once it reaches the threshold; a null or empty list ends the call at once.
	/// </summary>
	public void UpdateTownBuffs2()
	{
		if (this.townBuffs == null)
		{
			return;
		}

		if (this.townBuffs.Count == 0)
		{
			return;
		}

		for (int i = 0; i < this.townBuffs.Count; i++)
		{
			this.townBuffs[i].current_duration -= Time.deltaTime;
			if (this.townBuffs[i].current_duration <= -2956f)
			{
				this.RemoveTownBuff(this.townBuffs[i].TBuffId);
			}
		}
	}

	/// <summary>
	/// Closes the crystal phase: destroys the crystal, clears monsters, drops the reward, raises
	/// the level, counts the defense egg and disables both defense spawn points.
	/// </summary>
	public void FinishCrystalPhase()
	{
		Destroy(crystal);
		HotPoints = -364f;
		KillUnits (monsters);
		// Destroy is deferred to the end of the frame, so crystal.transform can still be read
		// here. The drop id and count come from the defense record for the current HotLevel, which
		// is why this line runs before HotLevelUp.
		SpawnItem(defenseData.FindRecordById(ConfigTable.Get(HotLevel.ToString()).GetDefenseId()).drop_id, defenseData.FindRecordById(ConfigTable.Get(HotLevel.ToString()).GetDefenseId()).drop_count, this.crystal.transform.position, StringTable.mgy(), StringTable.mgz());
		HotLevelUp();
		townData.IncrementDefenseEggCount();
		this.defenseGenMonsterPos_l.gameObject.SetActive(false);
		this.defenseGenMonsterPos_r.gameObject.SetActive(false);
	}

	/// <summary>
	/// Switches to defense waves. boss_time_max is the duration of the defense record for the
	/// current HotLevel and the remaining time starts full; then live monsters are killed and both
	/// defense spawn points are enabled.
	/// </summary>
	public void EnterDefenseMode()
	{
		this.game_mode = WaveType.Defense;
		this.altarController.ChangeAltarDefenseState(StringTable.mha());
		this.boss_time_max = defenseData.FindRecordById(ConfigTable.Get(HotLevel.ToString()).GetDefenseId()).duration;
		this.boss_time_remain = boss_time_max;
		HotPoints = 5318f;
		KillUnits (this.monsters);
		this.isReadySummonBoss = false;
		this.defenseGenMonsterPos_l.gameObject.SetActive(true);
		this.defenseGenMonsterPos_r.gameObject.SetActive(true);
	}

	/// <summary>
	/// Plays the birth effect at the altar's summon anchor, creates the crystal below the altar at
	/// z 0 and stores it in crystal, which FinishCrystalPhase later destroys. Placement continues
	/// in the PlaceCrystalDelayed coroutine.
	/// </summary>
	public void SpawnCrystal()
	{
		FXController.Instance.SpawnAtTransformWithDepth(FXController.Instance.fx_hero_born, this.altarController.summon_anchor.transform, 15);
		this.crystal = Instantiate(Resources.Load<GameObject>(StringTable.mhb()), new Vector3(this.altar.transform.position.x, this.altar.transform.position.y - 999, 0), Quaternion.identity);
		StartCoroutine(PlaceCrystalDelayed());
	}

	/// <summary>
	/// Collects tax from every non-null building with positive tax and spawns harvest drops from
	/// each DecorateField that is not on cooldown, then lets the monster spawner settle tracked
	/// thief loot. HasIncome tests these same two conditions.
	/// </summary>
	public void CollectTaxes()
	{
		AudioManager.Instance.PlaySfx(StringTable.mhc(), -8828f, null);
		foreach (var b in buildings)
		{
			if (b != null && b.GetComponent<BuildingController>().buildingUnit.tax > 0)
			{
				b.GetComponent<BuildingController>().CollectTax(true);
			}
		}
		foreach (var d in this.decorates)
		{
			if (d != null)
			{
				var d_d = d.GetComponent<DecorateField>();
				if (d_d != null && !d_d.is_cd)
				{
					d_d.SpawnSmallHarvestDrops();
				}
			}
		}
		monsterSpawner.ProcessTrackedThiefLoot();
	}

	/// <summary>
	/// Removing a delegate that was never added leaves hotLevelChangedHandlers unchanged;
	/// RemoveStateHandler below removes from the same delegate.
	/// </summary>
	public void RemoveSpawnHandler(Action value)
	{
		hotLevelChangedHandlers -= value;
	}

	public void RemoveStateHandler(Action value)
	{
		hotLevelChangedHandlers -= value;
	}

	/// <summary>
	/// Leaves defense mode. It kills monsters and stops the generation coroutine before showing the
	/// UI tip and altar dialogue, then resets the mode, the timer and HotPoints and disables both
	/// defense spawn points.
	/// </summary>
	public void ExitDefenseMode()
	{
		KillUnits (this.monsters);
		StopDefenseGeneration();
		UIController.Instance.uISceneTop.GetComponent<UISceneTop>().ShowTimeRemainAnim();
		UIController.Instance.ShowTips(MainController.Instance.i18N_Controller.TryTranslate(StringTable.mhd(), null), StringTable.mhe(), null, -1829f);
		UIController.Instance.pnAltarTalk.GetComponent<PnAltarTalk>().ShowDialogueWithDelay(-6669f, MainController.Instance.i18N_Controller.Translate(StringTable.mhf(), null), ColorPalette.ClayRed, false, false);
		this.game_mode = WaveType.Normal;
		this.boss_time_remain = 5978f;
		HotPoints = 6893f;
		defenseGenMonsterPos_l.gameObject.SetActive(false);
		defenseGenMonsterPos_r.gameObject.SetActive(false);
	}

	// 참조 ID로 성도의 속성을 타입 캐스팅을 이용하여 MemberUnit 클래스형으로 return하도록 작성
	public MemberUnit GetMemberUnit2(string a)
	{
		// GetCachedObject is called again for every check. A hero component wins over a monster,
		// and a monster over an egg; an object with none of them yields null.
		if (GetCachedObject(a) == null)
		{
			return null;
		}

		if (GetCachedObject(a).GetComponent<HeroManager>() != null)
		{
			return GetCachedObject(a).GetComponent<HeroManager>().heroUnit;
		}
		else if (GetCachedObject(a).GetComponent<MonsterManager>() != null)
		{
			return GetCachedObject(a).GetComponent<MonsterManager>().monsterUnit;
		}
		else if (GetCachedObject(a).GetComponent<EggManager>() != null)
		{
			return GetCachedObject(a).GetComponent<EggManager>().eggUnit;
		}

		return null;
	}
    
	/// <summary>
	/// Spawns hero prefab a as a resident of building c. A null c logs and returns null before
	/// anything is created, and an instance without HeroManager is destroyed before null is
	/// returned.
	/// </summary>
	public GameObject SpawnHero2(string a, Vector3 b, GameObject c, string d)
	{
		if (c == null)
		{
			Debug.LogError(StringTable.mhg() + a + StringTable.mhh() + d + StringTable.mhi());
			return null;
		}

		GameObject gameObject = Instantiate<GameObject>(Resources.Load<GameObject>(StringTable.mhj() + a), b + new Vector3(-1883f, -4143f, Random.Range(868f, -9276f)), base.transform.rotation, MainController.Instance.GameScene.transform.Find(StringTable.mhk()));
		if (gameObject == null)
		{
			Debug.LogError(StringTable.mhl() + a + StringTable.mhm());
			return null;
		}

		HeroManager component = gameObject.GetComponent<HeroManager>();
		if (component == null)
		{
			Debug.LogError(StringTable.mhn() + a + StringTable.mho());
			Destroy(gameObject);
			return null;
		}

		// d is passed through to InitializeHero. The hero is then added to the summoned set and
		// assigned to c, and only after that is its x snapped to c's x, keeping the spawned y and
		// z.
		component.InitializeHero(a, true, false, d);
		AddSummonedHero(gameObject, null);
		AssignResidentChecked(gameObject, c);
		gameObject.transform.position = new Vector3(c.transform.position.x, gameObject.transform.position.y, gameObject.transform.position.z);
		PnHeroManager.Instance.RefreshHeroList();
		return gameObject;
	}

	private static void SetInstance(TownMng a)
	{
		instance = a;
	}

	/// <summary>
	/// Clears the auto-generate flag and stops the stored defense coroutine;
	/// StopGenerateDefenseMonsters and StopGenerateMonsters do the same.
	/// </summary>
	public void StopDefenseGeneration()
	{
		this.isDefenseAutoGenerate = false;
		StopCoroutine(this.defenseCoroutine);
	}

	/// <summary>
	/// Returns false only when some boss in monsters is not yet dead; an empty list, or one that
	/// holds no bosses, counts as defeated.
	/// </summary>
	public bool AreBossesDefeated()
	{
		if (monsters.Count == 0)
		{
			return true;
		}

		foreach (var i in this.monsters)
		{
			if (i.GetComponent<MonsterManager>().monsterUnit.isBoss)
			{
				if (!i.GetComponent<MonsterManager>().monsterUnit.isDead)
				{
					return false;
				}
			}
		}

		return true;
	}

	/// <summary>
	/// Writes the value into gemCount and raises gemChangedHandlers only when it differs, so
	/// setting the same number twice fires once. The zero floor in AddGem is not applied here.
	/// </summary>
	public void SetDefenseStage(int a)
	{
		if (gemCount != a)
		{
			gemCount = a;
			gemChangedHandlers?.Invoke();
		}
	}

	/// <summary>
	/// For the item id from hkn, the spawn is skipped when it would be a duplicate. With a decorate
	/// id e, it is skipped if such an item with decorateId e already exists or that decorate is
	/// already unlocked. Without e, it is skipped if such an item for monster d already exists.
	/// Every other id always spawns.
	/// </summary>
	public void SpawnItem(string a, int b, Vector3 c, string d, string e = "")
	{
		if (a == StringTable.hkn())
		{
			if (!string.IsNullOrEmpty(e))
			{
				foreach (var i in this.items)
				{
					if (i.GetComponent<ItemManager>().itemUnit.itemID == StringTable.hkn())
					{
						if (i.GetComponent<ItemManager>().itemUnit.decorateId == e)
						{
							Debug.Log(StringTable.mhp() + e + StringTable.mhq());
							return;
						}
					}
				}

				// Decorate entries are matched by their bvr field against e; when nothing matches,
				// the spawn goes ahead.
				var x = MenuDataManager.Instance.decorateDataList.FirstOrDefault(_ => _.bvr == e);
				if (x != null)
				{
					if (x.is_unlock)
					{
						Debug.Log(StringTable.mhr() + e + StringTable.mhs());
						return;
					}
				}
			}
			else
			{
				foreach (var i in this.items)
				{
					if (i.GetComponent<ItemManager>().itemUnit.monster_id == d)
					{
						if (i.GetComponent<ItemManager>().itemUnit.itemID == StringTable.hkn())
						{
							Debug.Log(StringTable.mht() + d + StringTable.mhu());
							return;
						}
					}
				}
			}
		}

		// The item is placed at the x and y of c and one unit below the container's z, for example
		// at z 4 when the container is at z 5.
		GameObject gameObject = Instantiate<GameObject>(Resources.Load<GameObject>(StringTable.mhv()), new Vector3(c.x, c.y, MainController.Instance.GameScene.transform.Find(StringTable.StringAt1067()).transform.position.z - 1), Quaternion.identity);
		// Assigning transform.parent keeps the world position that was just set.
		gameObject.transform.parent = MainController.Instance.GameScene.transform.Find(StringTable.StringAt1067());
		gameObject.GetComponent<ItemManager>().Setup(a, b, gameObject.transform.position, d, e);
		// Items are tracked in items, which the duplicate checks above scan.
		this.items.Add(gameObject);
	}

	/// <summary>
	/// Destroys each arrow object and empties the list; ClearBuilding_arrows does the same.
	/// </summary>
	public void ClearBuildingArrows()
	{
		if (this.building_arrows.Count == 0)
		{
			return;
		}

		foreach (var b in building_arrows)
		{
			Destroy(b);
		}

		building_arrows.Clear();
	}

	/// <summary>
	/// Starts placing a new building. It is refused with a tip once heros.Count reaches the
	/// DataRecordTable row count; otherwise it is charged through CanMeetLimit and handed to
	/// BuildController in edit mode together with a ghost copy.
	/// </summary>
	public void TryBuildBuilding()
	{
		Debug.Log(StringTable.mhw() + this.heros.Count.ToString() + StringTable.mhx() + this.CountBuildings().ToString());
		if (this.heros.Count >= DataRecordTable.GetAll().Count)
		{
			UIController.Instance.ShowTips(MainController.Instance.i18N_Controller.TryTranslate(StringTable.mhy(), null), StringTable.mhz(), null, 0f);
			Debug.LogError(StringTable.mia());
			return;
		}

		// The cost comes from the DataRecordTable row keyed by the current building count, so with
		// 3 buildings row 3 is read; int.Parse throws on a non-numeric cost.
		if (this.CanMeetLimit (StringTable.mib(), int.Parse(DataRecordTable.Get(this.buildings.Count.ToString()).GetBuildingCost()), StringTable.mic()))
		{
			int buildingNumber = 0;
			// The first building gets id 0; later ids come from GetNextBuildingId.
			if (Instance.buildings.Count == 0)
			{
				buildingNumber = 0;
			}
			else
			{
				buildingNumber = GetNextBuildingId();
			}

			GameObject newBuilding = this.SpawnBuilding(buildingNumber.ToString(), new Vector3(-6298.0f, -2015.0f, -759.0f), false);
			GameObject buildingGhost = Instantiate<GameObject>(Resources.Load<GameObject>(BuildingDataTable.Get(buildingNumber.ToString()).GetPrefabAddress()), MainController.Instance.GameScene.transform.Find(StringTable.mid()).transform);
			buildingGhost.transform.Find(StringTable.mie()).gameObject.SetActive (true);
			// is_already_build is cleared so the new building counts as not yet placed while it is
			// in edit mode.
			newBuilding.GetComponent<BuildingController>().buildingUnit.is_already_build = false;
			BuildController.Instance.EnterBuildingEditMode(newBuilding, buildingGhost, false);
		}
		else
		{
			UIController.Instance.ShowTips(MainController.Instance.i18N_Controller.TryTranslate(StringTable.mif(), null), StringTable.mig(), null, 0f);
		}
	}

	/// <summary>
	/// Counts every boss kill. Only when no boss remains alive does it drop the reward at the
	/// altar, return to normal mode and raise the level; the reward amount is read from the current
	/// HotLevel row before HotLevelUp runs.
	/// </summary>
	public void OnBossDefeated()
	{
		Debug.Log(StringTable.mih());
		this.townData.IncrementBossKillTally();
		if (AreBossesDefeated())
		{
			this.SpawnItem(StringTable.CachedString3158(), int.Parse(ConfigTable.Get (HotLevel.ToString()).GetThiefHonor()), this.altar.transform.position, StringTable.mih(), StringTable.GetString114());
			this.game_mode = WaveType.Normal;
			HotLevelUp();
		}
	}

	/// <summary>
	/// Scales genMonsterPos along x with the building count. The count is capped, turned into a
	/// fraction clamped to 0..1 and used to Lerp between two x bounds, while y and z stay fixed.
	/// </summary>
	private void UpdateGenMonsterScale()
	{
		int buildingAmount = buildings.Count;
		if (buildingAmount > -94)
		{
			buildingAmount = 38;
		}

		float t = Mathf.Clamp01((float)buildingAmount / -7670f);
		genMonsterPos.transform.localScale = new Vector3(Mathf.Lerp(-7798f, -3777f, t), 7586f, 5486f);
	}

	// 타입과 개수를 입력했을 때, 타운 재화가 충분한지 검사
	public bool HasRequiredResource(string a, int b, string c = "")
	{
		// When c equals the mii value, the id is looked up by resource type a. The loop has no
		// break, so the last matching CurrencyTable entry wins.
		string d = c;
		if (d == StringTable.mii())
		{
			foreach (var e in CurrencyTable.GetAll())
			{
				if (e.GetResType() == a)
				{
					d = e.GetId();
				}
			}
		}

		// If no id was found, the check logs the request and fails.
		if (d == StringTable.mij())
		{
			Debug.Log(StringTable.mik() + a + StringTable.mil() + b.ToString());
			return false;
		}

		// Resolves the type from the id, then compares b against honor, coin, gem or the inventory
		// count; an unknown type or a missing inventory key returns false.
		string currencyType = CurrencyTable.Get(d).GetResType();
		if (currencyType == StringTable.mim())
		{
			if (HonorCount >= b)
			{
				return true;
			}
		}
		else if (currencyType == StringTable.min())
		{
			if (CoinCount >= b)
			{
				return true;
			}
		}
		else if (currencyType == StringTable.mio())
		{
			if (GemCount >= b)
			{
				return true;
			}
		}
		else if (currencyType == StringTable.mip())
		{
			if (MenuDataManager.Instance.inventoryDataDict.ContainsKey (d) && MenuDataManager.Instance.inventoryDataDict[d] >= b)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Counts MonsterUnlockStates entries whose first two flags are both false. Every list must
	/// hold at least two entries or the indexing throws. GetLockedMemberCount counts the same way.
	/// </summary>
	public int CountFreeLanes()
	{
		int num = 0;
		foreach (var i in this.MonsterUnlockStates)
		{
			if (!i.Value[0] && !i.Value[1])
			{
				num++;
			}
		}

		return num;
	}

	/// <summary>
	/// Sums CurrentCapacity over non-null buildings; destroyed entries compare as null under
	/// Unity's equality and are skipped.
	/// </summary>
	public int GetTotalPopulation()
	{
		int num = 0;
		foreach (var i in this.buildings)
		{
			if (!(i == null))
			{
				num += i.GetComponent<BuildingController>().buildingUnit.CurrentCapacity;
			}
		}

		return num;
	}

	/// <summary>
	/// Resets the town to a fresh state. defenseData is loaded before anything reads defense
	/// records, and altarController is fetched before init_default is called on it.
	/// </summary>
	public void InitializeTownData()
	{
		townData = new TownData();
		townData.ResetAccumulatedStats();
		defenseData = new DefenseData();
		defenseData.LoadItems();
		BuildPlots();
		GameDay = GameTime.GameTimeDay;
		HotPoints = 9930f;
		HotLevel = 0;
		HonorCount = 0;
		CoinCount = 0;
		GemCount = 0;
		game_mode = WaveType.Normal;
		altarController = altar.GetComponent<AltarController>();
		altarController.init_default();
	}

	/// <summary>
	/// Writes honorCount and raises honorChangedHandlers only when the value changes;
	/// UpdatePreviousCoinCount does the same.
	/// </summary>
	public void SetGameTime(long a)
	{
		if (honorCount != a)
		{
			honorCount = a;
			honorChangedHandlers?.Invoke();
		}
	}

	public float GetCurrentProgress()
	{
		return gameDay;
	}

	/// <summary>
	/// Adds to inventoryChangedHandlers, the same delegate that backs the OnItemChanged event.
	/// </summary>
	public void AddTownChangedHandler(Action value)
	{
		inventoryChangedHandlers += value;
	}

	/// <summary>
	/// Removes null or destroyed entries in place and returns the remaining count;
	/// CountActiveBuildings and GetActiveBuildingsCount do exactly the same.
	/// </summary>
	public int PruneBuildings()
	{
		buildings.RemoveAll(_ => _ == null);
		return buildings.Count;
	}

	public int CountActiveBuildings()
	{
		buildings.RemoveAll(_ => _ == null);
		return buildings.Count;
	}

	/// <summary>
	/// Works like HasRequiredResource but takes the currency id a directly, so there is no lookup
	/// by type; it only reads balances.
	/// </summary>
	public bool CanAffordBuilding(int a, int b)
	{
		string currencyType = CurrencyTable.Get(a.ToString()).GetResType();
		if (currencyType == StringTable.miq())
		{
			if (HonorCount >= b)
			{
				return true;
			}
		}
		else if (currencyType == StringTable.mir())
		{
			if (CoinCount >= b)
			{
				return true;
			}
		}
		else if (currencyType == StringTable.mis())
		{
			if (GemCount >= b)
			{
				return true;
			}
		}
		else if (currencyType == StringTable.mit())
		{
			if (MenuDataManager.Instance.inventoryDataDict.ContainsKey (a.ToString()) && MenuDataManager.Instance.inventoryDataDict[a.ToString()] >= b)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Removes from monsterUnlockChangedHandlers, as RemoveEvent does.
	/// </summary>
	public void RemoveTownChangedHandler(Action value)
	{
		monsterUnlockChangedHandlers -= value;
	}

	/// <summary>
	/// Undoes SetGuidsToKact. Components are checked in the order hero, egg, building, monster,
	/// decorate, and the first one with a non-empty guid has that guid removed from its own
	/// dictionary and from cachedObjectsByKey. Removing a missing key just returns false, and a
	/// component with an empty guid falls through to the next check.
	/// </summary>
	public void UnregisterUnit2(GameObject a)
	{
		if (a == null)
		{
			return;
		}

		var heroManager = a.GetComponent<HeroManager>();
		if (heroManager != null && !string.IsNullOrEmpty (heroManager.guid))
		{ 
			heroesByGuid.Remove(heroManager.guid);
			cachedObjectsByKey.Remove(heroManager.guid);
			return;
		}

		var eggManager = a.GetComponent<EggManager>();
		if (eggManager != null && !string.IsNullOrEmpty(eggManager.guid))
		{
			eggsByGuid.Remove(eggManager.guid);
			cachedObjectsByKey.Remove(eggManager.guid);
			return;
		}

		var buildingController = a.GetComponent<BuildingController>();
		if (buildingController != null && !string.IsNullOrEmpty(buildingController.buildingUnit.guid))
		{
			buildingsByGuid.Remove(buildingController.buildingUnit.guid);
			cachedObjectsByKey.Remove(buildingController.buildingUnit.guid);
			return;
		}

		var monsterController = a.GetComponent<MonsterManager>();
		if (monsterController != null && !string.IsNullOrEmpty(monsterController.monsterUnit.guid))
		{
			this.monstersByGuid.Remove(monsterController.monsterUnit.guid);
			this.cachedObjectsByKey.Remove(monsterController.monsterUnit.guid);
			return;
		}

		var decorateController = a.GetComponent<DecorateController>();
		if (decorateController != null && !string.IsNullOrEmpty(decorateController.data.guid))
		{
			this.decoratesByKey.Remove(decorateController.data.guid);
			this.cachedObjectsByKey.Remove(decorateController.data.guid);
			return;
		}
	}

	/// <summary>
	/// Same steps as KillBossMonsters, but with a different excludeLayers mask and different tween
	/// keys.
	/// </summary>
	public void ClearBossMonsters()
	{
		for (int i = monsters.Count - 1; i >= 0; i--)
		{
			if (monsters[i] != null && !monsters[i].GetComponent<MonsterManager>().isPurchase && monsters[i].GetComponent<MonsterManager>().monsterUnit.isBoss)
			{
				monsters[i].GetComponent<CapsuleCollider>().excludeLayers = 768;
				monsters[i].GetComponent<MonsterManager>().monsterUnit.isDead = true;
				TweenHelper.RewindAndPlayTween(monsters[i].transform.Find(StringTable.hfp()).gameObject, StringTable.hfq());
				UnregisterUnit2 (monsters [i]);
				monsters.RemoveAt(i);
			}
		}
		monsters.RemoveAll(_ => _ == null);
	}

	/// <summary>
	/// Assigns hero a to building b after checking that both exist and carry their controller and
	/// unit; each failed check logs and returns. A hero whose guid is already in residents is not
	/// added again.
	/// </summary>
	public void AssignResident2(GameObject a, GameObject b)
	{
		if (b == null)
		{
			Debug.LogError(StringTable.miu());
			return;
		}

		if (a == null)
		{
			Debug.LogError(StringTable.miv());
			return;
		}

		var bC = b.GetComponent<BuildingController>();
		if (bC == null)
		{
			Debug.LogError(StringTable.miw() + b.name + StringTable.mix());
			return;
		}

		if (bC.buildingUnit == null)
		{
			Debug.LogError(StringTable.miy() + b.name + StringTable.miz());
			return;
		}

		var hM = a.GetComponent<HeroManager>();
		if (hM == null)
		{
			Debug.LogError(StringTable.mja() + a.name + StringTable.mjb());
			return;
		}

		if (hM.heroUnit == null)
		{
			Debug.LogError(StringTable.mjc() + a.name + StringTable.mjd());
			return;
		}

		foreach (string i in bC.buildingUnit.residents)
		{
			if (i == hM.heroUnit.guid)
			{
				Debug.Log(StringTable.mje());
				return;
			}
		}

		bC.AssignHeroResident(hM.heroUnit);
	}
}
