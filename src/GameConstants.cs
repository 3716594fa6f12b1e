/// <summary>
/// Shared static numbers: an ascending threshold list and a maximum value of 300.
/// </summary>
public class GameConstants
{
	public static int[] Thresholds = new int[] { 10, 100, 200 };

	public static int MaximumValue = 300;
}
