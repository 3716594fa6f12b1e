/// <summary>
/// Lazily created singleton that runs the table loads listed in PreloadAll and resolves an id to a
/// display name. ResolveName tries currency, lookup, hero, building, monster, then build data
/// tables, and the first one with a row wins, so an id present in two tables gets the earlier
/// table's name; when none has it, the StringTable.GetString114 value is returned.
/// </summary>
public class DataRegistry
{
	private static DataRegistry instance;

	public static DataRegistry Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new DataRegistry();
			}
			return instance;
		}
	}

	public void PreloadAll()
	{
		CurrencyTable.Load();
		LookupTable.Load();
		HeroTable.Load();
		MonsterDataLookup.Load();
		BuildingDataTable.Load();
		StatDatabase.Load();
		ConfigTable.Load();
		DataRecordTable.Load();
		SupportTable.Load();
		PrefabCatalog.Load();
		AltarLevelTable.Load();
		StringRepository.Load();
		EntryRepository.Load();
		ExtraTable.Load();
		QualityDatabase.Load();
		GenMonsterLevelTable.Load();
		BuffDataTable.Load();
		BuildDataTable.Load();
		LevelTable.Load();
		AbilityTable.Load();
		MonsterDataSource.Load();
		TownFormulas.Load();
		AbilityDatabase.Load();
		BuffRepository.Load();
		AuxiliaryTable.Load();
		BlessDatabase.Load();
		BuildingDataLookup.Load();
	}

	public string ResolveName(string id)
	{
		string name = Strings.StringTable.GetString114();
		if (CurrencyTable.Get(id) != null)
		{
			name = CurrencyTable.Get(id).GetName();
		}
		else if (LookupTable.Get(id) != null)
		{
			name = LookupTable.Get(id).GetName();
		}
		else if (HeroTable.Get(id) != null)
		{
			name = HeroTable.Get(id).GetName();
		}
		else if (BuildingDataTable.Get(id) != null)
		{
			name = BuildingDataTable.Get(id).GetName();
		}
		else if (MonsterDataLookup.Get(id) != null)
		{
			name = MonsterDataLookup.Get(id).GetName();
		}
		else if (BuildDataTable.Get(id) != null)
		{
			name = BuildDataTable.Get(id).GetName();
		}
		return name;
	}
}
