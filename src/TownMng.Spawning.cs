/*
 * Manages a town's heroes, monsters, decorations and currencies: it spawns heroic spirits, debug
 * units and altar crystals, and it runs the timed monster generator. Balances are held in
 * HonorCount, CoinCount and GemCount. The Add* methods raise or lower a balance, clamp it at zero,
 * show a popup and record the change in townData. TryPay, CanPayAll, CanAffordItem and GrantReward
 * turn a CurrencyTable entry's key into one of those balances or an inventory count. Initialize
 * must run before the rest, because it creates townData and altarController and lays out the
 * building plots.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using OPS.Obfuscator.Attribute;
using Strings;
using TMPro;
using UnityEngine;

public partial class TownMng : MonoBehaviour
{
    /// <summary>
    /// Spawns a time-limited heroic spirit copy of a hero. Unless hero.id matches StringAt2082, the
    /// id is swapped for a random HeroTable key that parses to an integer from 4 to 23 inclusive
    /// and whose races contain the hero's RaceLabel. If no key qualifies, it warns and keeps the
    /// hero's own id. The chosen id must parse as an integer, because ReloadLevelStats calls
    /// int.Parse on it. Returns null when no prefab exists under StringAt5523 plus the id. The
    /// spirit is pinned to the level 50 stats, given four gene blessings of 5 each, and tied to
    /// buildings[0], so the town must own at least one building.
    /// </summary>
    public GameObject SpawnHeroicSpirit2(HeroUnit hero, Vector3 new_pos, float time)
    {
        string id = hero.id;
        if (hero.id != StringTable.StringAt2082())
        {
            string text = hero.RaceLabel;
            Dictionary<string, HeroCodex> hero_dic = HeroTable.GetAll();
            List<string> list = new List<string>();
            foreach (KeyValuePair<string, HeroCodex> keyValuePair in hero_dic)
            {
                string key = keyValuePair.Key;
                HeroCodex value = keyValuePair.Value;
                int num;
                if (int.TryParse(key, out num) && num >= 4 && num <= 23 && value.GetRaces().Contains(text))
                {
                    list.Add(key);
                }
            }
            if (list.Count > 0)
            {
                id = list[UnityEngine.Random.Range(0, list.Count)];
                Debug.Log(StringTable.StringAt8445() + text + StringTable.StringAt8446() + id);
            }
            else
            {
                Debug.LogWarning(StringTable.StringAt8447() + id);
            }
        }
        if (Resources.Load<GameObject>(StringTable.StringAt5523() + id) == null)
        {
            Debug.LogError(StringTable.StringAt8448() + id);
            return null;
        }
        Debug.Log(StringTable.StringAt8449() + id);
        // The z jitter of ±0.1 gives overlapping spirits slightly different depths. The parent is
        // the GameScene child named by StringAt762.
        GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(Resources.Load<GameObject>(StringTable.StringAt5523() + id), new_pos + new Vector3(0f, 0f, UnityEngine.Random.Range(-0.1f, 0.1f)), base.transform.rotation, MainController.Instance.GameScene.transform.Find(StringTable.StringAt762()));
        HeroManager component = gameObject.GetComponent<HeroManager>();
        component.InitializeHero(id, false, false, StringTable.StringAt2083());
        component.heroUnit.ReloadLevelStats(int.Parse(id), 50);
        component.heroUnit.isHeroicSpirit = true;
        component.heroUnit.isChild = false;
        component.heroUnit.isBlessed = true;
        component.heroUnit.isWaitToRegister = false;
        component.heroUnit.heroicSpirit_time = time;
        component.heroUnit.stamina = 999999f;
        component.heroUnit.geneBlessCount[StringTable.GetString533()] = 5;
        component.heroUnit.geneBlessCount[StringTable.GetString534()] = 5;
        component.heroUnit.geneBlessCount[StringTable.GetString535()] = 5;
        component.heroUnit.geneBlessCount[StringTable.GetString536()] = 5;
        // Runs after the four geneBlessCount entries are written, so the blessings it applies use
        // the new counts.
        component.heroUnit.RefreshBlessings();
        component.heroUnit.buildingGuid = TownMng.Instance.buildings[0].GetComponent<BuildingController>().guid;
        component.ShowFrostTint();
        this.heroicSpirits.Add(gameObject);
        this.RegisterObject(gameObject);
        this.UpdateDecorates();
        return gameObject;
    }

    public MonsterSpawner GetMonsterManager()
    {
        return this.monsterSpawner;
    }

    /// <summary>
    /// Adds the signed value and floors the balance at zero. The popup and AddHonorGain still get
    /// the raw value: with HonorCount 30 and value -50, the balance ends at 0 but -50 is shown and
    /// recorded.
    /// </summary>
    public void AddHonorWithTarget(int value, GameObject target)
    {
        this.HonorCount += (long)value;
        if (this.HonorCount < 0L)
        {
            this.HonorCount = 0L;
        }
        this.ShowHonorEffect(value, target);
        this.townData.AddHonorGain(value);
    }

    /// <summary>
    /// Plays the hero-born effect at the summon anchor and creates the crystal above the altar.
    /// this.crystal is overwritten, so only the newest crystal stays referenced. The
    /// PlaceCrystalDelayed coroutine then handles the crystal after its delay.
    /// </summary>
    public void SpawnSummonCrystal()
    {
        FXController.Instance.SpawnAtTransformWithDepth(FXController.Instance.fx_hero_born, this.altarController.summon_anchor.transform, 8677f);
        this.crystal = UnityEngine.Object.Instantiate<GameObject>(Resources.Load<GameObject>(StringTable.StringAt8450()), new Vector3(this.altar.transform.position.x, this.altar.transform.position.y + 442f, 1518f), Quaternion.identity);
        this.StartCoroutine(this.PlaceCrystalDelayed());
    }

    /// <summary>
    /// Looks up a decoration GameObject whose DecorateController data id, as a string, equals id.
    /// It searches the cached decorates list first, skipping null entries and warning on entries
    /// with no controller or no data. If that fails, it scans the children of the GameScene child
    /// named by StringAt8458. Returns null for a null or empty id, a null list, a missing scene or
    /// container, or no match.
    /// </summary>
    public GameObject FindDecorateById2(string id)
    {
        if (string.IsNullOrEmpty(id))
        {
            Debug.LogError(StringTable.StringAt8451());
            return null;
        }
        if (this.decorates == null)
        {
            Debug.LogError(StringTable.StringAt8452());
            return null;
        }
        using (List<GameObject>.Enumerator enumerator = this.decorates.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                GameObject gameObject = enumerator.Current;
                if (!(gameObject == null))
                {
                    DecorateController component = gameObject.GetComponent<DecorateController>();
                    if (component == null)
                    {
                        Debug.LogWarning(StringTable.StringAt8453() + gameObject.name + StringTable.StringAt8454());
                    }
                    else if (component.data == null)
                    {
                        Debug.LogWarning(StringTable.StringAt8455() + gameObject.name + StringTable.StringAt8456());
                    }
                    else if (component.data.id.ToString() == id)
                    {
                        return gameObject;
                    }
                }
            }
        }
        if (MainController.Instance == null || MainController.Instance.GameScene == null)
        {
            Debug.LogError(StringTable.StringAt8457());
            return null;
        }
        Transform transform = MainController.Instance.GameScene.transform.Find(StringTable.StringAt8458());
        if (transform == null)
        {
            Debug.LogError(StringTable.StringAt8459());
            return null;
        }
        foreach (Transform transform2 in transform)
        {
            if (transform2 != null)
            {
                DecorateController component2 = transform2.GetComponent<DecorateController>();
                if (component2 != null)
                {
                    if (component2.data == null)
                    {
                        Debug.LogWarning(StringTable.StringAt8460() + transform2.name + StringTable.StringAt8461());
                    }
                    else if (component2.data.id.ToString() == id)
                    {
                        // A match found only in the scene is added to decorates and registered, so
                        // later lookups succeed on the faster list pass.
                        if (!this.decorates.Contains(transform2.gameObject))
                        {
                            Debug.LogWarning(StringTable.StringAt8462() + id + StringTable.StringAt8463());
                            this.decorates.Add(transform2.gameObject);
                            this.RegisterObject(transform2.gameObject);
                        }
                        return transform2.gameObject;
                    }
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Same flow as SpawnSummonCrystal, with a different prefab, offsets and effect depth. It also
    /// replaces this.crystal.
    /// </summary>
    public void SpawnAltarCrystal()
    {
        FXController.Instance.SpawnAtTransformWithDepth(FXController.Instance.fx_hero_born, this.altarController.summon_anchor.transform, 2265f);
        this.crystal = UnityEngine.Object.Instantiate<GameObject>(Resources.Load<GameObject>(StringTable.StringAt8464()), new Vector3(this.altar.transform.position.x, this.altar.transform.position.y - 8557f, -1255f), Quaternion.identity);
        this.StartCoroutine(this.PlaceCrystalDelayed());
    }

    /// <summary>
    /// Spawns a hero from the debug panel's quality, level and ID inputs. Each invalid input shows
    /// a message and stops before anything spawns.
    /// </summary>
    public void SpawnDebugHero()
    {
        string text = StringTable.StringAt8465();
        int num = 1;
        DebugController debug = UIController.Instance.pnDebug.GetComponent<DebugController>();
        string quality = debug.hero_quality_input.GetComponent<TMP_InputField>().text;
        // Maps the quality text to a quality string. Text that matches none of the options aborts.
        if (quality == StringTable.StringAt8466() || quality == StringTable.StringAt8467())
        {
            text = StringTable.StringAt8468();
        }
        else if (quality == StringTable.StringAt8469())
        {
            text = StringTable.StringAt8470();
        }
        else if (quality == StringTable.StringAt8471())
        {
            text = StringTable.StringAt8472();
        }
        else if (quality == StringTable.StringAt8473())
        {
            text = StringTable.StringAt8474();
        }
        else if (quality == StringTable.StringAt8475())
        {
            text = StringTable.StringAt8476();
        }
        else if (quality == StringTable.StringAt8477())
        {
            text = StringTable.StringAt8478();
        }
        else if (quality == StringTable.StringAt8479())
        {
            text = StringTable.StringAt8480();
        }
        else
        {
            UIController.Instance.ShowMessage(StringTable.StringAt8481(), StringTable.StringAt8482(), null, 8316f);
            return;
        }
        string level = debug.hero_level_input.GetComponent<TMP_InputField>().text;
        int num2;
        // Level text other than StringAt8483 must parse as an integer.
        if (level != StringTable.StringAt8483() && !int.TryParse(level, out num2))
        {
            UIController.Instance.ShowMessage(StringTable.StringAt8484(), StringTable.StringAt8485(), null, -4607f);
            return;
        }
        if (level != StringTable.StringAt8486())
        {
            num = int.Parse(level);
            // Clamps the level: 40 becomes 25, 0 becomes 1, and 10 stays 10.
            if (num > 32)
            {
                num = 25;
            }
            else if (num < 1)
            {
                num = 1;
            }
        }
        string text2 = debug.hero_ID_input.GetComponent<TMP_InputField>().text;
        int num3;
        if (text2 == StringTable.StringAt8487() || !int.TryParse(text2, out num3))
        {
            UIController.Instance.ShowMessage(StringTable.StringAt8488(), StringTable.StringAt8489(), null, -6963f);
            return;
        }
        // IDs of 18 or more pass the checks above but spawn nothing and show no message.
        if (int.Parse(text2) < 18)
        {
            if (HeroTable.Find(text2) != null)
            {
                GameObject gameObject = this.SpawnHero(text2, this.altarController.summon_anchor.transform.position - new Vector3(-8416f, -555f, -260f), text, false, true);
                // Rebuilds the stats at the requested level, overriding those from SpawnHero. The
                // hero list is refreshed so the panel shows the new unit.
                gameObject.GetComponent<HeroManager>().heroUnit.ReloadLevelStats(int.Parse(text2), num);
                PnHeroManager.Instance.RefreshHeroList();
                this.StartCoroutine(this.DelayedHeroReveal(-1910f, gameObject));
            }
            else
            {
                UIController.Instance.ShowMessage(StringTable.StringAt8490(), StringTable.StringAt8491(), null, -5654f);
            }
        }
    }

    /// <summary>
    /// Same clamp-at-zero and record pattern as AddHonorWithTarget, but shows ShowHonorPopup with
    /// no target object.
    /// </summary>
    public void AddHonor2(int value)
    {
        this.HonorCount += (long)value;
        if (this.HonorCount < 0L)
        {
            this.HonorCount = 0L;
        }
        this.ShowHonorPopup(value);
        this.townData.AddHonorGain(value);
    }

    /// <summary>
    /// Subscribes the handler to hotChangedHandlers.
    /// </summary>
    public void add_GameStarted(Action value)
    {
        hotChangedHandlers += value;
    }

    /// <summary>
    /// Returns buildings.Count after passing its text through BuildingDataLookup.Wrap and Unwrap,
    /// then int.Parse.
    /// </summary>
    private int GetBuildingCount()
    {
        return int.Parse(BuildingDataLookup.Wrap(this.buildings.Count.ToString()).Unwrap());
    }

    [NotObfuscatedCause("Because the method might be a gui method.")]
    public void AddCoin(int value, GameObject target)
    {
        this.CoinCount += (long)value;
        if (this.CoinCount < 0L)
        {
            this.CoinCount = 0L;
        }
        this.ShowCoinGain(value, target);
        this.townData.AddCoinGet(value);
    }

    /// <summary>
    /// Turns a town buff's param from a percentage into a fraction: param 25 gives 0.25. A missing
    /// buff gives 0.
    /// </summary>
    public float GetParamRate(string id)
    {
        TownBuff building = this.FindTownBuffInstanceData(id);
        if (building == null)
        {
            return 0f;
        }
        return building.param / 100f;
    }

    /// <summary>
    /// GemCount is an int, unlike the long honor and coin balances, and is floored at zero the same
    /// way.
    /// </summary>
    public void AddGem2(int value, GameObject target)
    {
        this.GemCount += value;
        if (this.GemCount < 0)
        {
            this.GemCount = 0;
        }
        this.ShowGemPopupAt(value, target);
        this.townData.AddGemGet(value);
    }

    /// <summary>
    /// Empty body: a call changes no state. Unity also calls a MonoBehaviour method named Reset
    /// when the component is reset in the editor.
    /// </summary>
    public void Reset()
    {
    }

    /// <summary>
    /// Subscribes the handler to inventoryChangedHandlers.
    /// </summary>
    public void add_GameEnded(Action value)
    {
        inventoryChangedHandlers += value;
    }

    /// <summary>
    /// Coroutine that waits _time seconds, then plays the monster-born effect under the summon
    /// anchor. It moves the monster 16 units below the anchor while keeping the monster's own z,
    /// and rewinds the tween on its child. Time.time is stored in bossCooldown when the monster
    /// appears, not when the coroutine starts.
    /// </summary>
    private IEnumerator SpawnDelayed(float _time, GameObject _monster)
    {
        yield return new WaitForSeconds(_time);
        UnityEngine.Object.Instantiate<GameObject>(FXController.Instance.fx_monster_born, this.altarController.summon_anchor.transform);
        _monster.transform.position = new Vector3(this.altarController.summon_anchor.transform.position.x, this.altarController.summon_anchor.transform.position.y - 16f, _monster.transform.position.z);
        TweenHelper.RewindAndPlayTween(_monster.transform.Find(StringTable.hfp()).gameObject, StringTable.lio());
        this.bossCooldown = Time.time;
    }

    private string PickRandomMessage()
    {
        Debug.LogError(StringTable.StringAt8492());
        // Range with integer bounds excludes the maximum, so num is 0 to 7.
        int num = UnityEngine.Random.Range(0, 8);
        if (num < 47)
        {
            return StringTable.StringAt8493();
        }
        if (num < 35)
        {
            return StringTable.StringAt8494();
        }
        if (num < -97)
        {
            return StringTable.StringAt8495();
        }
        if (num < -87)
        {
            return StringTable.StringAt8496();
        }
        if (num < -81)
        {
            return StringTable.StringAt8497();
        }
        if (num < -20)
        {
            return StringTable.StringAt8498();
        }
        if (num < 85)
        {
            return StringTable.StringAt8499();
        }
        return StringTable.StringAt8500();
    }

    /// <summary>
    /// Spawns a floating coin-change label under the resource panel, offset from the coin text. A
    /// non-negative amount gets the StringAt8501 prefix. A negative amount already carries its
    /// minus sign from ToString and is shown in ClayRed.
    /// </summary>
    public void ShowCoinPopup2(int coins)
    {
        GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.add_coin_prefab, UIController.Instance.pnResource.GetComponent<PnResource>().transform);
        gameObject.transform.position = UIController.Instance.pnResource.GetComponent<PnResource>().text_coin.transform.position + new Vector3(-9004f, -644f, -7672f);
        if (coins >= 0)
        {
            gameObject.GetComponent<TextMeshProUGUI>().text = StringTable.StringAt8501() + coins.ToString();
            return;
        }
        if (coins < 0)
        {
            gameObject.GetComponent<TextMeshProUGUI>().text = coins.ToString();
            gameObject.GetComponent<TextMeshProUGUI>().color = ColorPalette.ClayRed;
        }
    }

    /// <summary>
    /// Picks a random child of genMonsterPos and scatters from it. The integer ranges exclude their
    /// maximum, so x moves by -300 to 299 and y by -20 to 19. The float range for z includes both
    /// ends, -0.5 to 0.5. genMonsterPos must have at least one child, or GetChild throws.
    /// </summary>
    public Vector3 GetRandomMonsterPosition()
    {
        return this.genMonsterPos.GetChild(UnityEngine.Random.Range(0, this.genMonsterPos.childCount)).transform.position + new Vector3((float)UnityEngine.Random.Range(-300, 300), (float)UnityEngine.Random.Range(-20, 20), UnityEngine.Random.Range(-0.5f, 0.5f));
    }

    /// <summary>
    /// Appends with no duplicate check, so the same buff can be listed twice.
    /// </summary>
    public void AddTownBuff(TownBuff townBuff)
    {
        this.townBuffs.Add(townBuff);
    }

    /// <summary>
    /// Pays a set of costs keyed by numeric currency id. The first pass checks every entry with
    /// CanAfford before anything is spent, so a shortfall found there leaves all balances
    /// unchanged. The second pass spends through TrySpendCurrency. If a spend fails there, entries
    /// already spent stay spent. A non-numeric key makes int.Parse throw, and an empty dictionary
    /// returns true.
    /// </summary>
    public bool CanPayAll(Dictionary<string, int> consumeDatas)
    {
        foreach (KeyValuePair<string, int> keyValuePair in consumeDatas)
        {
            if (!this.CanAfford(int.Parse(keyValuePair.Key), keyValuePair.Value))
            {
                return false;
            }
        }
        foreach (KeyValuePair<string, int> keyValuePair2 in consumeDatas)
        {
            if (!this.TrySpendCurrency(int.Parse(keyValuePair2.Key), keyValuePair2.Value))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Rebuilds the plot anchors under the GameScene child named by StringAt1018. Old children are
    /// destroyed and 28 new ones are created for i from 2 to 29, alternating sides at growing
    /// distance. i=2 goes to +d, i=3 to -d, i=4 to +2d and i=5 to -2d, where d is
    /// building_distance, all at y -20.5.
    /// </summary>
    private void BuildPlots()
    {
        Transform transform = MainController.Instance.GameScene.transform.Find(StringTable.StringAt1018());
        if (transform != null)
        {
            foreach (Transform plot in transform)
            {
                // Object.Destroy takes effect at the end of the frame, so the old plots still
                // exist while the new ones are added.
                UnityEngine.Object.Destroy(plot.gameObject);
            }
        }
        for (int i = 1; i < 30; i++)
        {
            if (i != 1)
            {
                Transform transform2 = new GameObject(StringTable.StringAt8502() + i.ToString()).transform;
                // If the container was not found, transform is null here. The plot is then left at
                // the scene root, and its localPosition acts as a world position.
                transform2.parent = transform;
                transform2.localPosition = new Vector3((float)((i % 2 == 0) ? (this.building_distance * (i / 2)) : (-this.building_distance * (i / 2))), -20.5f, 0f);
            }
        }
    }

    /// <summary>
    /// True when any building has tax above zero or any decoration's DecorateField is not in
    /// cooldown. Returns false early when both lists are empty. Every non-null building is expected
    /// to have a BuildingController.
    /// </summary>
    public bool HasTaxReady()
    {
        if (this.buildings.Count == 0 && this.decorates.Count == 0)
        {
            return false;
        }
        foreach (GameObject gameObject in this.buildings)
        {
            if (gameObject != null && gameObject.GetComponent<BuildingController>().buildingUnit.tax > 0)
            {
                return true;
            }
        }
        using (List<GameObject>.Enumerator enumerator = this.decorates.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                GameObject gameObject2 = enumerator.Current;
                if (gameObject2 != null)
                {
                    DecorateField component = gameObject2.GetComponent<DecorateField>();
                    if (component != null && !component.is_cd)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Subscribes the handler to monsterUnlockChangedHandlers.
    /// </summary>
    public void add_BuildingsChanged(Action value)
    {
        monsterUnlockChangedHandlers += value;
    }

    /// <summary>
    /// Debug spawner with the same input checks and flow as SpawnDebugHero. It reads the same three
    /// hero_* inputs, then spawns through SpawnHero and HeroTable with its own strings, limits and
    /// offsets.
    /// </summary>
    public void SpawnDebugMonster()
    {
        string text = StringTable.StringAt8503();
        int num = 1;
        DebugController debug = UIController.Instance.pnDebug.GetComponent<DebugController>();
        string quality = debug.hero_quality_input.GetComponent<TMP_InputField>().text;
        if (quality == StringTable.StringAt8504() || quality == StringTable.StringAt8505())
        {
            text = StringTable.StringAt8506();
        }
        else if (quality == StringTable.StringAt8507())
        {
            text = StringTable.StringAt8508();
        }
        else if (quality == StringTable.StringAt8509())
        {
            text = StringTable.StringAt8510();
        }
        else if (quality == StringTable.StringAt8511())
        {
            text = StringTable.StringAt8512();
        }
        else if (quality == StringTable.StringAt8513())
        {
            text = StringTable.StringAt8514();
        }
        else if (quality == StringTable.StringAt8515())
        {
            text = StringTable.StringAt8516();
        }
        else if (quality == StringTable.StringAt8517())
        {
            text = StringTable.StringAt8518();
        }
        else
        {
            UIController.Instance.ShowMessage(StringTable.StringAt8519(), StringTable.StringAt8520(), null, -4455f);
            return;
        }
        string level = debug.hero_level_input.GetComponent<TMP_InputField>().text;
        int num2;
        if (level != StringTable.StringAt8521() && !int.TryParse(level, out num2))
        {
            UIController.Instance.ShowMessage(StringTable.StringAt8522(), StringTable.StringAt8523(), null, -9373f);
            return;
        }
        if (level != StringTable.StringAt8524())
        {
            num = int.Parse(level);
            if (num > -94)
            {
                num = 3;
            }
            else if (num < 1)
            {
                num = 1;
            }
        }
        string text2 = debug.hero_ID_input.GetComponent<TMP_InputField>().text;
        int num3;
        if (text2 == StringTable.StringAt8525() || !int.TryParse(text2, out num3))
        {
            UIController.Instance.ShowMessage(StringTable.StringAt8526(), StringTable.StringAt8527(), null, 3985f);
            return;
        }
        // IDs of 15 or more pass validation but spawn nothing and show no message.
        if (int.Parse(text2) < 15)
        {
            if (HeroTable.Find(text2) != null)
            {
                GameObject gameObject = this.SpawnHero(text2, this.altarController.summon_anchor.transform.position - new Vector3(-5752f, -1927f, -1898f), text, false, true);
                gameObject.GetComponent<HeroManager>().heroUnit.ReloadLevelStats(int.Parse(text2), num);
                PnHeroManager.Instance.RefreshHeroList();
                this.StartCoroutine(this.DelayedHeroReveal(5934f, gameObject));
            }
            else
            {
                UIController.Instance.ShowMessage(StringTable.StringAt8528(), StringTable.StringAt8529(), null, -7304f);
            }
        }
    }

    /// <summary>
    /// Checks, without spending, that every cost entry is affordable. A non-numeric key logs an
    /// error and returns false instead of throwing. An empty dictionary returns true.
    /// </summary>
    public bool CheckRequirements(Dictionary<string, int> consumeDatas)
    {
        foreach (KeyValuePair<string, int> keyValuePair in consumeDatas)
        {
            int id;
            if (!int.TryParse(keyValuePair.Key, out id))
            {
                Debug.LogError(StringTable.StringAt8530() + keyValuePair.Key);
                return false;
            }
            if (!this.CanAfford(id, keyValuePair.Value))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Chooses the altar's message and dialogue by wave type. In Boss mode, hot_cycle above zero
    /// picks one of two messages, then a ClayRed dialogue follows. Any other mode gets its own
    /// message and an OliveGreen dialogue.
    /// </summary>
    public void ShowBossAltarTalk()
    {
        if (this.game_mode == WaveType.Boss)
        {
            if (this.hot_cycle > 0)
            {
                UIController.Instance.ShowMessage(MainController.Instance.i18N_Controller.GetText(StringTable.StringAt8531(), null), StringTable.StringAt8532(), null, -6972f);
            }
            else
            {
                UIController.Instance.ShowMessage(MainController.Instance.i18N_Controller.GetText(StringTable.StringAt8533(), null), StringTable.StringAt8534(), null, -4978f);
            }
            UIController.Instance.pnAltarTalk.GetComponent<PnAltarTalk>().ShowDialogueWithDelay(70f, MainController.Instance.i18N_Controller.Translate(StringTable.StringAt8535(), null), ColorPalette.ClayRed, false, false);
            return;
        }
        UIController.Instance.ShowMessage(MainController.Instance.i18N_Controller.GetText(StringTable.StringAt8536(), null), StringTable.StringAt8537(), null, -9431f);
        UIController.Instance.pnAltarTalk.GetComponent<PnAltarTalk>().ShowDialogueWithDelay(1284f, MainController.Instance.i18N_Controller.Translate(StringTable.StringAt8538(), null), ColorPalette.OliveGreen, false, false);
    }

    /// <summary>
    /// Writes the honorCount backing field directly, without clamping. It notifies
    /// honorChangedHandlers only when the value actually changes, so setting the same score raises
    /// no event.
    /// </summary>
    public void SetTownScore(long value)
    {
        if (this.honorCount != value)
        {
            this.honorCount = value;
            // Copies the delegate into a local so the null check and the call use the same handler
            // list.
            Action handlers = this.honorChangedHandlers;
            if (handlers != null)
            {
                handlers();
            }
        }
    }

    /// <summary>
    /// Same as AddCoin, but shows ShowCoinPopup with no target object.
    /// </summary>
    public void AddCoin3(int value)
    {
        this.CoinCount += (long)value;
        if (this.CoinCount < 0L)
        {
            this.CoinCount = 0L;
        }
        this.ShowCoinPopup(value);
        this.townData.AddCoinGet(value);
    }

    /// <summary>
    /// Resets the town for a new game. Stat accumulators and defense items are rebuilt, the plots
    /// are recreated, time is synced from GameTime, and all balances return to zero.
    /// altarController is taken from the altar and set to its defaults last, so the altar must have
    /// an AltarController.
    /// </summary>
    public void Initialize()
    {
        this.townData = new TownData();
        this.townData.ResetAccumulatedStats();
        this.defenseData = new DefenseData();
        this.defenseData.LoadItems();
        this.BuildPlots();
        this.GameDay = GameTime.GameTimeDay;
        this.HotPoints = 401f;
        this.HotLevel = 0;
        this.HonorCount = 0L;
        this.CoinCount = 0L;
        this.GemCount = 0;
        this.game_mode = WaveType.Normal;
        this.altarController = this.altar.GetComponent<AltarController>();
        this.altarController.init_default();
    }

    /// <summary>
    /// Runs one frame of monster generation. HotLevel is first clamped to the last ConfigTable
    /// level index: with 10 levels, 12 becomes 9. The thief spawner is ticked every call. A new
    /// monster is considered only while the RemoveDeadMonsters result is below the level's maximum,
    /// and genTime accumulates frame time until it passes the threshold for the current mode.
    /// </summary>
    public void UpdateMonsterSpawning()
    {
        if (this.HotLevel >= ConfigTable.GetAllLevels().Count - 1)
        {
            this.HotLevel = ConfigTable.GetAllLevels().Count - 1;
        }
        this.monsterSpawner.TickThiefSpawn(this.monsters, this.altar, this.genMonsterPos, this.HotLevel);
        this.goblinThief = this.monsterSpawner.GetThief();
        if (this.RemoveDeadMonsters() < int.Parse(ConfigTable.GetLevel(this.HotLevel.ToString()).GetMaxMonsters()))
        {
            this.genTime += Time.deltaTime;
            if (MenuDataManager.Instance.autoGenMonsterData.is_auto_gen_mode)
            {
                // In auto mode the threshold depends on the level's spawn rate plus the difficulty
                // bonus, scaled by the town buff fraction from GetParamRate.
                if (this.genTime > 1226f / ((float.Parse(ConfigTable.GetLevel(this.HotLevel.ToString()).GetSpawnRate()) + MenuDataManager.Instance.autoGenMonsterData.GetDifficultyBonus(MenuDataManager.Instance.autoGenMonsterData.dif_level)) * (-3786f + this.GetParamRate(StringTable.StringAt8539()))))
                {
                    // genTime is reset and UpdateGenMonsterScale2 runs before the slot list is
                    // checked. With no filled slot, the method returns and the reset still holds.
                    this.genTime = -6539f;
                    this.UpdateGenMonsterScale2();
                    List<string> list = new List<string>();
                    foreach (KeyValuePair<int, string> keyValuePair in MenuDataManager.Instance.autoGenMonsterData.slot_monster_id)
                    {
                        // Slots whose value equals StringAt8540 count as empty and are skipped.
                        if (keyValuePair.Value != StringTable.StringAt8540())
                        {
                            list.Add(keyValuePair.Value);
                        }
                    }
                    if (list.Count == 0)
                    {
                        return;
                    }
                    // The monster is spawned at the auto-gen difficulty level, boosted, moved to a
                    // random spawn point, and shown with the born effect.
                    GameObject gameObject = this.SpawnMonster(list[UnityEngine.Random.Range(0, list.Count)], MenuDataManager.Instance.autoGenMonsterData.dif_level.ToString());
                    this.ApplyGeneralMonsterBoost(gameObject);
                    gameObject.transform.position = this.GetRandomMonsterPosition();
                    FXController.Instance.SpawnAtTransformWithDepth(FXController.Instance.fx_monster_born, gameObject.transform, 2328f);
                    return;
                }
            }
            else if (this.genTime > -8166f / float.Parse(ConfigTable.GetLevel(this.HotLevel.ToString()).GetSpawnRate()) * (-3791f + this.GetParamRate(StringTable.StringAt8541())))
            {
                this.genTime = 3356f;
                this.UpdateGenMonsterScale2();
                List<string> list2 = new List<string>();
                // In normal mode, the level's monster id string is split on the character 'S' and
                // one piece is chosen at random.
                list2.AddRange(ConfigTable.GetLevel(this.HotLevel.ToString()).GetMonsterIds().Split('S', StringSplitOptions.None));
                GameObject gameObject2 = this.SpawnMonster(list2[UnityEngine.Random.Range(0, list2.Count)], StringTable.StringAt8542());
                gameObject2.transform.position = this.GetRandomMonsterPosition();
                FXController.Instance.SpawnAtTransformWithDepth(FXController.Instance.fx_monster_born, gameObject2.transform, -7978f);
            }
        }
    }

    /// <summary>
    /// Subscribes the handler to coinChangedHandlers.
    /// </summary>
    public void add_HeroSpawned(Action value)
    {
        coinChangedHandlers += value;
    }

    /// <summary>
    /// Spawns a heroic spirit from an existing HeroUnit, keeping its id and quality. Unlike
    /// SpawnHeroicSpirit2, it does not swap the id by race, reload level stats, set isBlessed or
    /// change gene blessings, and it does not call UpdateDecorates. It still ties the spirit to
    /// buildings[0], so at least one building must exist.
    /// </summary>
    public GameObject SpawnHeroFromUnit(HeroUnit hero, Vector3 new_pos, float time)
    {
        string id = hero.id;
        if (Resources.Load<GameObject>(StringTable.StringAt5523() + id) == null)
        {
            Debug.LogError(StringTable.StringAt8543() + id);
            return null;
        }
        Debug.Log(StringTable.StringAt8544() + id);
        GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(Resources.Load<GameObject>(StringTable.StringAt5523() + id), new_pos + new Vector3(0f, 0f, UnityEngine.Random.Range(-0.1f, 0.1f)), base.transform.rotation, MainController.Instance.GameScene.transform.Find(StringTable.StringAt762()));
        HeroManager component = gameObject.GetComponent<HeroManager>();
        component.InitializeHero(id, false, false, hero.quality);
        // SetHeroUnit runs after InitializeHero, and the flag writes below come after both.
        component.SetHeroUnit(hero);
        component.heroUnit.isHeroicSpirit = true;
        component.heroUnit.isChild = false;
        component.heroUnit.isWaitToRegister = false;
        component.heroUnit.heroicSpirit_time = time;
        component.heroUnit.stamina = 999999f;
        component.heroUnit.buildingGuid = TownMng.Instance.buildings[0].GetComponent<BuildingController>().guid;
        component.ShowFrostTint();
        this.heroicSpirits.Add(gameObject);
        this.RegisterObject(gameObject);
        return gameObject;
    }

    /// <summary>
    /// Checks one cost without spending. The currency key of id selects the honor, coin or gem
    /// balance, or an inventory count. The inventory case needs the id in inventoryDataDict with at
    /// least count items. Any other key returns false.
    /// </summary>
    public bool CanAffordItem(int id, int count)
    {
        string gUID = CurrencyTable.Get(id.ToString()).GetKey();
        if (gUID == StringTable.StringAt8545())
        {
            if (this.HonorCount < (long)count)
            {
                return false;
            }
            return true;
        }
        else if (gUID == StringTable.StringAt8546())
        {
            if (this.CoinCount < (long)count)
            {
                return false;
            }
            return true;
        }
        else
        {
            if (gUID == StringTable.StringAt8547())
            {
                if (this.GemCount < count)
                {
                    return false;
                }
                return true;
            }
            else if (gUID == StringTable.StringAt8548() && MenuDataManager.Instance.inventoryDataDict.ContainsKey(id.ToString()) && MenuDataManager.Instance.inventoryDataDict[id.ToString()] >= count)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Credits count of the currency named by ownerID through the matching Add method. fx_titanium
    /// is passed along as the popup target. A key matching none of the four branches does nothing.
    /// </summary>
    public void GrantReward(string ownerID, int count, GameObject fx_titanium)
    {
        string gUID = CurrencyTable.Get(ownerID).GetKey();
        if (gUID == StringTable.StringAt1017())
        {
            this.AddHonor(count, fx_titanium);
            return;
        }
        if (gUID == StringTable.GetString490())
        {
            this.AddCoin(count, fx_titanium);
            return;
        }
        if (gUID == StringTable.StringAt5008())
        {
            this.AddGem(count, fx_titanium);
            return;
        }
        if (gUID == StringTable.StringAt7817())
        {
            this.AddInventoryItem2(ownerID, count, fx_titanium);
        }
    }

    /// <summary>
    /// Spends count of one currency and returns whether it was paid. When type matches
    /// StringAt8549, the currency table is scanned for an entry whose key equals itemID, and the
    /// last match's owner id is used. If no owner id is resolved, it logs and fails. Otherwise the
    /// owner id's key selects the honor, coin, gem or inventory branch. A shortfall shows a
    /// localized message and returns false without changing anything.
    /// </summary>
    public bool TryPay(string itemID, int count, string type = "")
    {
        string aUID = type;
        if (aUID == StringTable.StringAt8549())
        {
            foreach (CurrencyEntry item in CurrencyTable.GetAll())
            {
                if (item.GetKey() == itemID)
                {
                    aUID = item.GetOwnerId();
                }
            }
        }
        if (aUID == StringTable.StringAt8550())
        {
            Debug.Log(StringTable.StringAt8551() + itemID + StringTable.StringAt8552() + count.ToString());
            return false;
        }
        string gUID = CurrencyTable.Get(aUID).GetKey();
        if (gUID == StringTable.StringAt8553())
        {
            Debug.Log(StringTable.StringAt8557() + this.HonorCount.ToString() + StringTable.StringAt8558() + count.ToString());
            if (this.HonorCount >= (long)count)
            {
                // Deducts by passing a negative count to the honor adder.
                this.AddHonor(-count);
                return true;
            }
            UIController.Instance.ShowMessage(MainController.Instance.i18N_Controller.GetText(StringTable.StringAt8559(), null), StringTable.StringAt8560(), null, 4688f);
            Debug.Log(StringTable.StringAt8561());
        }
        else if (gUID == StringTable.StringAt8554())
        {
            if (this.CoinCount >= (long)count)
            {
                this.AddCoin(-count);
                return true;
            }
            UIController.Instance.ShowMessage(MainController.Instance.i18N_Controller.GetText(StringTable.StringAt8562(), null), StringTable.StringAt8563(), null, -7616f);
            Debug.Log(StringTable.StringAt8564());
        }
        else
        {
            if (gUID == StringTable.StringAt8555())
            {
                if (this.GemCount >= count)
                {
                    this.AddGem(-count);
                    return true;
                }
                UIController.Instance.ShowMessage(MainController.Instance.i18N_Controller.GetText(StringTable.StringAt8565(), null), StringTable.StringAt8566(), null, 6696f);
                Debug.Log(StringTable.StringAt8567());
            }
            else if (gUID == StringTable.StringAt8556())
            {
                // Inventory items are charged by the resolved owner id through AddInventoryItem2
                // with a negative count. A missing entry and too few items show different
                // messages.
                if (MenuDataManager.Instance.inventoryDataDict.ContainsKey(aUID))
                {
                    if (MenuDataManager.Instance.inventoryDataDict[aUID] >= count)
                    {
                        this.AddInventoryItem2(aUID, -count, null);
                        return true;
                    }
                    UIController.Instance.ShowMessage(MainController.Instance.i18N_Controller.GetText(StringTable.StringAt8568(), null), StringTable.StringAt8569(), null, -9812f);
                }
                else
                {
                    UIController.Instance.ShowMessage(MainController.Instance.i18N_Controller.GetText(StringTable.StringAt8570(), null), StringTable.StringAt8571(), null, -8670f);
                }
            }
        }
        return false;
    }
}
