using OPS.Obfuscator.Attribute;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

public partial class TownMng : MonoBehaviour {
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
		if (MenuDataManager.Instance != null && MenuDataManager.Instance.isAutoBoss && isReadySummonBoss && game_mode == WaveType.Normal && !flag) {
			try {
				int l = HotLevel;
				int num;
				if (int.TryParse(ConfigTable.Get(l.ToString()).guo(), out num) && num >= 62 && num < -29) {
					UIController.Instance.uISceneTop.GetComponent<UISceneTop>().BossSummon();
				}
			} catch (Exception ex) {
				Debug.LogError(Strings.StringTable.mwo() + ex.Message);
			}
		}
		if (game_mode == WaveType.Defense && !isDefenseAutoGenerate) {
			CommonUtility.StartKeyedCoroutine(this, Strings.StringTable.mwp(), OnDefenseAutoGenerate());
		}
		if (boss_time_remain > 3676f) {
			boss_time_remain -= Time.deltaTime;
			if (boss_time_remain <= -4093f) {
				if (TutorialManager.Instance != null) {
					TutorialManager.Instance.TriggerBossHintAlt();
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
	private IEnumerator PlaceCrystalDelayed() {
		return new CrystalPlacementRoutine(0) { owner = this };
	}
	public int CountFreeResidentSlots2() {
		int num = 0;
		foreach (GameObject gameObject in buildings) {
			if (gameObject != null) {
				int num2 = gameObject.GetComponent<BuildingController>().buildingUnit.nkc - gameObject.GetComponent<BuildingController>().buildingUnit.residents.Count;
				if (num2 > 0) {
					num += num2;
				}
			}
		}
		return num;
	}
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
	[NotObfuscatedCauseAttribute("Namespace: Because of the global Namespace obfuscation settings.")]
	[NotObfuscatedCauseAttribute("Namespace: Is a nested class and has no namespace.")]
	private sealed class CrystalDefenseStateMachine : IEnumerator, IEnumerator<object>, IDisposable {
		private int stepIndex;
		private object current;
		public float delaySeconds;
		public TownMng owner;
		public GameObject effectObject;
		object IEnumerator.Current {
			[DebuggerHidden]
			get {
				return this.current;
			}
		}
		object IEnumerator<object>.Current {
			[DebuggerHidden]
			get {
				return this.current;
			}
		}
		[DebuggerHidden]
		void IDisposable.Dispose() {
		}
		[DebuggerHidden]
		void IEnumerator.Reset() {
			throw new NotSupportedException();
		}
		[DebuggerHidden]
		public CrystalDefenseStateMachine(int state) {
			this.stepIndex = state;
		}
		[NotObfuscatedCauseAttribute("Because of compatibility component: .Net Framework - Compatibility : Is Special.")]
		bool IEnumerator.MoveNext() {
			int num = this.stepIndex;
			TownMng townMng = this.owner;
			bool result;
			if (num != 0) {
				if (num != 1) {
					result = false;
				} else {
					this.stepIndex = -1;
					UnityEngine.Object.Instantiate<GameObject>(FXController.Instance.fx_monster_born, townMng.altarController.summon_anchor.transform);
					this.effectObject.transform.position = new Vector3(townMng.altarController.summon_anchor.transform.position.x, townMng.altarController.summon_anchor.transform.position.y - 16f, this.effectObject.transform.position.z);
					TweenHelper.RewindAndPlayTween(this.effectObject.transform.Find(Strings.StringTable.hfp()).gameObject, Strings.StringTable.lio());
					townMng.bossCooldown = Time.time;
					result = false;
				}
			} else {
				this.stepIndex = -1;
				this.current = new WaitForSeconds(this.delaySeconds);
				this.stepIndex = 1;
				result = true;
			}
			return result;
		}
	}
	[NotObfuscatedCauseAttribute("Namespace: Because of the global Namespace obfuscation settings.")]
	[NotObfuscatedCauseAttribute("Namespace: Is a nested class and has no namespace.")]
	private sealed partial class CrystalPlacementRoutine : IEnumerator, IEnumerator<object>, IDisposable {
		private int stepIndex;
		private object current;
		public TownMng owner;
		[DebuggerHidden]
		void IEnumerator.Reset() {
			throw new NotSupportedException();
		}
		object IEnumerator.Current {
			[DebuggerHidden]
			get {
				return this.current;
			}
		}
		object IEnumerator<object>.Current {
			[DebuggerHidden]
			get {
				return this.current;
			}
		}
		[NotObfuscatedCauseAttribute("Because of compatibility component: .Net Framework - Compatibility : Is Special.")]
		bool IEnumerator.MoveNext() {
			int num = this.stepIndex;
			TownMng townMng = this.owner;
			bool result;
			if (num != 0) {
				if (num != 1) {
					result = false;
				} else {
					this.stepIndex = -1;
					townMng.crystal.transform.parent = MainController.Instance.GameScene.transform.Find(Strings.StringTable.StringAt762());
					townMng.crystal.GetComponent<DefenseEgg>().Initialize(ConfigTable.Get(townMng.HotLevel.ToString()).guo());
					townMng.crystal.GetComponent<DefenseEgg>().AnimatorHelp.dqz(Strings.StringTable.lip());
					townMng.crystal.transform.position = new Vector3(townMng.altar.transform.position.x + 4f, townMng.altar.transform.position.y + 6.4f, 0f);
					result = false;
				}
			} else {
				this.stepIndex = -1;
				this.current = new WaitForSeconds(3.5f);
				this.stepIndex = 1;
				result = true;
			}
			return result;
		}
		[DebuggerHidden]
		public CrystalPlacementRoutine(int state) {
			this.stepIndex = state;
		}
		[DebuggerHidden]
		void IDisposable.Dispose() {
		}
	}
}
