/// <summary>
/// Names four unit states; Born, declared first, is the enum's zero default value.
/// </summary>
public enum UnitState
{
	Born,
	Following,
	Attacking,
	Dead
}
