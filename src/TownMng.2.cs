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
	[NotObfuscatedCauseAttribute("Class: Because of compatibility component: .Net Framework - Compatibility : Because of the 'Do not obfuscate serializable classes' settings.")]
	[NotObfuscatedCauseAttribute("Namespace: Because of compatibility component: .Net Framework - Compatibility : Because of the 'Do not obfuscate serializable classes' settings.")]
	[NotObfuscatedCauseAttribute("Namespace: Because of the global Namespace obfuscation settings.")]
	[NotObfuscatedCauseAttribute("Namespace: Is a nested class and has no namespace.")]
	[Serializable]
	private sealed class DelegateCache {
		[NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
		public static readonly TownMng.DelegateCache Instance;
		[NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
		public static Func<GameObject, bool> BackpackFlagFilter;
		[NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
		public static Predicate<GameObject> MissingObjectFilter;
		[NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
		public static Predicate<GameObject> EmptyObjectFilter;
		[NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
		public static Predicate<GameObject> UnsetObjectFilter;
		[NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
		public static Predicate<GameObject> DroppedObjectFilter;
		[NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
		public static Func<KeyValuePair<string, HeroManager>, bool> HeroEntryFilter;
		[NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
		public static Func<KeyValuePair<string, HeroManager>, string> HeroKeySelector;
		[NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
		public static Func<KeyValuePair<string, HeroManager>, HeroManager> HeroValueSelector;
		[NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
		public static Func<KeyValuePair<string, EggManager>, bool> EggEntryFilter;
		[NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
		public static Func<KeyValuePair<string, EggManager>, string> EggKeySelector;
		[NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
		public static Func<KeyValuePair<string, EggManager>, EggManager> EggValueSelector;
		[NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
		public static Func<KeyValuePair<string, BuildingController>, bool> BuildingEntryFilter;
		[NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
		public static Func<KeyValuePair<string, BuildingController>, string> BuildingKeySelector;
		[NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
		public static Func<KeyValuePair<string, BuildingController>, BuildingController> BuildingValueSelector;
		[NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
		public static Func<KeyValuePair<string, MonsterManager>, bool> MonsterEntryFilter;
		[NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
		public static Func<KeyValuePair<string, MonsterManager>, string> MonsterKeySelector;
		[NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
		public static Func<KeyValuePair<string, MonsterManager>, MonsterManager> MonsterValueSelector;
		[NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
		public static Func<KeyValuePair<string, DecorateController>, bool> DecorateEntryFilter;
		[NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
		public static Func<KeyValuePair<string, DecorateController>, string> DecorateKeySelector;
		[NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
		public static Func<KeyValuePair<string, DecorateController>, DecorateController> DecorateValueSelector;
		[NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
		public static Func<KeyValuePair<string, GameObject>, bool> ObjectEntryFilter;
		[NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
		public static Func<KeyValuePair<string, GameObject>, string> ObjectKeySelector;
		[NotObfuscatedCauseAttribute("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
		public static Func<KeyValuePair<string, GameObject>, GameObject> ObjectValueSelector;
		internal bool HasEggValue(KeyValuePair<string, EggManager> a) {
			return a.Value != null;
		}
		public DelegateCache() {
		}
		internal bool IsBigBackpackActive(GameObject a) {
			bool result;
			if (a != null) {
				DecorateBigBackpack component = a.GetComponent<DecorateBigBackpack>();
				result = (component != null && component.JoinEggEnabled);
			} else {
				result = false;
			}
			return result;
		}
		internal bool HasHeroValue(KeyValuePair<string, HeroManager> a) {
			return a.Value != null;
		}
		internal bool IsGameObjectMissing(GameObject a) {
			return a == null;
		}
		internal MonsterManager GetMonsterValue(KeyValuePair<string, MonsterManager> a) {
			return a.Value;
		}
		internal string GetMonsterKey(KeyValuePair<string, MonsterManager> a) {
			return a.Key;
		}
		internal bool IsGameObjectAbsent(GameObject a) {
			return a == null;
		}
		internal HeroManager GetHeroValue(KeyValuePair<string, HeroManager> a) {
			return a.Value;
		}
		internal HeroManager ExtractHeroValue(KeyValuePair<string, HeroManager> a) {
			return a.Value;
		}
		internal bool HasDecorateValue(KeyValuePair<string, DecorateController> a) {
			return a.Value != null;
		}
		internal string GetEggKey(KeyValuePair<string, EggManager> a) {
			return a.Key;
		}
		internal bool IsGameObjectCleared(GameObject a) {
			return a == null;
		}
		internal string GetDecorateKey(KeyValuePair<string, DecorateController> a) {
			return a.Key;
		}
		internal bool HasObjectValue(KeyValuePair<string, GameObject> a) {
			return a.Value != null;
		}
		internal BuildingController GetBuildingValue(KeyValuePair<string, BuildingController> a) {
			return a.Value;
		}
		internal bool HasMonsterValue(KeyValuePair<string, MonsterManager> a) {
			return a.Value != null;
		}
		internal DecorateController GetDecorateValue(KeyValuePair<string, DecorateController> a) {
			return a.Value;
		}
		static DelegateCache() {
			AppBootstrap.Bootstrapper.aiq();
			Instance = new TownMng.DelegateCache();
		}
		internal EggManager GetEggValue(KeyValuePair<string, EggManager> a) {
			return a.Value;
		}
		internal bool IsEggValuePresent(KeyValuePair<string, EggManager> a) {
			return a.Value != null;
		}
		internal HeroManager GetHeroEntryValue(KeyValuePair<string, HeroManager> a) {
			return a.Value;
		}
		internal string GetHeroKey(KeyValuePair<string, HeroManager> a) {
			return a.Key;
		}
		internal bool IsGameObjectEmpty(GameObject a) {
			return a == null;
		}
		internal bool IsGameObjectUnset(GameObject a) {
			return a == null;
		}
		internal GameObject GetObjectValue(KeyValuePair<string, GameObject> a) {
			return a.Value;
		}
		internal string GetBuildingKey(KeyValuePair<string, BuildingController> a) {
			return a.Key;
		}
		internal bool HasBuildingValue(KeyValuePair<string, BuildingController> a) {
			return a.Value != null;
		}
		internal bool IsGameObjectNone(GameObject a) {
			return a == null;
		}
		internal bool IsBigBackpackDecorated(GameObject a) {
			bool result;
			if (a != null) {
				DecorateBigBackpack component = a.GetComponent<DecorateBigBackpack>();
				result = (component != null && component.JoinEggEnabled);
			} else {
				result = false;
			}
			return result;
		}
		internal bool HasBuildingEntry(KeyValuePair<string, BuildingController> a) {
			return a.Value != null;
		}
		internal bool HasEggEntryValue(KeyValuePair<string, EggManager> a) {
			return a.Value != null;
		}
		internal string GetEggEntryKey(KeyValuePair<string, EggManager> a) {
			return a.Key;
		}
		internal string GetEggName(KeyValuePair<string, EggManager> a) {
			return a.Key;
		}
		internal string GetHeroName(KeyValuePair<string, HeroManager> a) {
			return a.Key;
		}
		internal bool HasBuildingPresent(KeyValuePair<string, BuildingController> a) {
			return a.Value != null;
		}
		internal bool IsGameObjectVoid(GameObject a) {
			return a == null;
		}
		internal bool IsGameObjectBlank(GameObject a) {
			return a == null;
		}
		internal bool HasHeroPresent(KeyValuePair<string, HeroManager> a) {
			return a.Value != null;
		}
		internal bool HasHeroEntry(KeyValuePair<string, HeroManager> a) {
			return a.Value != null;
		}
		internal string GetHeroIdKey(KeyValuePair<string, HeroManager> a) {
			return a.Key;
		}
		internal string GetEggIdKey(KeyValuePair<string, EggManager> a) {
			return a.Key;
		}
		internal string GetObjectKey(KeyValuePair<string, GameObject> a) {
			return a.Key;
		}
		internal bool IsBigBackpackFlagged(GameObject a) {
			bool result;
			if (a != null) {
				DecorateBigBackpack component = a.GetComponent<DecorateBigBackpack>();
				result = (component != null && component.JoinEggEnabled);
			} else {
				result = false;
			}
			return result;
		}
		internal string GetMonsterName(KeyValuePair<string, MonsterManager> a) {
			return a.Key;
		}
		internal GameObject GetObjectEntry(KeyValuePair<string, GameObject> a) {
			return a.Value;
		}
		internal HeroManager GetHeroRecord(KeyValuePair<string, HeroManager> a) {
			return a.Value;
		}
		internal bool IsGameObjectNullified(GameObject a) {
			return a == null;
		}
		internal bool IsGameObjectUnassigned(GameObject a) {
			return a == null;
		}
		internal string GetMonsterLabel(KeyValuePair<string, MonsterManager> a) {
			return a.Key;
		}
		internal string GetDecorateLabel(KeyValuePair<string, DecorateController> a) {
			return a.Key;
		}
		internal GameObject GetObjectRecord(KeyValuePair<string, GameObject> a) {
			return a.Value;
		}
		internal string GetHeroLabel(KeyValuePair<string, HeroManager> a) {
			return a.Key;
		}
		internal bool HasDecorateEntry(KeyValuePair<string, DecorateController> a) {
			return a.Value != null;
		}
		internal HeroManager GetHeroItem(KeyValuePair<string, HeroManager> a) {
			return a.Value;
		}
		internal bool IsGameObjectDropped(GameObject a) {
			return a == null;
		}
		internal string GetMonsterText(KeyValuePair<string, MonsterManager> a) {
			return a.Key;
		}
		internal string GetMonsterTag(KeyValuePair<string, MonsterManager> a) {
			return a.Key;
		}
		internal bool IsGameObjectDisposed(GameObject a) {
			return a == null;
		}
		internal string GetObjectTag(KeyValuePair<string, GameObject> a) {
			return a.Key;
		}
		internal string GetEggTag(KeyValuePair<string, EggManager> a) {
			return a.Key;
		}
		internal bool HasHeroSlot(KeyValuePair<string, HeroManager> a) {
			return a.Value != null;
		}
		internal string GetBuildingTag(KeyValuePair<string, BuildingController> a) {
			return a.Key;
		}
		internal bool IsGameObjectDetached(GameObject a) {
			return a == null;
		}
		internal bool IsGameObjectDeleted(GameObject a) {
			return a == null;
		}
		internal GameObject GetObjectSlot(KeyValuePair<string, GameObject> a) {
			return a.Value;
		}
		internal string GetBuildingLabel(KeyValuePair<string, BuildingController> a) {
			return a.Key;
		}
		internal bool HasDecorateSlot(KeyValuePair<string, DecorateController> a) {
			return a.Value != null;
		}
	}
	[NotObfuscatedCauseAttribute("Namespace: Because of the global Namespace obfuscation settings.")]
	[NotObfuscatedCauseAttribute("Namespace: Is a nested class and has no namespace.")]
	private sealed class DecorateIdFilter {
		public string TargetDecorateId;
		internal bool MatchesDecorateId(DecorateData a) {
			return a.id.ToString() == this.TargetDecorateId;
		}
		internal bool MatchesDecorateIdAlt(DecorateData a) {
			return a.id.ToString() == this.TargetDecorateId;
		}
		public DecorateIdFilter() {
		}
		internal bool MatchesDecorateIdSecond(DecorateData a) {
			return a.id.ToString() == this.TargetDecorateId;
		}
		internal bool MatchesDecorateIdThird(DecorateData a) {
			return a.id.ToString() == this.TargetDecorateId;
		}
		internal bool MatchesDecorateIdFourth(DecorateData a) {
			return a.id.ToString() == this.TargetDecorateId;
		}
	}
	[NotObfuscatedCauseAttribute("Namespace: Because of the global Namespace obfuscation settings.")]
	[NotObfuscatedCauseAttribute("Namespace: Is a nested class and has no namespace.")]
	private sealed class BuffFilter {
		public string TargetBuffIdKey;
		internal bool MatchesTownBuffId(TownBuff a) {
			return a.TBuffId == this.TargetBuffIdKey;
		}
		internal bool MatchesTownBuffIdAlt(TownBuff a) {
			return a.TBuffId == this.TargetBuffIdKey;
		}
		public BuffFilter() {
		}
	}
	[NotObfuscatedCauseAttribute("Namespace: Because of the global Namespace obfuscation settings.")]
	[NotObfuscatedCauseAttribute("Namespace: Is a nested class and has no namespace.")]
	private sealed class TownBuffFinder {
		public string TargetBuffIdValue;
		internal bool MatchesTownBuffIdOne(TownBuff a) {
			return a.TBuffId == this.TargetBuffIdValue;
		}
		internal bool MatchesTownBuffIdTwo(TownBuff a) {
			return a.TBuffId == this.TargetBuffIdValue;
		}
		public TownBuffFinder() {
		}
		internal bool MatchesTownBuffIdThree(TownBuff a) {
			return a.TBuffId == this.TargetBuffIdValue;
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
