/*
 * Handles town actions: assigning heroes to buildings, spawning heroes, monsters and buildings
 * (some from debug input fields), spending and granting currencies, and tracking hot points and
 * hot level. Hot progress flows through AddHot, which clamps HotPoints and can unlock the boss
 * summon, and through HotLevelUp, which raises HotLevel through a setter that wraps the level and
 * notifies listeners. Spending goes through TrySpend and granting through AddResourceReward; both
 * dispatch on a currency id to AddHonor, AddCoin, AddGem or AddInventoryItem2. Listeners are added
 * and removed through the Add/Remove methods and are invoked from setters only when a value
 * changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Strings;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public partial class TownMng : MonoBehaviour{

    /// <summary>
    /// Checks run in order: hero object, building object, BuildingController, buildingUnit,
    /// HeroManager, heroUnit. The first missing one logs an error and returns before anything
    /// changes. Only then is the hero handed to BuildingController.AssignHeroResident.
    /// </summary>
    public void AssignHeroToBuilding2(GameObject resident, GameObject building)
    {
        if (resident == null){
            Debug.LogError("This hero is not existing!");
            return;
        }
        
        if (building == null){
            Debug.LogError("This building is not existing!");
            return;
        }
        
        BuildingController building_controller = building.GetComponent<BuildingController>();
        
        if (building_controller == null){
            Debug.LogError("[" + building.name + "] NOT exist BuildingController!");
            return;
        }

        if (building_controller.buildingUnit == null){
            Debug.LogError("[" + building.name + "] NOT exist BuildingController.buildingUnit!");
            return;
        }

        HeroManager resident_manager = resident.GetComponent<HeroManager>();
        
        if (resident_manager == null){
            Debug.LogError("[" + resident.name + "] NOT exist HeroManager!");
            return;
        }

        if (resident_manager.heroUnit == null){
            Debug.LogError("[" + resident.name + "] NOT exist HeroManager.heroUnit!");
            return;
        }
        
        // Comparing guids stops the same hero being added twice; a duplicate is logged at normal
        // level and is not treated as an error.
        foreach (string resident_guid in building_controller.buildingUnit.residents){
            if (resident_guid == resident_manager.heroUnit.guid){
                Debug.Log("This hero has been in the residents");
                return;
            }
        }

        building_controller.AssignHeroResident(resident_manager.heroUnit);
    }

    public EggManager FindEgg(string instanceId){
        // Returning early keeps a null key away from Dictionary.TryGetValue, which throws on null;
        // an empty id also short-circuits to null.
        if (string.IsNullOrEmpty(instanceId)) return null;
        
        if (eggsByGuid.TryGetValue(instanceId, out var egg)){
            return egg;
        }
        return null;
    }

    public TownBuff[] GetTownBuffs(int number = 1){
        // Both buffs share one rolled duration, so the pair always comes back with matching
        // timing.
        float gold_per = TownBuff.RollDurationSeconds();
        
        TownBuff town_buff_1 = PickRandomTownBuff("BubbleBuilding", number, gold_per);
        TownBuff town_buff_2 = PickRandomTownBuff("BubbleKill", number, gold_per);
        
        // The method returns a two-element array only when both picks succeed; if either is null
        // it logs an error and returns null, not a partial array.
        if (town_buff_1 != null && town_buff_2 != null){
            // The divisor 4989 affects only this log line, not the returned buffs.
            Debug.Log(string.Format("The current gold growth multiplier is  --> {0} .", gold_per / 4989f));
            return new TownBuff[] {town_buff_1, town_buff_2};
        }else{
            Debug.LogError("This TownBuff is not existing!");
        }

        return null;
    }

    public void RemoveStateChanged(Action value){
        // Removes a handler added through AddStateChanged; removing a delegate that was never
        // added leaves the invocation list unchanged.
        monsterUnlockChangedHandlers -= value;
    }
    
    /// <summary>
    /// Returns true only after deducting; on a shortfall it shows a tip and returns false. Example:
    /// HonorCount 10 and spent_num 4 calls AddHonor(-4, attackTarget) and returns true; spent_num
    /// 12 shows the honor tip and returns false.
    /// </summary>
    public bool TrySpend(string reward_type, int spent_num, GameObject attackTarget, string monsterType = ""){
        string seeking_type = monsterType;
        // The currency type is looked up from the table only when monsterType is book. The scan
        // has no break, so if several entries share the id, the last one wins.
        if (seeking_type == I18NKey.book){
            foreach (CurrencyEntry dataItem in CurrencyTable.GetAll()){
                if (dataItem.GetId() == reward_type){
                    seeking_type = dataItem.GetTypeKey();
                }
            }
        }
        
        // If the lookup leaves the type as book (no matching entry, or the entry's type key is
        // also book), nothing is spent and the method returns false.
        if (seeking_type == I18NKey.book){
            Debug.Log("Attacking target name[" + reward_type + "] , monster type is book, pass SpentHonor " + spent_num);
            return false;
        }
        
        // There is no default case; an id that matches none of the four keys falls through to
        // return false without a tip.
        switch (CurrencyTable.GetById(seeking_type).GetId()){
            case (I18NKey.type_honor):
                if (HonorCount >= spent_num){
                    AddHonor(-spent_num, attackTarget);
                    return true;
                }else{
                    UIController.Instance.AddTip(MainController.Instance.i18N_Controller.GetUiContent(I18NKey.TipNotifySpentResourceTitle, null), I18NKey.text_honor, null, -4267f);
                    Debug.Log("Rejected HOnor ~~~~");
                }
                break;
            case (I18NKey.type_coin):
                if (CoinCount >= spent_num){
                    AddCoin(-spent_num, attackTarget);
                    return true;
                }else{
                    UIController.Instance.AddTip(MainController.Instance.i18N_Controller.GetUiContent(I18NKey.TipNotifySpentResourceTitle, null), I18NKey.text_gold_coin, null, 8786f);
                    Debug.Log("Rejected Coin ~~~~");
                }
                break;
            case (I18NKey.type_gem):
                if (GemCount >= spent_num){
                    AddGem(-spent_num, attackTarget);
                    return true;
                }else{
                    UIController.Instance.AddTip(MainController.Instance.i18N_Controller.GetUiContent(I18NKey.TipNotifySpentResourceTitle, null), I18NKey.text_gem, null, 5909f);
                    Debug.Log("Rejected Gem ~~~~");
                }
                break;
            case (I18NKey.source):
                // Inventory balances are keyed by the resolved type, not by reward_type. A missing
                // key and a low count show the same tip with different float arguments.
                if (MenuDataManager.Instance.inventoryDataDict.ContainsKey(seeking_type)){
                    if (MenuDataManager.Instance.inventoryDataDict[seeking_type] >= spent_num){
                        AddInventoryItem2(seeking_type, -spent_num, attackTarget);
                        return true;
                    }else{
                        UIController.Instance.AddTip(MainController.Instance.i18N_Controller.GetUiContent(I18NKey.TipNotifySpentResourceTitle, null), I18NKey.text_target_spirit, null, -800f);
                    }
                }else{
                    UIController.Instance.AddTip(MainController.Instance.i18N_Controller.GetUiContent(I18NKey.TipNotifySpentResourceTitle, null), I18NKey.text_target_spirit, null, 7377f);
                    Debug.Log("new one! Rejected ~~~~");
                }
                break;
        }
        
        return false;
   }
    
    public void MarkEmptyRoomArrows()
    {
        // Each call spawns one arrow for every building still under its default resident count and
        // keeps it in building_arrows.
        foreach (var building in buildings) {
            if (building.GetComponent<BuildingController>().buildingUnit.residents.Count < building.GetComponent<BuildingController>().buildingUnit.default_residents_num)
            {
                var arrow = FXController.Instance.SpawnUnderParent(FXController.Instance.fx_empty_room_arrow, building.GetComponent<BuildingController>().ui_anchor.transform);
                building_arrows.Add(arrow);
            }
        }
    }
    
    /// <summary>
    /// Converts the target's gold_ui_anchor position through the objects camera and render texture
    /// transforms, so the text appears over the world object inside the UI panel.
    /// </summary>
    public void ShowHonorFloatText(int value, GameObject target){
        GameObject cloneObj = Instantiate(add_honor_prefab, UIController.Instance.pnResource.GetComponent<PnResource>().transform);
        cloneObj.transform.position = CommonUtility.ComputeOffsetPosition(
            cloneObj.transform, 
            target.transform.Find(I18NKey.gold_ui_anchor), 
            MainController.Instance.ObjectsCamera.transform, 
            MainController.Instance.RenderTexture.transform
        );
        
        // Zero counts as a gain and gets the type_add prefix. A negative value already carries its
        // minus sign from ToString and is only recolored, so -5 shows as "-5" in ClayRed.
        if (value >= 0)
            cloneObj.GetComponent<TextMeshProUGUI>().text = I18NKey.type_add + value.ToString();
        else if(value < 0){
            cloneObj.GetComponent<TextMeshProUGUI>().text = value.ToString();
            cloneObj.GetComponent<TextMeshProUGUI>().color = ColorPalette.ClayRed;
        }
    }

    public int GetTownLevel(){
        // Reads the same gemCount field that SetTownLevel and ApplyTownLevel write.
        return gemCount;
    }

    private void PruneDeadEntries(){
        // Time builds up only on calls to this method. Once it reaches 4337 the timer is set back
        // to 2107, so every later rebuild comes after another 2230 accumulated seconds.
        refreshTimer += Time.deltaTime;
        if (refreshTimer >= 4337f){
            refreshTimer = 2107f;
            // ToDictionary builds new dictionaries without null-valued entries. Any reference to
            // the old dictionary taken before this point keeps the stale entries.
            heroesByGuid = heroesByGuid.Where(pair => pair.Value != null).ToDictionary(pair => pair.Key, pair => pair.Value);
            eggsByGuid = eggsByGuid.Where(pair => pair.Value != null).ToDictionary(pair => pair.Key, pair => pair.Value);
            buildingsByGuid = buildingsByGuid.Where(pair => pair.Value != null).ToDictionary(pair => pair.Key, pair => pair.Value);
            monstersByGuid = monstersByGuid.Where(pair => pair.Value != null).ToDictionary(pair => pair.Key, pair => pair.Value);
            decoratesByKey = decoratesByKey.Where(pair => pair.Value != null).ToDictionary(pair => pair.Key, pair => pair.Value);
            cachedObjectsByKey = cachedObjectsByKey.Where(pair => pair.Value != null).ToDictionary(pair => pair.Key, pair => pair.Value);
            Debug.Log("Update dict data completion update!!");
        }
    }

    public float HotPoints{
        get{
            return hotPoints;
        }
        set{
            // The float comparison makes re-assigning the current value silent. Each real change
            // invokes hotChangedHandlers, so AddHot can fire it up to three times in one call.
            if (hotPoints != value){
                hotPoints = value;
                hotChangedHandlers?.Invoke();
            }                       
        }
    }

    public void PlaceBuildingWithHero(string hero_ID, string building_ID, string hero_Quality){
        // Order matters here: the hero is spawned and the list refreshed before the building
        // exists, and AssignResidentChecked needs both.
        GameObject p_hero = SpawnHero(hero_ID, MainController.Instance.GameScene.transform.Find(I18NKey.hero_spawn_anchor).position, hero_Quality, false, false);
        PnHeroManager.Instance.RefreshHeroList();
        // The building slot is the spawn_anchor child at index CountBuildings(). With 2 buildings
        // it takes child 2, the third slot, so the anchor must have more children than existing
        // buildings.
        GameObject p_building = SpawnBuilding(building_ID, MainController.Instance.GameScene.transform.Find(I18NKey.spawn_anchor).GetChild(CountBuildings()).position, true);
        AssignResidentChecked(p_hero, p_building);
        // Only x is copied, so the hero lines up with its building while keeping its own height
        // and depth.
        p_hero.transform.position = new Vector3(p_building.transform.position.x, p_hero.transform.position.y, p_hero.transform.position.z);
        p_building.transform.parent = MainController.Instance.GameScene.transform.Find(I18NKey.spawn_anchor);
        // Setting transform.parent keeps the world position by default, so build_pos stores the
        // world position in effect after reparenting.
        p_building.GetComponent<BuildingController>().buildingUnit.build_pos = p_building.transform.position;
    }

    /// <summary>
    /// Returns on the first hero whose quality falls in the group for the requested quality. Null
    /// entries and heroes without HeroManager are skipped, and if no hero matches, the result is
    /// false.
    /// </summary>
    public bool HasHeroQuality(string quality){
        Debug.Log(string.Format("---> The quality string is {0}[length:{1}]---<<", quality, heros.Count));
        foreach(GameObject hero in heros){
            if(hero == null)
                continue;
            HeroManager hero_manager = hero.GetComponent<HeroManager>();
            if(hero_manager == null){
                Debug.Log("There are not heroManager");
                continue;
            }

            string hero_quality = hero_manager.heroUnit.quality;
            Debug.Log("---> SeekingQuality string is [" + hero_quality);
            
            if (quality == I18NKey.quality_SSR){
                if (hero_quality == I18NKey.quality_back_SSR ||
                    hero_quality == I18NKey.quality_back_SR ||
                    hero_quality == I18NKey.quality_back_R ||
                    hero_quality == I18NKey.quality_SSR ||
                    hero_quality == I18NKey.quality_back_SSR
                ){
                    Debug.Log("---> quality[" + quality + "] get [" + hero_quality);
                    return true;
                }
            }
            
            // For quality_R the accepted values are exactly the four listed here.
            if (quality == I18NKey.quality_R){
                if (hero_quality == I18NKey.quality_back_R ||
                    hero_quality == I18NKey.quality_back_SR ||
                    hero_quality == I18NKey.quality_SR  ||
                    hero_quality == I18NKey.quality_back_SSR
                ){
                    Debug.Log("---> quality[" + quality + "] get [" + hero_quality);
                    return true;
                }
            }

            if (quality == I18NKey.quality_back){
                if (hero_quality == I18NKey.quality_back_R || 
                    hero_quality == I18NKey.quality_back_SR ||
                    hero_quality == I18NKey.quality_back_SSR
                ){
                    Debug.Log("---> quality[" + quality + "] get [" + hero_quality);
                    return true;
                }
            }

            // The StringTable-named quality accepts two other StringTable values; these are
            // compared as returned and not interpreted here.
            if (quality == StringTable.mca()){
                if (hero_quality == StringTable.mcb() ||
                    hero_quality == StringTable.mcc()
                ){
                    Debug.Log(StringTable.mcd() + quality + StringTable.mce() + hero_quality);
                    return true;
                }
            }

            // UR accepts only a UR hero.
            if (quality == I18NKey.quality_UR){
                if (hero_quality == I18NKey.quality_UR)
                {
                    Debug.Log("---> quality[" + quality + "] get [" + hero_quality);
                    return true;
                }    
            }
        }
        Debug.Log("<<--- quality[" + quality + "] NOT get ---<<");
        return false;
    }

    public void SetTownLevel(int level){
        // Listeners on gemChangedHandlers, added through AddLevelChanged, fire only when the
        // stored value actually changes.
        if (gemCount != level){
            gemCount = level;
            gemChangedHandlers?.Invoke();
        }
    }

    public bool HasOpenResidentSlot(){
        // There is no early exit; the loop visits every building and skips null entries. The
        // result is true if any building has fewer residents than default_residents_num.
        bool has_open_slot = false;
        foreach (GameObject building in buildings){
            if (building != null && building.GetComponent<BuildingController>().buildingUnit.residents.Count < building.GetComponent<BuildingController>().buildingUnit.default_residents_num){
                has_open_slot = true;
            }
        }
        return has_open_slot;
    }

    public void ApplyTownLevel(int level){
        // Same behavior as SetTownLevel: it writes gemCount and notifies only on change.
        if (gemCount != level){
            gemCount = level;
            gemChangedHandlers?.Invoke();
        }
    }

    public GameObject SpawnMonster(string monsterId, string monsterLevel = "0"){
        // The prefab comes from ResourceCacheManager when an instance exists, otherwise straight
        // from Resources.
        string prefab_path = MonsterDataLookup.GetById(monsterId).GetPrefabPath();
        GameObject prefab = null;
        if (ResourceCacheManager.Instance != null){
            prefab = ResourceCacheManager.Instance.Load<GameObject>(prefab_path);
        }else{
            prefab = Resources.Load<GameObject>(prefab_path);
        }

        // The monster is instantiated at (999, 999) under the anchor and initialized there, then
        // moved onto the anchor. Each placement draws its own random z in [-0.5, 0.5].
        GameObject monster = Instantiate(prefab, new Vector3(999f, 999f, Random.Range(-0.5f, 0.5f)), base.transform.rotation, MainController.Instance.GameScene.transform.Find(StringTable.StringAt762()));
        monster.GetComponent<MonsterManager>().InitializeMonster(monsterLevel);
        monster.transform.position = MainController.Instance.GameScene.transform.Find(StringTable.StringAt762()).position + new Vector3(0f, 0f, Random.Range(-0.5f, 0.5f));
        // Registering in monsters lets AllBossesDead see the new monster.
        monsters.Add(monster);
        RegisterObject(monster);
        return monster;
    }

    public int HotLevel{
        get{
            return _hot_level;
        }
        set{
            _hot_level = value;
            // Reaching the config row count starts a new cycle and drops the level back by 7.
            // Example: with 30 rows, setting 30 increments hot_cycle and stores 23.
            if (_hot_level >= ConfigTable.GetAll().Count){
                hot_cycle++;
                UIController.Instance.AddTip(MainController.Instance.i18N_Controller.GetTipContent(StringTable.mdm(), null), StringTable.GetString158(), null, 2f);
                _hot_level = ConfigTable.GetAll().Count - 7;
            }
            // Handlers and the achievement check run on every set, using the level as it stands
            // after any wrap.
            hotLevelChangedHandlers?.Invoke();
            SteamAchievementMng.Instance.CheckLevelMilestones(HotLevel, hot_cycle);
        }
    }

    public void SummonFromDebug(){
        string quality = StringTable.mcl();
        int level = 1;
        DebugController debug_controller = UIController.Instance.pnDebug.GetComponent<DebugController>();

        string quality_text = debug_controller.hero_quality_input.GetComponent<TMP_InputField>().text;
        // Input text is matched against StringTable pairs to choose the summon quality; unmatched
        // text shows a tip and stops before any other field is read.
        if (quality_text == StringTable.mcm() || quality_text == StringTable.mcn()){
            quality = StringTable.mco();
        }else if (quality_text == StringTable.mcp()){
            quality = StringTable.mcq();
        }else if (quality_text == StringTable.mcr()){
            quality = StringTable.mcs();
        }else if (quality_text == StringTable.mct()){
            quality = StringTable.mcu();
        }else if (quality_text == StringTable.mcv()){
            quality = StringTable.mcw();
        }else if (quality_text == StringTable.mcx()){
            quality = StringTable.mcy();
        }else if (quality_text == StringTable.mcz()){
            quality = StringTable.mda();
        }else{
            UIController.Instance.AddTip(StringTable.mdb(), StringTable.mdc(), null, -4978f);
            return;
        }

        string level_text = debug_controller.hero_level_input.GetComponent<TMP_InputField>().text;
        // Level text must either equal the StringTable value or parse as an int.
        if (level_text != StringTable.mdd() && !int.TryParse(level_text, out _)){
            UIController.Instance.AddTip(StringTable.mde(), StringTable.mdf(), null, 9327f);
            return;
        }

        // A parsed level is clamped to 1..4; "7" becomes 4 and "0" becomes 1.
        if (level_text != StringTable.mdg()){
            level = int.Parse(level_text);
            if (level > 4){
                level = 4;
            }else if (level < 1){
                level = 1;
            }
        }

        string hero_id = debug_controller.hero_ID_input.GetComponent<TMP_InputField>().text;
        // The hero id must parse as an int before any table lookup.
        if (hero_id == StringTable.mdh() || !int.TryParse(hero_id, out _)){
            UIController.Instance.AddTip(StringTable.mdi(), StringTable.mdj(), null, 5977f);
            return;
        }

        if (int.Parse(hero_id) < 1){
            if (HeroTable.GetDataById(hero_id) != null){
                // The hero is placed at a fixed offset from the altar summon anchor. Its level is
                // then set from the parsed id and level, and the reveal coroutine starts after the
                // list refresh.
                GameObject hero = SpawnHero(hero_id.ToString(), altarController.summon_anchor.transform.position - new Vector3(-3667f, -9364f, 9186f), quality, false, true);
                hero.GetComponent<HeroManager>().heroUnit.SetupLevel(int.Parse(hero_id), level);
                PnHeroManager.Instance.RefreshHeroList();
                StartCoroutine(DelayedHeroReveal(9007f, hero));
                return;
            }
            UIController.Instance.AddTip(StringTable.mdk(), StringTable.mdl(), null, 2033f);
        }
    }

    public bool AllBossesDead(){
        // An empty list counts as all bosses dead.
        if(monsters.Count == 0)
            return true;
        
        // Non-boss monsters are ignored; the first living boss makes the result false.
        foreach(GameObject monster in monsters){
            if (monster.GetComponent<MonsterManager>().monsterUnit.isBoss 
            && monster.GetComponent<MonsterManager>().monsterUnit.isDead == false){
                return false;
            }
        }

        return true;
    }

    public int RollRandomHero(){
        // A pseudo-random manager, when present, replaces the weighted roll below.
        if (MainController.Instance.heroPseudoRandomManager != null){
            return MainController.Instance.heroPseudoRandomManager.getDrawHeroRarity();
        }

        int weight_total = 0;
        int seeking_hero_rarity = -1;
        
        // Hero table rows "0" to "3" supply the weights. Random.Range on ints excludes the
        // maximum, so the roll lies in 0..total-1.
        for (int i = 0; i < 4; i++){
            weight_total += int.Parse(HeroTable.GetDataById(i.ToString()).GetWeight());
        }

        int rarity_rand = Random.Range(0 , weight_total);
        // Subtracting each weight until the roll goes negative picks the row. Example: weights 50,
        // 30, 15, 5 and a roll of 85 go 35, 5, -10, which selects row 2's rarity.
        for (int i = 0; i < 4; i++){
            rarity_rand -= int.Parse(HeroTable.GetDataById(i.ToString()).GetWeight());
            if (rarity_rand < 0){
                seeking_hero_rarity = int.Parse(HeroTable.GetDataById(i.ToString()).GetRarityType());
                break;
            }
        }

        // If all weights are zero, Random.Range(0, 0) returns 0, no subtraction goes negative, and
        // -1 is returned after logging.
        if (seeking_hero_rarity == -1){
            Debug.LogError("[" + rarity_rand + "]: The resouce getting error!");
        }
        
        return seeking_hero_rarity;
    }

    public void AddStateChanged(Action value){
        monsterUnlockChangedHandlers += value;
    }
    
    public void BuildDebug()
    {
        var id = UIController.Instance.pnDebug.GetComponent<DebugController>().building_ID_input.GetComponent<TMP_InputField>().text;
        // The id must differ from the StringTable value and parse as an int; otherwise an
        // invalid-id tip is shown.
        if (id == StringTable.GetString114() || !int.TryParse(id, out int num))
        {
            UIController.Instance.AddTip(I18NKey.BuildingIdInvalidTip, StringTable.GetString154(), null, 0f);
            return;
        }

        // Spawning happens only if the building table has the id; an unknown id shows a not-found
        // tip.
        if (BuildingDataTable.GetById(id) != null)
        {
            SpawnBuilding(id.ToString(), MainController.Instance.GameScene.transform.Find(StringTable.StringAt1018()).position, true);
        }
        else
        {
            UIController.Instance.AddTip(I18NKey.BuildingIdNotFoundTip, StringTable.GetString154(), null, 0f);
        }
    }

    public GameObject SpawnHeroAt(string heroType, Vector3 position, GameObject summoner, string quality){
        // Without a summoner there is no building to assign the hero to, so it returns null before
        // loading anything.
        if (summoner == null){
            Debug.LogError("[" + heroType + "] attempted to initialize with an empty parameter summon_type = [" + quality + "]" );
            return null;
        }

        GameObject hero_ = Instantiate(Resources.Load<GameObject>("Prefabs/HeroManager/" + heroType),
            position + new Vector3(4106f, -6074f, Random.Range(-4620f, 74f)), base.transform.rotation, MainController.Instance.GameScene.transform.Find(I18NKey.hero_spawn_anchor));
        
        if (hero_ == null){
            Debug.LogError("The resource [" + heroType + "] is missing!");
            return null;
        }
        
        HeroManager hero_manager = hero_.GetComponent<HeroManager>();
        // The instance is destroyed before returning null so no uninitialized hero stays in the
        // scene.
        if (hero_manager == null){
            Debug.LogError( "Resource：------>" + heroType + "<------，missing the component[HeroManager]！");
            Destroy(hero_);
            return null;
        }

        hero_manager.InitializeHero(heroType, true, false, quality);
        
        // The hero is registered as summoned before it is assigned as a resident of the summoner.
        AddSummonedHero(hero_, null);
        AssignResidentChecked(hero_, summoner);
        
        // The hero takes the summoner's x and keeps its own y and z.
        hero_.transform.position = new Vector3(summoner.transform.position.x, hero_.transform.position.y, hero_.transform.position.z);

        PnHeroManager.Instance.RefreshHeroList();
        return hero_;
    }

    public TownBuff[] GetSecondaryTownBuffs2(int number = 1)
    {
        // Works like GetTownBuffs: one shared roll, both picks required, otherwise null. Only the
        // log divisor differs.
        float gold_per = TownBuff.RollDurationSeconds();
        
        TownBuff townBuff = PickRandomTownBuff("BubbleBuilding", number, gold_per);
        TownBuff townBuff2 = PickRandomTownBuff("BubbleKill", number, gold_per);
        
        if (townBuff != null && townBuff2 != null)
        {
            Debug.Log($"The current gold growth multiplier is  --> {gold_per / 6339f} .");
            return new[] {townBuff, townBuff2};
        }
        else{
            Debug.LogError("This TownBuff is not existing!");
        }
        return null;
    }

    public void AddLevelChanged(Action value){
        // Listeners added here are invoked by SetTownLevel and ApplyTownLevel.
        gemChangedHandlers += value;
    }

    public void ShowGemFloatText(int value){
        GameObject cloneObj = Instantiate(add_gem_prefab, UIController.Instance.pnResource.GetComponent<PnResource>().transform);
        // The text appears 3 units above the gem counter. Zero gets the plus prefix, and negatives
        // keep their minus sign and turn ClayRed.
        cloneObj.transform.position = UIController.Instance.pnResource.GetComponent<PnResource>().text_gem.transform.position + new Vector3(0f, 3f, 0f);
        
        if (value >= 0)
            cloneObj.GetComponent<TextMeshProUGUI>().text = I18NKey.plus + value.ToString();
        else if(value < 0){
            cloneObj.GetComponent<TextMeshProUGUI>().text = value.ToString();
            cloneObj.GetComponent<TextMeshProUGUI>().color = ColorPalette.ClayRed;
        }
    }

    public void HotLevelUp()
    {
        int num = HotLevel;
        // Going through the HotLevel setter means the wrap, handlers and achievement check all run
        // for this increment.
        HotLevel = num + 1;
        
        // bossCooldown is treated as a start time from Time.time; a value of 0 skips the timing
        // feedback entirely.
        if (bossCooldown > 0.0f){
            float time_hot = Time.time - bossCooldown;
            Debug.Log(string.Format("retrieve_time_spent:{0}", time_hot));

            string talk = null;
            // A fast clear is 30 seconds or less at level 15 or above. The else branch pairs with
            // this condition, so a fast clear with no next config row shows nothing.
            if (time_hot <= 30 && HotLevel >= 15){
                // The bound check keeps GetById within existing rows. Example: a next-level
                // NeedHot of 200 gives back 100 hot through AddHot.
                if (HotLevel + 1 < ConfigTable.GetAll().Count){
                    num = HotLevel + 1;
                    float need_level_up_hot = float.Parse(ConfigTable.GetById(num.ToString()).GetNeedHot());
                    float drop_hot = need_level_up_hot / 2f;

                    Debug.Log(string.Format("retrieve_need_hot:{0}, drop_hot:{1}", need_level_up_hot, drop_hot));
                    AddHot(drop_hot);
                   
                    SteamAchievementMng.Instance.ReportFastChallenge();
                    
                    UIController.Instance.AddTip(MainController.Instance.i18N_Controller.GetTipContent(I18NKey.TipHot29, null), StringTable.GetString158(), null, 2f);
                    UIController.Instance.pnAltarTalk.GetComponent<PnAltarTalk>().ShowDialogueWithDelay(
                        2f, 
                        MainController.Instance.i18N_Controller.GetUiContent( 
                            I18NKey.TipFastChallenge, null
                        ), ColorPalette.OliveGreen, false, false);
                }
            }
            else{
                UIController.Instance.pnAltarTalk.GetComponent<PnAltarTalk>().ShowDialogueWithDelay(
                    1.5f, 
                    MainController.Instance.i18N_Controller.GetTipContent(
                        I18NKey.TipSlowChallenge, null
                    ), ColorPalette.OliveGreen, false, false);
                UIController.Instance.AddTip(MainController.Instance.i18N_Controller.GetUiContent(I18NKey.TipHot30, null), StringTable.GetString158(), null, 0f);
            }
            
            num = HotLevel;
            // Talk is read for the level after any wrap and bonus, so it matches the level the bar
            // now shows.
            talk = ConfigTable.GetById(num.ToString()).GetTalk();
            UIController.Instance.uISceneTop.GetComponent<UISceneTop>().SwitchStateHot(talk);
            
            // Resetting to 0 makes this feedback run once per timed challenge, until bossCooldown
            // is set again.
            bossCooldown = 0.0f;
        }
        
        UIController.Instance.uISceneTop.GetComponent<UISceneTop>().UpdateHotBar();
    }

    public void AddHot(float value){
        HotPoints += value;
        // Negative totals are clamped to 0 only in Normal mode; in other modes HotPoints can go
        // below zero.
        if (HotPoints < 0 && game_mode == WaveType.Normal){
            HotPoints = 0;
        }
        
        // The strict comparison means landing exactly on HotPointsNeeded does not unlock the boss.
        // Example: with 100 needed and 90 held, adding 20 caps at 100 and unlocks it, but adding
        // 10 does not.
        if(HotPoints > HotPointsNeeded){
            HotPoints = HotPointsNeeded;
            isReadySummonBoss = true;
            UIController.Instance.uISceneTop.GetComponent<UISceneTop>().SwitchStateHotBossUnlock();
        }
        
    }

    private IEnumerator RunSummonSequence(float delay, GameObject summoned)
    {
        // The returned enumerator does nothing until a caller starts it, for example with
        // StartCoroutine.
        return SpawnDelayed(delay, summoned);
    }

    public void AddResourceReward(string resourceId, int amount, GameObject source){
        // Matches TrySpend's dispatch but with no balance check. The inventory branch keys the
        // item by resourceId, and an id matching none of the four values changes nothing.
        string type_key = CurrencyTable.GetById(resourceId).GetId();
        if (type_key == StringTable.mek()){
            AddHonor(amount, source);
        }else if (type_key == StringTable.mel()){
            AddCoin(amount, source);
        }else if (type_key == StringTable.mem()){
            AddGem(amount, source);
        }else if (type_key == StringTable.men()){
            AddInventoryItem2(resourceId, amount, source);
        }
    }
    
}
