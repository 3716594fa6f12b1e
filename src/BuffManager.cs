/*
 * Runs timed buffs on the unit given to AssignOwner; until a unit is assigned, Update and every
 * public method return at once. Each frame Update collects the keys of non-permanent buffs at or
 * below zero remaining time, ticks every buff, then removes the collected keys through RemoveBuff.
 * AddBuff and ApplyBuffDirect hold the same logic: a key already present either stacks or has its
 * time refreshed, and a new key is stored and then attached.
 */
using System.Collections.Generic;
using System.Linq;
using OPS.Obfuscator.Attribute;
using UnityEngine;

[NotObfuscatedCause("Namespace: Because of the global Namespace obfuscation settings.")]
[NotObfuscatedCause("Namespace: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
[NotObfuscatedCause("Class: Obfuscation of MonoBehaviours in Unity Assemblies got deactivated by settings.")]
public class BuffManager : MonoBehaviour
{
	private MemberUnit currentUnit;

	[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : Is MonoBehaviour Method.")]
	private void Update()
	{
		if (this.currentUnit == null)
		{
			return;
		}
		// The key list is reused across frames, so it must be emptied before each scan.
		this.expiredBuffKeys.Clear();
		// A copy is iterated so the loop stays valid if ticking changes the unit's buff
		// collection.
		foreach (Buff buff in new List<Buff>(this.currentUnit.GetBuffs()))
		{
			// remainingTime is read before TickAndExpire runs, so a value that the tick drives to
			// zero is collected on the next Update.
			if (!buff.isPermanent && buff.remainingTime <= 0f)
			{
				this.expiredBuffKeys.Add(buff.GetBuffKey());
			}
			buff.TickAndExpire();
		}
		foreach (string buffType in this.expiredBuffKeys)
		{
			this.RemoveBuff(buffType);
		}
	}

	public void RemoveBuff(string buffType)
	{
		if (this.currentUnit == null)
		{
			return;
		}
		if (this.currentUnit.IsBuffActive(buffType))
		{
			// OnExpire runs while the buff is still registered on the unit, before ClearBuff drops
			// it.
			this.currentUnit.GetBuffOrNull(buffType).OnExpire();
			this.currentUnit.ClearBuff(buffType);
		}
	}

	public void ClearActiveBuffs()
	{
		if (this.currentUnit == null)
		{
			return;
		}
		// The keys are copied first because RemoveBuff deletes entries from activeBuffs during the
		// loop.
		foreach (string text in Enumerable.ToArray<string>(this.currentUnit.activeBuffs.Keys))
		{
			this.RemoveBuff(text);
		}
	}

	public void AddBuff(Buff buff)
	{
		if (this.currentUnit == null)
		{
			return;
		}
		string type = buff.GetBuffKey();
		if (this.currentUnit.IsBuffActive(type))
		{
			Buff existingBuff = this.currentUnit.GetBuffOrNull(type);
			// A stackable repeat only raises the existing stack; the incoming instance and its
			// duration are discarded.
			if (buff.isStackable)
			{
				existingBuff.IncreaseStack();
			}
			else if (!existingBuff.isPermanent)
			{
				float num = buff.duration;
				MonsterUnit monsterUnit = this.currentUnit as MonsterUnit;
				if (monsterUnit != null && monsterUnit.IsCcBuff(type))
				{
					num = monsterUnit.ScaleBossCcDuration(type, buff.duration);
				}
				// The timer is replaced, not extended: 2s left plus a new 5s buff gives 5s.
				existingBuff.remainingTime = num;
			}
		}
		else
		{
			MonsterUnit monsterUnit2 = this.currentUnit as MonsterUnit;
			if (monsterUnit2 != null && monsterUnit2.IsCcBuff(type))
			{
				float duration = monsterUnit2.ScaleBossCcDuration(type, buff.duration);
				// The scaled value goes into both fields so that the stored buff starts from it.
				buff.duration = duration;
				buff.remainingTime = duration;
			}
			this.currentUnit.SetBuff(type, buff);
			if (this.currentUnit.GetBuffOrNull(type) != buff) return;   // the unit refused it (dead, or rage on a child)
			buff.AttachUnit(this.currentUnit);
		}
	}

	private List<string> expiredBuffKeys = new List<string>();

	public void AssignOwner(MemberUnit unit)
	{
		this.currentUnit = unit;
	}

	/// <summary>
	/// Behaves exactly like AddBuff.
	/// </summary>
	public void ApplyBuffDirect(Buff buff)
	{
		if (this.currentUnit == null)
		{
			return;
		}
		string type = buff.GetBuffKey();
		if (this.currentUnit.IsBuffActive(type))
		{
			Buff existingBuff = this.currentUnit.GetBuffOrNull(type);
			if (buff.isStackable)
			{
				existingBuff.IncreaseStack();
			}
			else if (!existingBuff.isPermanent)
			{
				float num = buff.duration;
				MonsterUnit monsterUnit = this.currentUnit as MonsterUnit;
				if (monsterUnit != null && monsterUnit.IsCcBuff(type))
				{
					num = monsterUnit.ScaleBossCcDuration(type, buff.duration);
				}
				existingBuff.remainingTime = num;
			}
		}
		else
		{
			MonsterUnit monsterUnit2 = this.currentUnit as MonsterUnit;
			if (monsterUnit2 != null && monsterUnit2.IsCcBuff(type))
			{
				float duration = monsterUnit2.ScaleBossCcDuration(type, buff.duration);
				buff.duration = duration;
				buff.remainingTime = duration;
			}
			this.currentUnit.SetBuff(type, buff);
			if (this.currentUnit.GetBuffOrNull(type) != buff) return;   // the unit refused it (dead, or rage on a child)
			buff.AttachUnit(this.currentUnit);
		}
	}
}
