/*
 * Seeds a new game's town state, asking the save manager whether to give a starter kit or a bare
 * start, then resets the decorate panel's bars.
 */
using UnityEngine;

public class GameDataMng: MonoBehaviour
{
	static GameDataMng instance;

    // Update is called once per frame
    void Update()

	{
    }

    public void InitializeNewGame()
	{
		// Both branches reset the same unlock entry to a fresh list of two false flags; only the
		// starter kit adds 300 coins, 10 honor and a building with a hero, and turns auto spawn
		// on.
		if (MainController.Instance.saveManager.ShouldGiveStarterKit())

		{
			TownMng.Instance.AddCoin(300);

			TownMng.Instance.AddHonor(10);

			TownMng.Instance.PlaceBuildingWithHero(Strings.StringTable.ww(), Strings.StringTable.ww(), Strings.StringTable.StringAt1019());
			TownMng.Instance.MonsterUnlockStates[Strings.StringTable.goa()] = new();
			TownMng.Instance.MonsterUnlockStates[Strings.StringTable.goa()].Add(false);
			TownMng.Instance.MonsterUnlockStates[Strings.StringTable.goa()].Add(false);



			TownMng.Instance.SetAutoSpawnActive(true);
		}
		else
		{
            Debug.Log(Strings.StringTable.irg());
			TownMng.Instance.SetAutoSpawnActive(false);
			TownMng.Instance.MonsterUnlockStates[Strings.StringTable.goa()] = new();
			TownMng.Instance.MonsterUnlockStates[Strings.StringTable.goa()].Add(false);
			TownMng.Instance.MonsterUnlockStates[Strings.StringTable.goa()].Add(false);

		}
		UIController.Instance.pnDecorate.GetComponent<PnDecorate>().ResetBars();


	}

	public static GameDataMng Instance
	{
		get { return instance; }
		private set { instance = value; }
	}
}
