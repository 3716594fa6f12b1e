/*
 * An abstract status effect attached to a MemberUnit, plus a factory for its subclasses.
 * CreateBuff chooses one of three buffId groups, lowercases the type name, and returns a concrete
 * buff with fixed parameters for that group. An unknown type logs a warning and returns null; an
 * unknown group returns null silently. AttachUnit records the target's guid, starts the countdown
 * and calls OnApply. TickAndExpire decrements the countdown each frame and calls OnExpire at zero,
 * and IncreaseStack adds stacks up to maxStacks and refreshes the timer. Permanent buffs skip all
 * timing.
 */
using System;
using OPS.Obfuscator.Attribute;
using Strings;
using UnityEngine;

[NotObfuscatedCause("Namespace: Because of the global Namespace obfuscation settings.")]
[NotObfuscatedCause("Namespace: Because of compatibility component: .Net Framework - Compatibility : Because of the 'Do not obfuscate serializable classes' settings.")]
[NotObfuscatedCause("Class: Because of compatibility component: .Net Framework - Compatibility : Because of the 'Do not obfuscate serializable classes' settings.")]
[Serializable]
public abstract class Buff
{
	/// <summary>
	/// These IDs use the same keys that CreateBuff matches for its frozen and love branches.
	/// </summary>
	public static string FrozenBuffId => StringTable.GetString202();

	public static string LoveBuffId => StringTable.GetString203();

	public virtual void OnApply(MemberUnit target)
	{
	}

	public static Buff CreateBuff(string type, string buffId, GameObject sourceObj = null, GameObject killerObj = null, int Stack = 1, GameObject FXman = null)
	{
		// buffId is compared exactly as passed, while type is lowercased first. A null type throws
		// at ToLower.
		if (buffId == StringTable.GetString197())
		{
			string text = type.ToLower();
			if (text == StringTable.GetString198())
			{
				return new SlowBuff(0.5f, 5f, false, 1, sourceObj);
			}
			if (text == StringTable.GetString199())
			{
				return new BurnBuff(15f, 35f, true, 500, FXController.Instance.fx_buff_burn);
			}
			if (text == StringTable.GetString200())
			{
				return new PoisonBuff(20f, 25f, true, 500, FXController.Instance.fx_buff_poison);
			}
			if (text == StringTable.GetString201())
			{
				return new FearBuff(3f, sourceObj);
			}
			if (text == StringTable.GetString202())
			{
				return new FrozenBuff(4f, false, 1, FXController.Instance.fx_buff_frozen);
			}
			if (text == StringTable.GetString203())
			{
				return new LoveBuff(10f, FXController.Instance.fx_buff_love);
			}
			if (text == StringTable.GetString204())
			{
				return new ShieldBuff(1, sourceObj);
			}
			if (text == StringTable.GetString205())
			{
				return new RageBuff(1, null);
			}
			// Returns null when there is no killer, or when the killer is a monster of the thief
			// kind. Otherwise the coin value is read from the killer's MonsterManager.
			if (text == StringTable.GetString206())
			{
				if (killerObj == null)
				{
					return null;
				}
				MonsterManager monsterManager;
				if (killerObj.TryGetComponent<MonsterManager>(out monsterManager) && monsterManager.monsterType == MonsterKind.theif)
				{
					Debug.Log(StringTable.GetString208());
					return null;
				}
				CoinMarkBuff coinMarkBuff = new CoinMarkBuff(killerObj.GetComponent<MonsterManager>().monsterUnit.drop_coin, 0.1f, FXController.Instance.fx_buff_coin_mark);
				HeroManager heroManager;
				// Without a hero on FXman, coinBonusMult keeps whatever value CoinMarkBuff gives
				// it. Otherwise it is set from the hero's summed ability bonus, with 1 passed as
				// the base.
				if (FXman != null && FXman.TryGetComponent<HeroManager>(out heroManager))
				{
					coinMarkBuff.coinBonusMult = heroManager.SumAbilityBonus(StringTable.GetString209(), 1f);
				}
				return coinMarkBuff;
			}
			if (text == StringTable.GetString207())
			{
				return new StunBuff(3f, false, 1, FXController.Instance.fx_buff_stun);
			}
			Debug.LogWarning(StringTable.GetString210() + type);
			return null;
		}
		else if (buffId == StringTable.GetString211())
		{
			// The second group has no rage or coin-mark entry. Compared with the first group, burn
			// and poison get larger second arguments, frozen and stun get shorter first arguments,
			// and shield takes the Stack argument.
			string text = type.ToLower();
			if (text == StringTable.GetString198())
			{
				return new SlowBuff(0.5f, 5f, false, 1, sourceObj);
			}
			if (text == StringTable.GetString199())
			{
				return new BurnBuff(15f, 55f, true, 500, FXController.Instance.fx_buff_burn);
			}
			if (text == StringTable.GetString200())
			{
				return new PoisonBuff(20f, 35f, true, 500, FXController.Instance.fx_buff_poison);
			}
			if (text == StringTable.GetString201())
			{
				return new FearBuff(3f, sourceObj);
			}
			if (text == StringTable.GetString202())
			{
				return new FrozenBuff(3f, false, 1, FXController.Instance.fx_buff_frozen);
			}
			if (text == StringTable.GetString203())
			{
				return new LoveBuff(10f, FXController.Instance.fx_buff_love);
			}
			if (text == StringTable.GetString204())
			{
				return new ShieldBuff(Stack, sourceObj);
			}
			if (text == StringTable.GetString207())
			{
				return new StunBuff(2f, false, 1, FXController.Instance.fx_buff_stun);
			}
			Debug.LogWarning(StringTable.GetString210() + type);
			return null;
		}
		else if (buffId == StringTable.GetString212())
		{
			string text = type.ToLower();
			// The test is inverted: shield is handled in the else branch, and only frozen, rage
			// and burn are checked here. Unmatched types log a different warning from the other
			// groups.
			if (!(text == StringTable.GetString204()))
			{
				if (text == StringTable.GetString202())
				{
					return new FrozenBuff(3f, false, 1, FXController.Instance.fx_buff_frozen);
				}
				if (text == StringTable.GetString205())
				{
					return new RageBuff(Stack, null);
				}
				if (text == StringTable.GetString199())
				{
					return new BurnBuff(15f, 35f, true, 500, FXController.Instance.fx_buff_burn);
				}
				Debug.LogWarning(StringTable.GetString213() + type);
				return null;
			}
			else
			{
				return new ShieldBuff(Stack, sourceObj);
			}
		}
		// Any buffId outside the three groups ends here with no warning.
		return null;
	}

	/// <summary>
	/// isRestoring is not serialized, so it reads false again after deserialization.
	/// </summary>
	public void SetRestoring(bool b)
	{
		this.isRestoring = b;
	}

	public virtual void AttachUnit(MemberUnit target)
	{
		// A null target is ignored: no guid is stored and OnApply is not called.
		if (target == null)
		{
			return;
		}
		// The buff keeps the target's guid string rather than a reference to the unit.
		this.targetGuid = target.guid;
		if (!this.isPermanent)
		{
			this.remainingTime = this.duration;
		}
		this.OnApply(target);
	}

	/// <summary>
	/// Expiry fires at or below zero. For example, a duration of 3 at 60 frames per second reaches
	/// OnExpire after about 180 ticks.
	/// </summary>
	public virtual void TickAndExpire()
	{
		if (!this.isPermanent)
		{
			this.remainingTime -= Time.deltaTime;
			if (this.remainingTime <= 0f)
			{
				this.OnExpire();
			}
		}
	}

	/// <summary>
	/// At maxStacks the call changes nothing, not even the timer. Below it, each added stack
	/// restarts the full duration.
	/// </summary>
	public virtual void IncreaseStack()
	{
		if (this.currentStacks < this.maxStacks)
		{
			this.currentStacks++;
			if (!this.isPermanent)
			{
				this.remainingTime = this.duration;
			}
		}
	}

	public virtual void OnExpire()
	{
	}

	/// <summary>
	/// Keyed by buffId unless a subclass overrides this method.
	/// </summary>
	public virtual string GetBuffKey()
	{
		return this.buffId;
	}

	[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
	public string buffId;

	[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
	public bool isPositive;

	[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
	public string buffName;

	[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
	public float duration;

	[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
	public float remainingTime;

	[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
	public bool isPermanent;

	[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
	public string targetGuid;

	[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
	public bool isStackable;

	[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
	public int maxStacks;

	[NonSerialized]
	protected bool isRestoring;

	/// <summary>
	/// A freshly created buff counts as one stack.
	/// </summary>
	[NotObfuscatedCause("Because of compatibility component: Unity - Compatibility : The field is serializable and the settings 'Obfuscate SerializeAble fields' got deactivated.")]
	public int currentStacks = 1;
}
