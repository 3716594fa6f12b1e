/*
 * Tracks one altar's rite state for its current level: the level number, how many rites remain,
 * and cooldown and readiness fields. Almost every getter looks up the AltarLevelTable row for the
 * level by its string form and parses one text field to int or float on each call, so nothing is
 * cached and a non-numeric field makes the parse throw. Initialize sets the level and fills
 * current_rite_count to that level's RiteCount. The consume methods lower the count to zero, the
 * restore methods raise it to RiteCount, and AdvanceLevel adds any capacity the new level brings.
 */
using Newtonsoft.Json;

[System.Serializable]
public class AltarUnit
{
	/// <summary>
	/// Key into AltarLevelTable, so every config-derived value changes with it; within this class
	/// it is set by Initialize and raised by AdvanceLevel.
	/// </summary>
	public int level;

	public bool CDphase;

	public float riteCDremaining;

	/// <summary>
	/// Remaining rites; the methods here keep it between 0 and RiteCount as long as it starts in
	/// that range.
	/// </summary>
	public int current_rite_count;

	public float currentRiteReadyProcess;

	public bool riteReady;

	public float RiteDuration()
	{
		// float.Parse reads the table text with the current culture's number format.
		return float.Parse(AltarLevelTable.GetConfig(level.ToString()).GetRiteTime());
	}

	public bool IsRiteOpen
	{
		get
		{
			return (AltarLevelTable.GetConfig(level.ToString()).GetRiteState() == Strings.StringTable.wx());
		}
	}

	public float RiteSpeed()
	{
		return float.Parse(AltarLevelTable.GetConfig(level.ToString()).GetRiteCd());
	}

	public float RiteCooldown
	{
		get
		{
			return float.Parse(AltarLevelTable.GetConfig(level.ToString()).GetRiteCd());
		}
	}

	public int RiteCount
	{
		get
		{
			return int.Parse(AltarLevelTable.GetConfig(level.ToString()).GetRiteCount());
		}
	}
	/// <summary>
	/// Splits RiteData on '|', trims each piece and compares it exactly and case-sensitively: "A |
	/// B" with "B" gives true, but " B" never matches because only the pieces are trimmed.
	/// </summary>
	public bool HasPipeEntry(string a)
	{
		if (string.IsNullOrEmpty(RiteData))
		{
			return false;
		}
		string[] b = RiteData.Split('|');
		foreach (string str in b)
		{
			if (str.Trim() == a)
			{
				return true;
			}
		}
		return false;
	}

	public int MaxRiteCount()
	{
		return int.Parse(AltarLevelTable.GetConfig(level.ToString()).GetRiteCount());
	}

	public int RiteLimit()
	{
		return int.Parse(AltarLevelTable.GetConfig(level.ToString()).GetRiteLimit());
	}

	public string RiteData
	{
		get
		{
			return AltarLevelTable.GetConfig(level.ToString()).GetRiteData();
		}
	}
	public void Initialize(int a)
	{
		level = a;
		currentRiteReadyProcess = 0f;
		riteReady = false;
		CDphase = false;
		riteCDremaining = 0f;
		current_rite_count = RiteCount;
	}

	public bool IsRiteLocked()
	{
		return (AltarLevelTable.GetConfig(level.ToString()).GetRiteState() == Strings.StringTable.StringAt775());
	}

	public float RiteDelay()
	{
		return float.Parse(AltarLevelTable.GetConfig(level.ToString()).GetRiteCd());
	}
	public bool CanPerformRite()
	{
		// True only while the count is below capacity, so with 3 of 3 remaining it returns false;
		// HasUnusedRiteSlots and HasFreeRiteSlot use the same test.
		return (current_rite_count < RiteCount);
	}

	public bool HasUnusedRiteSlots()
	{
		return (current_rite_count < RiteCount);
	}

	public bool IsRiteFlagged()
	{
		return (AltarLevelTable.GetConfig(level.ToString()).GetRiteFlag() == Strings.StringTable.StringAt776());
	}

	public bool IsRiteDisabled()
	{
		return (AltarLevelTable.GetConfig(level.ToString()).GetRiteState() == Strings.StringTable.StringAt777());
	}
	public int CountRites()
	{
		return CountPipeEntries(RiteData);
	}
	/// <summary>
	/// Counts the pieces that are not blank after trimming: "A||B| " gives 2, and a null or empty
	/// string gives 0.
	/// </summary>
	public static int CountPipeEntries(string a)
	{
		if (string.IsNullOrEmpty(a))
		{
			return 0;
		}
		string[] obj = a.Split('|');
		int num = 0;
		for (int i = 0; i < obj.Length; i++)
		{
			if (!string.IsNullOrEmpty(obj[i].Trim()))
			{
				num++;
			}
		}
		return num;
	}

	public bool IsRiteEnabled()
	{
		return (AltarLevelTable.GetConfig(level.ToString()).GetRiteState() == Strings.StringTable.StringAt778());
	}

	public int RiteCapacity()
	{
		return int.Parse(AltarLevelTable.GetConfig(level.ToString()).GetRiteCount());
	}

	public int RiteMinimum()
	{
		return int.Parse(AltarLevelTable.GetConfig(level.ToString()).GetRiteLimit());
	}

	public bool IsRiteSpecial()
	{
		return (AltarLevelTable.GetConfig(level.ToString()).GetRiteFlag() == Strings.StringTable.StringAt779());
	}

	public int RiteSlotWidth()
	{
		return int.Parse(AltarLevelTable.GetConfig(level.ToString()).GetRiteSlot());
	}
	public AltarUnit()
	{
	}

	public int RiteBonus()
	{
		return int.Parse(AltarLevelTable.GetConfig(level.ToString()).GetRiteSlot());
	}

	public float RiteTimeOffset()
	{
		return float.Parse(AltarLevelTable.GetConfig(level.ToString()).GetRiteTime());
	}
	public void ConsumeRite()
	{
		// The guard stops at zero, so extra calls change nothing; UseRite and ConsumeRiteOnce
		// behave the same way.
		if (current_rite_count > 0)
		{
			current_rite_count--;
		}
	}

	public int RiteWeight()
	{
		return int.Parse(AltarLevelTable.GetConfig(level.ToString()).GetLevelUpCost());
	}

	public string RiteNameData()
	{
		return AltarLevelTable.GetConfig(level.ToString()).GetRiteData();
	}
	public int RiteTier()
	{
		return int.Parse(AltarLevelTable.GetConfig(level.ToString()).GetRiteLimit());
	}
	public void UseRite()
	{
		if (current_rite_count > 0)
		{
			current_rite_count--;
		}
	}
	public void RestoreRite()
	{
		// Adds one only while the count is below the level's RiteCount; ReplenishRite works the
		// same way.
		if (current_rite_count < RiteCount)
		{
			current_rite_count++;
		}
	}

	public int RiteLevelCost()
	{
		return int.Parse(AltarLevelTable.GetConfig(level.ToString()).GetLevelUpCost());
	}

	public float RiteTimeBase
	{
		get
		{
			return float.Parse(AltarLevelTable.GetConfig(level.ToString()).GetRiteTime());
		}
	}

	public int RiteRewardTier()
	{
		return int.Parse(AltarLevelTable.GetConfig(level.ToString()).GetRiteLimit());
	}
	public void ReplenishRite()
	{
		if (current_rite_count < RiteCount)
		{
			current_rite_count++;
		}
	}
	/// <summary>
	/// Keeps this derived value out of Newtonsoft JSON output.
	/// </summary>
	[JsonIgnore]
	public int RiteBaseWeight
	{
		get
		{
			return int.Parse(AltarLevelTable.GetConfig(level.ToString()).GetLevelUpCost());
		}
	}

	public bool HasAvailableRites()
	{
		return (current_rite_count > 0);
	}

	public int RiteStrength()
	{
		return int.Parse(AltarLevelTable.GetConfig(level.ToString()).GetLevelUpCost());
	}

	public int RiteSpan()
	{
		return int.Parse(AltarLevelTable.GetConfig(level.ToString()).GetLevelUpCost());
	}

	public bool IsRiteSelected
	{
		get
		{
			return (AltarLevelTable.GetConfig(level.ToString()).GetRiteFlag() == Strings.StringTable.wx());
		}
	}
	/// <summary>
	/// Read-only aliases of IsRiteSelected and RiteCount, also left out of JSON.
	/// </summary>
	[JsonIgnore] public bool is_operating => IsRiteSelected;
	[JsonIgnore] public bool isResearched => IsRiteSelected;
	[JsonIgnore] public int rite_count => RiteCount;

	// the four gene kinds a rite blesses (the same letters as the heroes' race labels)
	public static class RiteKey
	{
		public const string Love = "A";
		public const string Might = "B";
		public const string Wisdom = "C";
		public const string Mystery = "D";
	}
	public int RiteSlotIndex
	{
		get
		{
			return int.Parse(AltarLevelTable.GetConfig(level.ToString()).GetRiteSlot());
		}
	}

	public bool HasFreeRiteSlot()
	{
		return (current_rite_count < RiteCount);
	}
	public bool HasRitesLeft()
	{
		return (current_rite_count > 0);
	}

	public int RiteRecordCount()
	{
		return int.Parse(AltarLevelTable.GetConfig(level.ToString()).GetRiteCount());
	}
	public void ConsumeRiteOnce()
	{
		if (current_rite_count > 0)
		{
			current_rite_count--;
		}
	}
	public int RiteIndexLimit
	{
		get
		{
			return int.Parse(AltarLevelTable.GetConfig(level.ToString()).GetRiteLimit());
		}
	}
	/// <summary>
	/// The old capacity must be read before level++, because RiteCount reads the new level's row
	/// afterwards. For example, with a capacity of 3 rising to 5 and a count of 1, the count
	/// becomes 3. If the capacity stays the same or drops, the count is left as it is.
	/// </summary>
	public void AdvanceLevel()
	{
		int a = RiteCount;
		level++;
		if (RiteCount > a)
		{
			current_rite_count += RiteCount - a;
		}
	}

	/// <summary>
	/// Gives the same result as CountRites, as do CountRiteTokens and CountRiteSegments.
	/// </summary>
	public int CountRiteEntries()
	{
		return CountPipeEntries(RiteData);
	}

	public int CountRiteTokens()
	{
		return CountPipeEntries(RiteData);
	}

	public string RiteDescriptor()
	{
		return AltarLevelTable.GetConfig(level.ToString()).GetRiteData();
	}

	public int CountRiteSegments()
	{
		return CountPipeEntries(RiteData);
	}
}
