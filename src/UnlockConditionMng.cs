/*
 * Keeps a per-monster list of unlock condition records on the UnlockCondition component attached
 * to the same GameObject, and exposes the first awakened instance through a static field. Awake
 * must run before any other method, because every add and lookup reads unlockCondition, which
 * Awake fills in. The three add methods find the monster's entry by id or create one, then append
 * a new condition record that holds only the condition id. The lookup methods scan the list in
 * order and return the first match or null.
 */
using System.Collections.Generic;
using Strings;
using UnityEngine;

public class UnlockConditionMng : MonoBehaviour
{
	/// <summary>
	/// Set only by the first Awake and null until then, so every static accessor below returns null
	/// before any instance has awoken.
	/// </summary>
	private static UnlockConditionMng _instance;

	/// <summary>
	/// Filled by Awake from the same GameObject, and stays null if no UnlockCondition component is
	/// attached there.
	/// </summary>
	public UnlockCondition unlockCondition;

	public static UnlockConditionMng Instance
	{
		get
		{
			return _instance;
		}
		private set
		{
			_instance = value;
		}
	}

	/// <summary>
	/// Returns the same field as Instance, as do the three accessors after it.
	/// </summary>
	public static UnlockConditionMng GetInstance()
	{
		return _instance;
	}

	public static UnlockConditionMng GetSharedInstance()
	{
		return _instance;
	}

	public static UnlockConditionMng FetchInstance()
	{
		return _instance;
	}

	public static UnlockConditionMng ReadInstance()
	{
		return _instance;
	}

	/// <summary>
	/// Appends without checking for an existing condition with the same id, so calling twice with
	/// ("m1", "c1") leaves two c1 records under m1.
	/// </summary>
	public void AddCondition(string monsterId, string conditionId)
	{
		UnlockCondition.MonsterUnlockData monsterUnlockData = FindMonsterData(monsterId);
		if(monsterUnlockData == null)
		{
			UnityEngine.Debug.Log(StringTable.mwv() + monsterId + StringTable.GetString138() + conditionId + StringTable.mww());
			monsterUnlockData = new UnlockCondition.MonsterUnlockData();
			monsterUnlockData.monster_id = monsterId;
			if(unlockCondition.monsterUnlockDataList.Find(u => u.monster_id == monsterId) == null)
			{
				unlockCondition.monsterUnlockDataList.Add(monsterUnlockData);
				UnityEngine.Debug.Log(StringTable.mwv() + monsterId + StringTable.GetString138() + conditionId);
			}
		}
		UnlockCondition.Unit_Condition unitCondition = new UnlockCondition.Unit_Condition();
		unitCondition.condition_id = conditionId;
		// The condition goes to the entry found by the lookup or, failing that, to the newly built
		// one.
		monsterUnlockData.conditions.Add(unitCondition);
	}

	/// <summary>
	/// Follows the same find-or-create-then-append path as AddCondition, except that the condition
	/// record is built before the lookup and the logged text comes from other table entries.
	/// </summary>
	public void EnsureCondition(string monsterId, string conditionId)
	{
		UnlockCondition.Unit_Condition unitCondition = new UnlockCondition.Unit_Condition();
		unitCondition.condition_id = conditionId;
		UnlockCondition.MonsterUnlockData monsterUnlockData = FindMonsterData(monsterId);
		if(monsterUnlockData == null)
		{
			UnityEngine.Debug.Log(StringTable.mwq() + monsterId + StringTable.mwr() + conditionId + StringTable.mws());
			monsterUnlockData = new UnlockCondition.MonsterUnlockData();
			monsterUnlockData.monster_id = monsterId;
			if(unlockCondition.monsterUnlockDataList.Find(u => u.monster_id == monsterId) == null)
			{
				unlockCondition.monsterUnlockDataList.Add(monsterUnlockData);
				UnityEngine.Debug.Log(StringTable.mwt() + monsterId + StringTable.mwu() + conditionId);
			}
		}
		monsterUnlockData.conditions.Add(unitCondition);
	}

	/// <summary>
	/// Follows the same path as EnsureCondition and differs only in the logged text.
	/// </summary>
	public void RecordCondition(string monsterId, string conditionId)
	{
		UnlockCondition.Unit_Condition unitCondition = new UnlockCondition.Unit_Condition();
		unitCondition.condition_id = conditionId;
		UnlockCondition.MonsterUnlockData monsterUnlockData = FindMonsterData(monsterId);
		if(monsterUnlockData == null)
		{
			UnityEngine.Debug.Log(StringTable.mwx() + monsterId + StringTable.mwy() + conditionId + StringTable.mwz());
			monsterUnlockData = new UnlockCondition.MonsterUnlockData();
			monsterUnlockData.monster_id = monsterId;
			if(unlockCondition.monsterUnlockDataList.Find(u => u.monster_id == monsterId) == null)
			{
				unlockCondition.monsterUnlockDataList.Add(monsterUnlockData);
				UnityEngine.Debug.Log(StringTable.mxa() + monsterId + StringTable.mxb() + conditionId);
			}
		}
		monsterUnlockData.conditions.Add(unitCondition);
	}

	private void Awake()
	{
		// A later instance does not replace the first, but it still binds its own unlockCondition
		// below, so its add and lookup methods work on its own component.
		if (Instance == null)
		{
			Instance = this;
		}
		unlockCondition = GetComponent<UnlockCondition>();
	}

	/// <summary>
	/// Compares ids with case-sensitive string equality, and when two entries share an id the
	/// earlier one in the list is returned. The three methods after it do the same scan with an
	/// explicit enumerator.
	/// </summary>
	public UnlockCondition.MonsterUnlockData FindMonsterEntry(string monsterId)
	{
		foreach (UnlockCondition.MonsterUnlockData item in unlockCondition.monsterUnlockDataList)
		{
			if (item.monster_id == monsterId)
			{
				return item;
			}
		}
		return null;
	}

	public UnlockCondition.MonsterUnlockData LookupMonsterData(string monsterId)
	{
		using (List<UnlockCondition.MonsterUnlockData>.Enumerator enumerator = unlockCondition.monsterUnlockDataList.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				UnlockCondition.MonsterUnlockData current = enumerator.Current;
				if (current.monster_id == monsterId)
				{
					return current;
				}
			}
		}
		return null;
	}

	public UnlockCondition.MonsterUnlockData FindMonsterData(string monsterId)
	{
		using (List<UnlockCondition.MonsterUnlockData>.Enumerator enumerator = unlockCondition.monsterUnlockDataList.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				UnlockCondition.MonsterUnlockData current = enumerator.Current;
				if (current.monster_id == monsterId)
				{
					return current;
				}
			}
		}
		return null;
	}

	public UnlockCondition.MonsterUnlockData GetMonsterDataById(string monsterId)
	{
		using (List<UnlockCondition.MonsterUnlockData>.Enumerator enumerator = unlockCondition.monsterUnlockDataList.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				UnlockCondition.MonsterUnlockData current = enumerator.Current;
				if (current.monster_id == monsterId)
				{
					return current;
				}
			}
		}
		return null;
	}

	public UnlockCondition.MonsterUnlockData SearchMonsterData(string monsterId)
	{
		using (List<UnlockCondition.MonsterUnlockData>.Enumerator enumerator = unlockCondition.monsterUnlockDataList.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				UnlockCondition.MonsterUnlockData current = enumerator.Current;
				if (current.monster_id == monsterId)
				{
					return current;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Checks both ids for every condition record, so if A and B each hold c1, a call with ("c1",
	/// "B") passes over A's c1 and returns B's. Returns null when either id matches nothing.
	/// </summary>
	public UnlockCondition.Unit_Condition FindUnitCondition(string conditionId, string monsterId)
	{
		using (List<UnlockCondition.MonsterUnlockData>.Enumerator enumerator = unlockCondition.monsterUnlockDataList.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				UnlockCondition.MonsterUnlockData current = enumerator.Current;
				using (List<UnlockCondition.Unit_Condition>.Enumerator enumerator2 = current.conditions.GetEnumerator())
				{
					while (enumerator2.MoveNext())
					{
						UnlockCondition.Unit_Condition current2 = enumerator2.Current;
						if (current2.condition_id == conditionId && current.monster_id == monsterId)
						{
							return current2;
						}
					}
				}
			}
		}
		return null;
	}
}
