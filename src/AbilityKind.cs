/// <summary>
/// Lists seven kinds of ability, from melee and ranged attacks to healing, summoning and shielding.
/// </summary>
public enum AbilityKind
{
	melee,
	range,
	heal,
	point_magic,
	point_range,
	Summon,
	shield
}
