/// <summary>
/// Names four sources a buff can come from, including special abilities and town buffs.
/// </summary>
public enum BuffSource
{
	SpecialAbility,
	Blessed,
	Buff,
	TownBuff
}
