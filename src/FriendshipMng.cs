/*
 * Keeps one scene-wide instance that spawns monster eggs and stores a list of friendship pairs.
 * Each spawn method builds a gene string, either by merging two parents' genes or by taking a
 * stored EggUnit's egg gene, and maps that string to a prefab table name. It then instantiates the
 * prefab from the catalog path via Resources, initializes its EggManager, parents it under a named
 * child of the game scene and registers it with TownMng. The spawn methods differ only in gene
 * source, the colour family of table names and the container they parent into. The friendship list
 * is only ever cleared here.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class FriendshipMng : MonoBehaviour
{
    // Singleton instance
    public static FriendshipMng Instance { get; private set; }

    // List to store friendship values
    public List<FriendshipData> friendships = new List<FriendshipData>();

    // Make FriendshipMng a Singleton for easy access from anywhere
    private void Awake()
    {
        // The first instance to wake becomes Instance, and any later one destroys its own
        // GameObject, so Instance stays the first.
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Debug.Log("FriendshipMng: Awake");
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// GetInstance, FetchInstance and ReadInstance all return the same static Instance, which is
    /// null until an Awake has run.
    /// </summary>
    public static FriendshipMng GetInstance()
    {
        return Instance;
    }

    public static FriendshipMng FetchInstance()
    {
        return Instance;
    }

    public static FriendshipMng ReadInstance()
    {
        return Instance;
    }

    /// <summary>
    /// Merges both parents' genes and picks a base-family egg placed under EggSpawnZone. The
    /// remaining parameters pass unchanged to EggManager.init.
    /// </summary>
    public GameObject SpawnEggWithParents(string parent1Genes, string parent2Genes, string parent1Quality, string parent2Quality, Vector3 pos, float parent1Age, float parent2Age, bool isParent1Rare, bool isParent2Rare)
    {
        string result = CombineGenes(parent1Genes, parent2Genes);
        Debug.Log($"EGG_INFO: FriendshipMng - CreateEgg: child_monster_eggID = {result}");
        GameObject egg = null;

        string monsterTableName = "BaseMonsterEgg";
        // The d/D check comes first, so any gene string containing either letter uses the NikEgg
        // table whatever its length. Otherwise length picks the tier: 1 is Ics, 2 or 3 is Dark, 4
        // or more is Legend, and an empty string keeps BaseMonsterEgg. Example: "ab" and "bc"
        // merge to three distinct characters, giving Dark.
        if (result.Contains("d") || result.Contains("D"))
        {
            monsterTableName = "BaseMonsterEggNikEgg";
        }
        else if (result.Length == 1)
        {
            monsterTableName = "BaseMonsterEggIcs";
        }
        else if (result.Length > 1 && result.Length < 4)
        {
            monsterTableName = "BaseMonsterEggDark";
        }
        else if (result.Length >= 4)
        {
            monsterTableName = "BaseMonsterEggLegend";
        }
        Debug.Log($"EGG_INFO: FriendshipMng - CreateEgg: objID = {monsterTableName}");

        // The table name is resolved to a Resources path through PrefabCatalog, and the loaded
        // prefab must carry an EggManager for init to be reached.
        egg = Instantiate(Resources.Load<GameObject>(PrefabCatalog.Get(monsterTableName).GetPath()));
        egg.GetComponent<EggManager>().init(monsterTableName, parent1Genes, parent2Genes, result, parent1Quality, parent2Quality, parent1Age, parent2Age, isParent1Rare, isParent2Rare);
        // Position is assigned after parenting, and transform.position is world space, so the egg
        // lands at pos regardless of the container's transform.
        egg.transform.SetParent(MainController.Instance.GameScene.transform.Find("EggSpawnZone"));
        egg.transform.position = pos;
        // Every spawn path adds the egg to eggs and registers it with TownMng, so TownMng sees
        // each egg created here.
        TownMng.Instance.eggs.Add(egg);
        TownMng.Instance.RegisterObject(egg);
        return egg;
    }

    public GameObject SpawnEggFromUnit(EggUnit unit, Vector3 pos)
    {
        // Uses the stored egg gene as it is, with no recombination, so a saved egg keeps its tier.
        // The parent fields come from the unit.
        string result = unit.egg_gene;
        Debug.Log($"EGG_INFO: FriendshipMng - CreateEgg: child_monster_eggID = {result}");
        GameObject egg = null;

        string monsterTableName = "BaseMonsterEgg";
        if (result.Contains("d") || result.Contains("D"))
        {
            monsterTableName = "BaseMonsterEggNikEgg";
        }
        else if (result.Length == 1)
        {
            monsterTableName = "BaseMonsterEggIcs";
        }
        else if (result.Length > 1 && result.Length < 4)
        {
            monsterTableName = "BaseMonsterEggDark";
        }
        else if (result.Length >= 4)
        {
            monsterTableName = "BaseMonsterEggLegend";
        }
        egg = Instantiate(Resources.Load<GameObject>(PrefabCatalog.Get(monsterTableName).GetPath()));
        egg.GetComponent<EggManager>().init(monsterTableName, unit.parent1_gene, unit.parent2_gene, unit.egg_gene, unit.parent1_quality, unit.parent2_quality, unit.parent1_age, unit.parent2_age, unit.is_parent1_rare, unit.is_parent2_rare);
        egg.transform.SetParent(MainController.Instance.GameScene.transform.Find("EggSpawnZone"));
        egg.transform.position = pos;
        TownMng.Instance.eggs.Add(egg);
        TownMng.Instance.RegisterObject(egg);
        return egg;
    }

    /// <summary>
    /// Same as SpawnEggFromUnit, except the egg is parented under BreedContainer.
    /// </summary>
    public GameObject SpawnEggFromUnitData(EggUnit unit, Vector3 pos)
    {
        string result = unit.egg_gene;
        Debug.Log($"EGG_INFO: SearchEggMng - CreateEgg_2: result = {result}");
        GameObject egg = null;

        string monsterTableName = "BaseMonsterEgg";
        if (result.Contains("d") || result.Contains("D"))
        {
            monsterTableName = "BaseMonsterEggNikEgg";
        }
        else if (result.Length == 1)
        {
            monsterTableName = "BaseMonsterEggIcs";
        }
        else if (result.Length > 1 && result.Length < 4)
        {
            monsterTableName = "BaseMonsterEggDark";
        }
        else if (result.Length >= 4)
        {
            monsterTableName = "BaseMonsterEggLegend";
        }
        egg = Instantiate(Resources.Load<GameObject>(PrefabCatalog.Get(monsterTableName).GetPath()));
        egg.GetComponent<EggManager>().init(monsterTableName, unit.parent1_gene, unit.parent2_gene, unit.egg_gene, unit.parent1_quality, unit.parent2_quality, unit.parent1_age, unit.parent2_age, unit.is_parent1_rare, unit.is_parent2_rare);
        egg.transform.SetParent(MainController.Instance.GameScene.transform.Find("BreedContainer"));
        egg.transform.position = pos;
        TownMng.Instance.eggs.Add(egg);
        TownMng.Instance.RegisterObject(egg);
        return egg;
    }

    public GameObject SpawnEggWithGenes(string parent1Genes, string parent2Genes, string parent1Quality, string parent2Quality, Vector3 pos, float parent1Age, float parent2Age, bool isParent1Rare, bool isParent2Rare)
    {
        string result = CombineGenes(parent1Genes, parent2Genes);
        Debug.Log($"EGG_INFO: FriendshipMng - CreateEgg_3: child_monster_eggID = {result}");
        GameObject egg = null;

        // Uses the Blue family of table names with the same tier rules, and parents eggs under
        // BreedContainer_2.
        string monsterTableName = "BaseMonsterEggBlue";
        if (result.Contains("d") || result.Contains("D"))
        {
            monsterTableName = "BaseMonsterEggBlueNikEgg";
        }
        else if (result.Length == 1)
        {
            monsterTableName = "BaseMonsterEggBlueIcs";
        }
        else if (result.Length > 1 && result.Length < 4)
        {
            monsterTableName = "BaseMonsterEggBlueDark";
        }
        else if (result.Length >= 4)
        {
            monsterTableName = "BaseMonsterEggBlueLegend";
        }
        Debug.Log($"EGG_INFO: FriendshipMng - CreateEgg_3: objID = {monsterTableName}");
        egg = Instantiate(Resources.Load<GameObject>(PrefabCatalog.Get(monsterTableName).GetPath()));
        egg.GetComponent<EggManager>().init(monsterTableName, parent1Genes, parent2Genes, result, parent1Quality, parent2Quality, parent1Age, parent2Age, isParent1Rare, isParent2Rare);
        egg.transform.SetParent(MainController.Instance.GameScene.transform.Find("BreedContainer_2"));
        egg.transform.position = pos;
        TownMng.Instance.eggs.Add(egg);
        TownMng.Instance.RegisterObject(egg);
        return egg;
    }

    public GameObject SpawnEggWithTraits(string parent1Genes, string parent2Genes, string parent1Quality, string parent2Quality, Vector3 pos, float parent1Age, float parent2Age, bool isParent1Rare, bool isParent2Rare)
    {
        string result = CombineGenes(parent1Genes, parent2Genes);
        Debug.Log($"EGG_INFO: FriendshipMng - CreateEgg_4: child_monster_eggID = {result}");
        GameObject egg = null;

        // Uses the Pink family of table names with the same tier rules, and parents eggs under
        // BreedContainer_3.
        string monsterTableName = "BaseMonsterEggPink";
        if (result.Contains("d") || result.Contains("D"))
        {
            monsterTableName = "BaseMonsterEggPinkNikEgg";
        }
        else if (result.Length == 1)
        {
            monsterTableName = "BaseMonsterEggPinkIcs";
        }
        else if (result.Length > 1 && result.Length < 4)
        {
            monsterTableName = "BaseMonsterEggPinkDark";
        }
        else if (result.Length >= 4)
        {
            monsterTableName = "BaseMonsterEggPinkLegend";
        }
        Debug.Log($"EGG_INFO: DropEggMng - CreateEgg_4: objID = {monsterTableName}");
        egg = Instantiate(Resources.Load<GameObject>(PrefabCatalog.Get(monsterTableName).GetPath()));
        egg.GetComponent<EggManager>().init(monsterTableName, parent1Genes, parent2Genes, result, parent1Quality, parent2Quality, parent1Age, parent2Age, isParent1Rare, isParent2Rare);
        egg.transform.SetParent(MainController.Instance.GameScene.transform.Find("BreedContainer_3"));
        egg.transform.position = pos;
        TownMng.Instance.eggs.Add(egg);
        TownMng.Instance.RegisterObject(egg);
        return egg;
    }

    /// <summary>
    /// Concatenates both strings and keeps each character once, so the result length is the count
    /// of distinct characters. Comparison is case-sensitive: "aA" and "a" give two characters.
    /// Character order follows HashSet enumeration.
    /// </summary>
    private string CombineGenes(string first, string second)
    {
        return new string(new HashSet<char>(first + second).ToArray());
    }

    /// <summary>
    /// ClearFriendships and ResetFriendships both empty the list in place, keeping the same List
    /// object.
    /// </summary>
    public void ClearFriendships()
    {
        friendships.Clear();
    }

    public void ResetFriendships()
    {
        friendships.Clear();
    }

    /// <summary>
    /// A serializable pair of hero GUID strings with a friendship value that defaults to 0 when not
    /// given.
    /// </summary>
    [Serializable]
    public class FriendshipData
    {
        public string hero1Guid;
        public string hero2Guid;
        public float friendshipValue;

        public FriendshipData(string h1, string h2, float value = 0f)
        {
            hero1Guid = h1;
            hero2Guid = h2;
            friendshipValue = value;
        }
    }
}
