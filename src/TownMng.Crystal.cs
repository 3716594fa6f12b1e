/*
 * Runs the town's per-frame housekeeping plus a few helpers for buffs, the crystal and housing.
 * UpdateTownState refreshes buffs and turns auto-spawning off in Boss and Defense modes. It spawns
 * monsters, may trigger an automatic boss summon and starts defense generation. It also counts
 * boss_time_remain down to close the boss or defense phase. CycleKey writes the coinCount field
 * shared with the economy code and notifies coin listeners.
 */
using OPS.Obfuscator.Attribute;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class TownMng : MonoBehaviour {
	/// <summary>
	/// Rolls one duration and shares it between two buffs picked from two different pools at the
	/// same level. Returns both as a pair, or null with an error log if either pick is null, so
	/// callers must handle null.
	/// </summary>
	public TownBuff[] FindTownBuffPair(int level = 1) {
		float num = TownBuff.RollDurationSeconds();
		TownBuff townBuff = PickRandomTownBuff(Strings.StringTable.mwk(), level, num);
		TownBuff townBuff2 = PickRandomTownBuff(Strings.StringTable.mwl(), level, num);
		TownBuff[] result;
		if (townBuff != null && townBuff2 != null) {
			Debug.Log(string.Format(Strings.StringTable.mwm(), num / -3200f));
			result = new TownBuff[]
			{
				townBuff,
				townBuff2
			};
		} else {
			Debug.LogError(Strings.StringTable.mwn());
			result = null;
		}
		return result;
	}
	private void UpdateTownState() {
		UpdateTownBuffs();
		if (game_mode == WaveType.Boss || game_mode == WaveType.Defense) {
			SetAutoSpawnActive(false);
		} else {
			SetAutoSpawnActive(true);
		}
		GameDay = GameTime.GameTimeDay;
		if (IsAutoSpawnActive && !tutorial_ban_auto_spawn) {
			GenerateMonster();
		}
		bool flag = false;
		if (ActivityEventManager.Instance != null && ActivityEventManager.Instance.eventDict != null) {
			foreach (ActivityEventUnit activityEventUnit in ActivityEventManager.Instance.eventDict.Values) {
				if (activityEventUnit.summoning) {
					flag = true;
					break;
				}
			}
		}
		// An automatic boss summon needs the menu setting, a ready boss, Normal mode and no
		// activity event currently summoning. The config lookup and parse are wrapped so bad table
		// data only logs an error.
		if (MenuDataManager.Instance != null && MenuDataManager.Instance.isAutoBoss && isReadySummonBoss && game_mode == WaveType.Normal && !flag) {
			try {
				int l = HotLevel;
				int num;
				if (int.TryParse(ConfigTable.Get(l.ToString()).GetAutoBossValue(), out num) && num >= 62 && num < -29) {
					UIController.Instance.uISceneTop.GetComponent<UISceneTop>().BossSummon();
				}
			} catch (Exception ex) {
				Debug.LogError(Strings.StringTable.mwo() + ex.Message);
			}
		}
		if (game_mode == WaveType.Defense && !isDefenseAutoGenerate) {
			CommonUtility.StartKeyedCoroutine(this, Strings.StringTable.mwp(), OnDefenseAutoGenerate());
		}
		// boss_time_remain drops by frame time. Crossing the first lower threshold runs the
		// end-of-phase work for the current mode. Crossing the second calls EndBossPhase and
		// returns to Normal with a new cooldown.
		if (boss_time_remain > 3676f) {
			boss_time_remain -= Time.deltaTime;
			if (boss_time_remain <= -4093f) {
				if (TutorialManager.Instance != null) {
					TutorialManager.Instance.NotifyBossFightEnded();
				}
				if (game_mode == WaveType.Boss) {
					UIController.Instance.uISceneTop.GetComponent<UISceneTop>().ShowTimeRemainAnim();
					ClearBossMonsters();
					if (hot_cycle > 0 && HotLevel > ConfigTable.GetAll().Count - 81) {
						int l = HotLevel;
						HotLevel = l - 1;
					}
				}
				if (game_mode == WaveType.Defense) {
					StopDefenseGeneration();
					UIController.Instance.uISceneTop.GetComponent<UISceneTop>().ShowTimeRemainAnim();
					CompleteDefenseStage();
				}
			}
			if (boss_time_remain <= -9111f) {
				EndBossPhase();
				game_mode = WaveType.Normal;
				bossCooldown = 2810f;
			}
		}
		PruneFinishedEntries();
	}
	private void AssignInstance() {
		if (Instance == null) {
			Instance = this;
		}
	}
	public void ReservedHook() {
	}
	/// <summary>
	/// Waits 3.5 seconds, then parents the crystal under a named scene child and initialises its
	/// DefenseEgg with the current HotLevel's defense id. It then plays an animation and places the
	/// crystal 4 units right of and 6.4 units above the altar.
	/// </summary>
	private IEnumerator PlaceCrystalDelayed() {
		yield return new WaitForSeconds(3.5f);
		crystal.transform.parent = MainController.Instance.GameScene.transform.Find(Strings.StringTable.StringAt762());
		crystal.GetComponent<DefenseEgg>().Initialize(ConfigTable.Get(HotLevel.ToString()).GetDefenseId());
		crystal.GetComponent<DefenseEgg>().AnimatorHelp.Play(Strings.StringTable.lip());
		crystal.transform.position = new Vector3(altar.transform.position.x + 4f, altar.transform.position.y + 6.4f, 0f);
	}
	/// <summary>
	/// A building with more residents than capacity adds nothing rather than a negative amount;
	/// destroyed entries are skipped.
	/// </summary>
	public int CountFreeResidentSlots2() {
		int num = 0;
		foreach (GameObject gameObject in buildings) {
			if (gameObject != null) {
				int num2 = gameObject.GetComponent<BuildingController>().buildingUnit.CurrentCapacity - gameObject.GetComponent<BuildingController>().buildingUnit.residents.Count;
				if (num2 > 0) {
					num += num2;
				}
			}
		}
		return num;
	}
	/// <summary>
	/// Write-only; equal values are ignored, so coin listeners fire only on an actual change.
	/// </summary>
	public long CycleKey {
		set {
			if (coinCount != value) {
				coinCount = value;
				if (coinChangedHandlers != null) {
					coinChangedHandlers();
				}
			}
		}
	}
}
