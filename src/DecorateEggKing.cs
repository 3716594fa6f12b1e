/*
 * An Egg King decoration. While it is built, it sets TownMng's isThirdTierUnlock flag.
 * RemoveEffect clears the flag, and RecycleBuilding and RebuildState call RemoveEffect. Each click
 * also counts toward an achievement.
 */
using UnityEngine;
using Strings;

public class DecorateEggKing : DecorateController {
	public override void LoadData(DecorateData newData, bool notify = true) {
		base.LoadData(newData, notify);
		Debug.Log(StringTable.ghc());
	}

	public override void OnBuilt() {
		TownMng.Instance.isThirdTierUnlock = true;
		Debug.Log(StringTable.ghe());
	}

	public override void OnClickDecorate() {
		base.OnClickDecorate();
		SteamAchievementMng.Instance.CountEggKingClicks();
	}

	/// <summary>
	/// Reads the second stats entry as a percentage: "25" gives 1 + 25/100 = 1.25. An empty entry
	/// logs an error and gives 1, and text that isn't a number makes float.Parse throw.
	/// </summary>
	public float ScaleMultiplier {
		get {
			string value = data.ReadEntryStatsA()[1];
			if (string.IsNullOrEmpty(value)) {
				Debug.LogError(StringTable.ghg());
				return 1;
			}

			return 1 + float.Parse(value) / 100;
		}
	}

	public override void RemoveEffect() {
		TownMng.Instance.isThirdTierUnlock = false;
		Debug.Log(StringTable.ghl());
	}

	public override void Update() {
		base.Update();
	}

	public override void RecycleBuilding() {
		RemoveEffect();
		base.RecycleBuilding();
	}
}
