// Buildings, decorations, the altar and eggs from the start, as the player runs them, and the rules they rest on.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Drives a full game host with simulated clicks, drags and typed text that find objects by
    /// name, then asserts on the town singleton and its panels. Most tests start from NewTown with
    /// 10000 coins and 1000 honor, so prices read as differences from those numbers. Many tests end
    /// by checking that the game logged no errors.
    /// </summary>
    public class BuildingTests
    {
        // A new game whose tutorial is over, with coins and honor to spend.
        internal static Game NewTown(Action beforeStart = null)
        {
            var game = new Game();
            // The hook runs before the game starts, so preferences it writes are already stored
            // when the start runs.
            beforeStart?.Invoke();
            game.StartPastTutorial();
            game.Frames(2);
            // The balances are set after the first frames, and each test reads its costs against
            // them; for example, 1000 - 10 is the honor left after a second building.
            Town.CoinCount = 10000;
            Town.HonorCount = 1000;
            return game;
        }

        internal static TownMng Town => TownMng.Instance;
        internal static AltarController Altar => Town.altar.GetComponent<AltarController>();
        /// <summary>
        /// The first building in the list is the one a new game starts with.
        /// </summary>
        internal static BuildingController House => Town.buildings[0].GetComponent<BuildingController>();
        // Where a player clicks a house: its body, above the heads of the heroes standing before it.
        internal static string Body(BuildingController house) => house.name + "/" + (house.buildingUnit.level - 1) + "/coin_particle_pos";

        // A hero of the given table id standing in the town, named so the mouse can find it.
        internal static HeroManager Hero(string id, float x, string name)
        {
            // The hero is spawned at x on the ground line, then registered so the town tracks it.
            // Age 20 makes it grown, since the altar refuses a hero of age 5.
            var hero = Town.SpawnHero(id, new Vector3(x, 0f, 0f), "hero1", false, false).GetComponent<HeroManager>();
            Town.RegisterObject(hero.gameObject);
            hero.name = name;
            hero.heroUnit.age = 20;
            return hero;
        }

        // The game view where the player once dragged it (saved as the start saves it): the town is clicked through it.
        static void MovedView() { PlayerPrefs.SetFloat("GameViewPosX", 300f); PlayerPrefs.SetFloat("GameViewPosY", 1f); }

        [Fact]
        public void ABuildingIsBuiltFromTheAltarMenuWithItsFirstResidentOnItsPortrait()
        {
            // MovedView stores a dragged game view before the start, so every click below goes
            // through a view away from its default place.
            using var game = NewTown(MovedView);
            game.Input.Click("Altar");
            // The build button leaves the build controller editing until a plot is clicked. The
            // plot click places the house and ends editing.
            game.Input.Click("BuildNewBuilding_Button");
            Assert.True(BuildController.Instance.isEditing);
            game.Input.Click("plot_20");
            Assert.False(BuildController.Instance.isEditing);
            Assert.Equal(2, Town.buildings.Count);
            var house = Town.buildings[1].GetComponent<BuildingController>();
            Assert.Equal(GameObject.Find("plot_20").transform.position.x, house.transform.position.x);
            // The second building costs 10 honor: 1000 - 10 = 990.
            Assert.Equal(1000 - 10, Town.HonorCount);                      // the second building's price in honor
            // Assert.Single returns the only resident guid. The new house takes exactly one
            // resident, and that hero points back at the house by guid.
            var resident = Town.GetHeroById(Assert.Single(house.buildingUnit.residents));
            Assert.Equal(house.guid, resident.heroUnit.buildingGuid);
            game.Frames(3);
            // After three frames the portrait shows one frame per bed, counted from
            // CurrentCapacity rather than from the residents, and one of those frames targets the
            // resident.
            var portrait = UIController.Instance.getPnBuildingPortraitApi(house);
            Assert.Equal(house.buildingUnit.CurrentCapacity, portrait.residents_frame.Count);
            Assert.Contains(portrait.residents_frame, f => f.GetComponent<BtnPortrait>().target == resident.gameObject);
            // Ten more plots bring the town to twelve buildings. Each round has to end editing and
            // add exactly one building.
            foreach (int plot in new[] { 24, 28, 16, 12, 8, 5, 9, 13, 21, 25 })  // the build order goes on past ten houses
            {
                int count = Town.buildings.Count;
                game.Input.Click("Altar");
                game.Input.Click("BuildNewBuilding_Button");
                game.Input.Click("plot_" + plot);
                Assert.False(BuildController.Instance.isEditing);
                Assert.Equal(count + 1, Town.buildings.Count);
            }
            Assert.Empty(game.GameErrors);
        }

        [Fact]
        public void ABuildingPaysItsTaxOnAClickAndIsUpgradedAndMovedFromItsMenu()
        {
            using var game = NewTown(MovedView);
            var house = House;
            // With 50 tax waiting, the first click collects it instead of opening the menu: 10000
            // + 50 = 10050, and the menu stays closed.
            house.buildingUnit.tax = 50;
            game.Input.Click(Body(house));
            Assert.Equal(10050, Town.CoinCount);
            Assert.Equal(0, house.buildingUnit.tax);
            Assert.False(UIController.Instance.pnBuilding.activeSelf);
            // With the tax at 0, the same click now opens the building menu.
            game.Input.Click(Body(house));
            Assert.True(UIController.Instance.pnBuilding.activeSelf);
            // Level 2 costs 100 coins and 5 honor. It starts a build, and the build panel shows
            // until the build ends.
            game.Input.Click("btn_upgrade");
            Assert.Equal(2, house.buildingUnit.level);
            Assert.Equal(10050 - 100, Town.CoinCount);
            Assert.Equal(1000 - 5, Town.HonorCount);
            Assert.True(house.buildingUnit.isBuild);
            Assert.True(UIController.Instance.pnBuild.activeSelf);
            // Until reports false if the build has not ended within its limit of 60.
            Assert.True(game.Until(() => !house.buildingUnit.isBuild, 60));
            Assert.False(UIController.Instance.pnBuild.activeSelf);
            // Body picks the child named level - 1, so child "1" holds the level-2 model.
            Assert.True(house.transform.Find("1").gameObject.activeSelf);
            Assert.NotEmpty(UIController.Instance.pnAltarTalk.GetComponent<PnAltarTalk>().talk_msg_text.GetComponent<TMPro.TextMeshProUGUI>().text);
            game.Input.Click(Body(house));
            // btn_replace starts a move. Clicking plot_25 puts the house at that plot's x and
            // copies the new position into build_pos.
            game.Input.Click("btn_replace");
            game.Input.Click("plot_25");
            Assert.Equal(GameObject.Find("plot_25").transform.position.x, house.transform.position.x);
            Assert.Equal(house.transform.position, house.buildingUnit.build_pos);
            Assert.Empty(game.GameErrors);
        }

        [Fact]
        public void AnUpgradeNeedsItsCostAndAFreeBuilderAndStopsAtTheTopLevel()
        {
            using var game = NewTown();
            var unit = House.buildingUnit;
            // 99 coins is one short of the 100 the upgrade costs, so level and coins stay as they
            // were.
            Town.CoinCount = 99;
            game.Input.Click(Body(House));
            game.Input.Click("btn_upgrade");
            Assert.Equal(1, unit.level);
            Assert.Equal(99, Town.CoinCount);
            Town.CoinCount = 10000;
            // A build already running with 100 s left stands for a busy builder, and the upgrade
            // is refused again.
            unit.isBuild = true;
            unit.build_time = 100f;
            game.Input.Click("btn_upgrade");
            Assert.Equal(1, unit.level);
            unit.isBuild = false;
            // At the last level in the table there is no next level, so the click changes nothing
            // and takes no coins.
            unit.level = unit.levels.Count;
            game.Input.Click("btn_upgrade");
            Assert.Equal(unit.levels.Count, unit.level);
            Assert.Equal(10000, Town.CoinCount);
            // The build time shrinks with the residents who help: level 1 reads the first stamina.
            unit.level = 1;
            // Build time is BuildTimes[0] * (1 - 1/c) for capacity c. For example, with c = 2 the
            // first build time is halved.
            Assert.Equal(unit.BuildTimes[0] * (1f - 1f / unit.CurrentCapacity), House.ComputeBuildTime(), 4);
        }

        [Fact]
        public void AHouseTakesOnlyHeroesOfItsLevelWhileItHasRoomAndAClickSendsOutOnlyTheOverflow()
        {
            using var game = NewTown();
            var house = House;
            var strong = Hero("1", 200f, "strong");
            // One level above MaxHeroLevel is too strong for the house, so TryAssignHero leaves it
            // out.
            strong.heroUnit.level = house.buildingUnit.MaxHeroLevel + 1;
            house.TryAssignHero(strong.gameObject);
            Assert.DoesNotContain(strong.heroUnit.guid, house.buildingUnit.residents);
            var second = Hero("1", 250f, "second");
            // Together with the starting hero, this second resident fills the level-1 house.
            house.TryAssignHero(second.gameObject);
            Assert.Contains(second.heroUnit.guid, house.buildingUnit.residents);
            Assert.False(house.HasFreeSlot());
            var third = Hero("1", 300f, "third");
            // The full house turns the third hero away, though that hero's level would fit.
            house.TryAssignHero(third.gameObject);
            Assert.DoesNotContain(third.heroUnit.guid, house.buildingUnit.residents);
            // A house that lost a level keeps more residents than it has beds: a click sends out the overflow only.
            house.buildingUnit.residents.Add(third.heroUnit.guid);
            // The residents are now first, second and third in beds for two. The click leaves two
            // and marks the front one as waiting for a house, while the second stays.
            var first = Town.GetHeroById(house.buildingUnit.residents[0]);
            game.Input.Click(Body(house));
            Assert.Equal(house.buildingUnit.CurrentCapacity, house.buildingUnit.residents.Count);
            Assert.True(first.heroUnit.isWaitToRegister);
            Assert.False(second.heroUnit.isWaitToRegister);
            game.Input.Click("Altar");                                      // a new house still in the hand takes no one
            game.Input.Click("BuildNewBuilding_Button");
            // The house still in the hand is the last in the list. Even after 600 frames it takes
            // no one, and the evicted hero keeps waiting.
            var unplaced = Town.buildings.Last().GetComponent<BuildingController>();
            game.Frames(600);
            Assert.Empty(unplaced.buildingUnit.residents);
            Assert.True(first.heroUnit.isWaitToRegister);
            Assert.Empty(game.GameErrors);
        }

        // ---- decorations ----

        // A decoration brought back built, as a save brings it back.
        internal static DecorateController Built(int id, float x)
        {
            var data = MenuDataManager.Instance.FindDecorateById(id);
            // With all three flags set as a save sets them, BuildDecorate places the decoration
            // directly, without crafting or clicking a plot.
            data.is_unlock = data.is_created = data.is_build = true;
            // The decoration stands on the ground line at x.
            data.build_pos = new Vector3(x, 0f, 0f);
            return MainController.Instance.buildController.BuildDecorate(data).GetComponent<DecorateController>();
        }

        // The debug panel's commands: a decoration's blueprint (its id), an item and its quantity.
        internal static void DebugGives(Game game, int[] blueprints, params (string id, int count)[] items)
        {
            game.Input.Click("btn_debug_panel");
            // Each blueprint id is typed and given. Each item id and its count then go through
            // their own fields and are given together.
            foreach (int id in blueprints) { game.Input.Type("btn_decor_input", id.ToString()); game.Input.Click("btn_decor"); }
            foreach (var (id, count) in items) { game.Input.Type("item_ID_input", id); game.Input.Type("item_quantity_input", count.ToString()); game.Input.Click("btn_item"); }
            game.Input.Click("pnDebug/btn_close");
        }

        [Fact]
        public void TwoDecorationsAreMadeFromTheirBlueprintsPlacedAndLevelledByClicksAndTheFieldHarvested()
        {
            using var game = NewTown();
            var inventory = MenuDataManager.Instance.inventoryDataDict;
            Town.GemCount = 10;                                                 // tablets
            // Blueprints for the field (20002) and the lucky cat (20005), and 20 each of items
            // 9101 and 9102.
            DebugGives(game, new[] { 20002, 20005 }, ("9101", 20), ("9102", 20));
            var field = MenuDataManager.Instance.FindDecorateById(20002);
            var cat = MenuDataManager.Instance.FindDecorateById(20005);
            game.Input.Click("decorateTab");
            game.Input.Click("btn_create");                                 // the rows are sorted: the lucky cat comes first
            Assert.True(cat.is_created);
            Assert.False(field.is_created);
            game.Input.Click("btn_create");                                 // the first row whose button still shows
            Assert.True(field.is_created);
            // Worked costs, with one term per decoration: tablets 10 - 2 - 2 = 6, item 9101 20 - 3
            // - 4 = 13, item 9102 20 - 2 - 2 = 16.
            Assert.Equal(new[] { 10 - 2 - 2, 20 - 3 - 4, 20 - 2 - 2 }, new[] { Town.GemCount, inventory["9101"], inventory["9102"] });
            game.Input.Click("btn_build");
            game.Input.Click("plot_10");
            game.Input.Click("decorateTab");
            // The cat went to plot_10, so this second build button of that name places the field
            // at plot_12.
            game.Input.Click("btn_build#2");
            game.Input.Click("plot_12");
            Assert.True(cat.is_build && field.is_build);
            Assert.Equal(GameObject.Find("plot_12").transform.position.x, Town.FindDecorate("20002").transform.position.x);
            var hero = Town.heros[0].GetComponent<HeroManager>();
            game.Frames(2);
            // The cat at level 1 gives 0.05 coin bonus, and at level 2 below it gives 0.1.
            Assert.Equal(0.05f, hero.SumAbilityBonus("coin_bonus", 0f), 4);
            game.Input.Click("20005(Clone)/Sprite");
            game.Input.Click("LevelUp_Button");
            Assert.Equal(2, cat.lv);
            Assert.Equal(0.1f, hero.SumAbilityBonus("coin_bonus", 0f), 4);
            game.Input.Click("20002(Clone)/Sprite");
            Assert.True(UIController.Instance.pnDecorateDefault.activeSelf);
            game.Input.Click("pnDecorateDefault/btn_info");                    // the pointer on its info button shows what it does
            Assert.True(UIController.Instance.pnDecorateInfo.activeSelf);
            // The two level-ups together take the last 4 tablets: 6 - 4 = 2.
            game.Input.Click("LevelUp_Button");
            Assert.Equal(2, field.lv);
            Assert.Equal(2, Town.GemCount);
            var crop = Town.FindDecorate("20002").GetComponent<DecorateField>();
            Assert.False(crop.btn_harvest.activeSelf);                      // the crop is growing
            // The debug button ends the growth cooldown, and three frames let the harvest button
            // show before it is clicked.
            game.Input.Click("pnDecorateDefault/btn_debug_cd_finish");
            game.Frames(3);
            game.Input.Click("20002(Clone)/btn_harvest");
            // The harvest leaves two items in the town and restarts growth at the level-2 time.
            Assert.Equal(2, Town.items.Count);
            Assert.Equal(40f, field.cd_current, 0);                         // level 2 grows in 40 s
            game.Input.Click("20002(Clone)/Sprite");
            // Recycling unbuilds the field and removes its object, so FindDecorate returns null.
            game.Input.Click("Recycle_Button");
            Assert.False(field.is_build);
            Assert.Null(Town.FindDecorate("20002"));
            Assert.Empty(game.GameErrors);
        }

        [Theory]
        [InlineData(20005, "coin_bonus", 5)]       // every hero
        [InlineData(20036, "fight", 5)]            // heroes of the human race
        [InlineData(20009, "fight", 5)]            // the heroes it names (id 0)
        [InlineData(20007, "fight", 5)]            // the big backpack, as the special one
        [InlineData(20037, "relate", 5)]           // residents of the houses in its reach
        public void AnAbilityDecorationGivesItsAbilityUntilItIsRecycled(int id, string ability, float percent)
        {
            using var game = NewTown();
            var hero = Town.heros[0].GetComponent<HeroManager>();          // the starting hero: id 0, human, housed
            // The decoration is built straight from data 100 units right of the house, and two
            // frames let its bonus apply.
            var deco = Built(id, House.transform.position.x + 100f);
            game.Frames(2);
            // percent is a whole number: 5 / 100 = 0.05.
            Assert.Equal(percent / 100f, hero.SumAbilityBonus(ability, 0f), 4);
            game.Input.Click(deco.name + "/Sprite");
            game.Input.Click("Recycle_Button");
            // After recycling, the bonus is exactly zero, with nothing left over.
            Assert.Equal(0f, hero.SumAbilityBonus(ability, 0f));
            Assert.Empty(game.GameErrors);
        }

        [Fact]
        public void TheSameAbilityFromTwoDecorationsAddsUpAndAnIdleProducerTakesNoneOfIt()
        {
            using var game = NewTown();
            var hero = Town.heros[0].GetComponent<HeroManager>();          // human, id 0: both give it "fight"
            // Race and id each qualify the starting hero for a 5% fight bonus from these two
            // decorations.
            Built(20036, 200f);
            var special = Built(20009, 300f);
            Built(20003, 400f);                                            // the windmill, idle without its wheat
            game.Frames(2);
            // 0.05 + 0.05 = 0.10. The idle windmill adds nothing, and recycling one source leaves
            // 0.05.
            Assert.Equal(0.10f, hero.SumAbilityBonus("fight", 0f), 4);
            game.Input.Click(special.name + "/Sprite");
            game.Input.Click("Recycle_Button");
            Assert.Equal(0.05f, hero.SumAbilityBonus("fight", 0f), 4);
            Assert.Empty(game.GameErrors);
        }

        [Theory]
        [InlineData(20003, "Metadata_windmill", "fight")]
        [InlineData(20004, "Metadata_brewery", "house")]
        public void AProducerWorksWhileItHasItsGoodsAndGivesItsAbilityMeanwhile(int id, string goods, string ability)
        {
            using var game = NewTown();
            var hero = Town.heros[0].GetComponent<HeroManager>();
            Built(id, 300f);
            // A heroic spirit made from the hero is a second receiver. Both read zero while the
            // producer has no goods.
            var spirit = Town.SpawnHeroicSpirit2(hero.heroUnit, new Vector3(200f, 0f, 0f), 40f).GetComponent<HeroManager>();
            game.Frames(2);
            Assert.Equal(0f, hero.SumAbilityBonus(ability, 0f));
            Assert.Equal(0f, spirit.SumAbilityBonus(ability, 0f));
            // One unit of the goods: two frames later it is used up and both receivers get 5%.
            MenuDataManager.Instance.inventoryDataDict[goods] = 1;
            game.Frames(2);
            // A missing key or a count of 0 both mean the unit was used.
            Assert.False(MenuDataManager.Instance.inventoryDataDict.TryGetValue(goods, out int left) && left > 0);
            Assert.Equal(0.05f, hero.SumAbilityBonus(ability, 0f), 4);
            Assert.Equal(0.05f, spirit.SumAbilityBonus(ability, 0f), 4);
            Assert.Empty(game.GameErrors);
        }

        [Fact]
        public void FlagDecorationsSwitchTheirTownRuleOnWhileBuilt()
        {
            using var game = NewTown();
            var tree = Built(20006, 200f);
            var king = Built(20014, 300f);
            var nursery = Built(20010, 400f);
            game.Frames(2);
            // The tree, the king and the nursery each switch one town flag on, and recycling each
            // switches its flag off.
            Assert.True(Town.treeHeal_is_active && Town.isThirdTierUnlock && Town.isTrainningChild);
            foreach (var deco in new[] { tree, king, nursery })
            {
                game.Input.Click(deco.name + "/Sprite");
                game.Input.Click("Recycle_Button");
            }
            Assert.False(Town.treeHeal_is_active || Town.isThirdTierUnlock || Town.isTrainningChild);
            Assert.Empty(game.GameErrors);
        }

        [Fact]
        public void TheHealingTreeHealsTheHeroWhoseInfoIsShown()
        {
            using var game = NewTown();
            Built(20006, 200f);
            var first = Town.heros[0].GetComponent<HeroManager>();
            var other = Hero("1", 300f, "other");
            game.Frames(2);
            // Clicking the hero opens its info, and that is whom the tree heals.
            game.Input.Click(first.name);
            // Both heroes start at 1 hp, so the gap after the wait is the tree's share alone.
            first.heroUnit.hp = other.heroUnit.hp = 1f;
            game.Frames(160);                                              // the tree's first level: 10 every 5 s
            Assert.InRange(first.heroUnit.hp - other.heroUnit.hp, 8f, 12f);  // beside both heroes' own healing
            game.Input.Click("other");                                      // the info turns to the other hero
            first.heroUnit.hp = other.heroUnit.hp = 1f;
            // The same wait with the roles swapped.
            game.Frames(160);
            Assert.InRange(other.heroUnit.hp - first.heroUnit.hp, 8f, 12f);
        }

        [Fact]
        public void ADefeatedGoblinDroppedOnTheTaxStationIsHeldThereAndAddsItsShareToTheTax()
        {
            // This game is not disposed here; it is passed to Relaunch.Again below.
            var game = NewTown();
            // The station stands at x 300 and the goblin at 450.
            var station = (DecorateTaxStation)Built(20012, 300f);
            var goblin = Town.SpawnMonster("GoblinThief", "0").GetComponent<MonsterManager>();
            goblin.transform.position = new Vector3(450f, 0f, 0f);
            goblin.name = "goblin";
            game.Frames(2);
            goblin.monsterUnit.isDead = true;                               // beaten by the heroes
            // Dropping the beaten goblin's visual on the station binds it. The station holds the
            // goblin, the goblin turns slave, and its guid goes into the station's data.
            game.Input.Drag("goblin/Visual", "20012(Clone)/Sprite");
            Assert.Same(goblin, station.theif);
            Assert.True(goblin.monsterUnit.isSlave);
            Assert.Equal(goblin.monsterUnit.guid, station.data.monster_bind_guid);
            // Tax of 100 is collected with the goblin's share on top.
            House.buildingUnit.tax = 100;
            game.Input.Click(Body(House));
            Assert.Equal(10000 + 110, Town.CoinCount);                      // +10 % at level 1
            Assert.Empty(game.GameErrors);
            using var again = Relaunch.Again(game);                         // still held there after a relaunch
            again.Frames(10);
            // After the relaunch the held goblin is found by its slave flag, and its station link
            // is expected back.
            var thief = Town.monsters.Select(m => m.GetComponent<MonsterTheif>()).Single(t => t != null && t.monsterUnit.isSlave);
            Assert.NotNull(thief.taxStation);
        }

        [Fact]
        public void ASlimeDroppedOnTheSlimeTurretLoadsItAndItShootsTheMonstersInReach()
        {
            using var game = NewTown();
            var turret = (DecorateSlimePaotai)Built(20011, 300f);
            var target = Town.SpawnMonster("Goblin", "0").GetComponent<MonsterManager>();
            target.transform.position = new Vector3(450f, 0f, 0f);
            // A huge hp pool keeps the target alive so the loss from one shot can be measured.
            target.monsterUnit.hp = target.monsterUnit.maxHp = 100000f;
            var slime = Town.SpawnMonster("GreenSlime", "0").GetComponent<MonsterManager>();
            slime.transform.position = new Vector3(150f, 0f, 0f);
            slime.name = "slime";
            game.Frames(2);
            // Dropping the green slime loads the turret: its type becomes "green" and attacking
            // starts.
            game.Input.Drag("slime/Visual", "20011(Clone)/Sprite");
            Assert.Equal("green", turret.data.slime_paotai_data.current_type);
            Assert.True(turret.data.slime_paotai_data.is_attack_time);
            Assert.True(game.Until(() => slime == null, 5));               // the turret took it in
            Assert.True(game.Until(() => target.monsterUnit.hp < 100000f, 300));
            game.Frames(1);
            // The level entry's second parameter is one shell's damage, and the target has to lose
            // exactly that much.
            float shell = float.Parse(turret.data.FindLevelEntry(turret.data.id, turret.data.lv).GetParam2());
            Assert.Equal(100000f - shell, target.monsterUnit.hp);           // one shell's damage, though a monster has two colliders
            // The turret's type goes back to empty once the shells are spent.
            Assert.True(game.Until(() => turret.data.slime_paotai_data.current_type == "", 300));   // spent
            Assert.Empty(game.GameErrors);
        }

        [Fact]
        public void AHeroDroppedOnTheBarSitsThereTillItIsFull()
        {
            using var game = NewTown();
            Built(20038, 300f);
            var guest = Hero("1", 100f, "guest");
            game.Input.Drag("guest/MidPoint", "20038(Clone)/Sprite");
            // The first guest is seated and listed among the bar's residents.
            Assert.True(guest.heroUnit.isInBar);
            Assert.Contains(guest.heroUnit.guid, MenuDataManager.Instance.bar_data.residents);
            for (int i = 0; i < 3; i++) MenuDataManager.Instance.bar_data.residents.Add("seat" + i);     // 3 seats at level 1
            var late = Hero("2", 120f, "late");
            game.Input.Drag("late/MidPoint", "20038(Clone)/Sprite");
            // With the extra entries filling the bar, the late hero is turned away.
            Assert.False(late.heroUnit.isInBar);
            Assert.Empty(game.GameErrors);
        }

        [Fact]
        public void TheStoneSwordBindsTheTombsBesideIt()
        {
            using var game = NewTown();
            var sword = (DecorateStoneSword)Built(20008, 300f);
            // The sword is at 300, this tomb 30 units away and the other 200 away. Only the near
            // tomb is bound.
            var near = Town.SpawnTomb(10, new Vector3(330f, 0f, 0f), Town.heros[0].GetComponent<HeroManager>().heroUnit).GetComponent<Tomb>();
            var far = Town.SpawnTomb(10, new Vector3(500f, 0f, 0f), Town.heros[0].GetComponent<HeroManager>().heroUnit).GetComponent<Tomb>();
            game.Frames(20);
            Assert.Same(sword, near.decorateStoneSword);
            Assert.Null(far.decorateStoneSword);
            // Four spirits are raised from the starting hero at x 200, 220, 240 and 260.
            for (int i = 0; i < 4; i++) Town.SpawnHeroicSpirit2(Town.heros[0].GetComponent<HeroManager>().heroUnit, new Vector3(200f + 20f * i, 0f, 0f), 40f);
            Town.GemCount = 10;
            // Tablets and items to pay for the sword's level-up.
            MenuDataManager.Instance.inventoryDataDict["9101"] = MenuDataManager.Instance.inventoryDataDict["9102"] = 10;
            game.Input.Click(sword.name + "/Sprite");
            game.Input.Click("LevelUp_Button");
            Assert.Equal(2, sword.data.lv);
            Assert.Equal(4, Town.heroicSpirits.Count);                      // a stronger sword keeps the spirits it raised
            game.Input.Click(sword.name + "/Sprite");
            game.Input.Click("Recycle_Button");
            Assert.Empty(Town.heroicSpirits);                               // and they go with it
            Assert.Empty(game.GameErrors);
        }

        [Fact]
        public void ATombGivesItsGoldOnTheThirdClickThoughItWasMovedBefore()
        {
            using var game = NewTown();
            // A tomb at x 330 is named so input can find it, and frames let it settle before the
            // drag.
            var tomb = Town.SpawnTomb(10, new Vector3(330f, 0f, 0f), Town.heros[0].GetComponent<HeroManager>().heroUnit);
            tomb.name = "tomb";
            game.Frames(30);
            game.Input.Drag("tomb", "Altar");                                // a drag is no click
            game.Frames(30);
            int items = Town.items.Count;
            // The first two clicks give nothing. The third adds one item and removes the tomb.
            game.Input.Click("tomb");
            game.Input.Click("tomb");
            Assert.Equal(items, Town.items.Count);
            game.Input.Click("tomb");
            Assert.Equal(items + 1, Town.items.Count);
            Assert.Empty(Town.tombs);
        }

        [Fact]
        public void TheTownBuffCardsComeInPacksThatDifferReadAndTheChosenPacksBuffsLastTillTheyExpire()
        {
            using var game = NewTown();
            var deco = (DecorateTownBuff)Built(20013, 300f);
            var panel = UIController.Instance.pnTownBuffCard.GetComponent<PnTownBuffCard>();
            var i18n = MainController.Instance.i18N_Controller;
            // Each round records its three packs as "first+second" buff id pairs. More than one
            // distinct pair over two rounds shows that the packs differ.
            var packs = new System.Collections.Generic.HashSet<string>();
            for (int round = 0; round < 2; round++)
            {
                game.Input.Click("20013(Clone)/Sprite");
                game.Input.Click("pnDecorateDefault/btn_debug_cd_finish");      // the card cooldown is over: new packs
                game.Frames(2);
                foreach (var pack in new[] { deco.card1_townBuffs, deco.card2_townBuffs, deco.card3_townBuffs })
                    packs.Add(pack[0].TBuffId + "+" + pack[1].TBuffId);
                var card = deco.choose_cards.transform.Find("btn_card2").gameObject;
                // Pointer enter on the second card shows the info panel with its two buffs'
                // translated names and descriptions.
                foreach (var h in card.GetComponents<IPointerEnterHandler>()) h.OnPointerEnter(new PointerEventData(EventSystem.current));
                var chosen = deco.card2_townBuffs.ToArray();
                Assert.True(panel.gameObject.activeSelf);
                Assert.Equal(i18n.Translate(chosen[1].Name, null), panel.t_name2.text);
                Assert.Equal(i18n.Translate(chosen[0].Description, null), panel.t_desc1.text);
                // No text containing "town_buff" may appear on the panel; such text would be a key
                // left untranslated.
                Assert.DoesNotContain("town_buff", panel.t_name1.text + panel.t_desc1.text + panel.t_name2.text + panel.t_desc2.text);
                game.Input.Click("btn_card2");
                Assert.False(deco.choose_cards.activeSelf);
                Assert.Equal(300f, deco.data.cd_current, 0);                    // five minutes to the next cards
                // Each chosen buff's rate is its param over 100; for example, 10 gives 0.1.
                foreach (var buff in chosen)
                    Assert.Equal(buff.param / 100f, Town.GetParamRate(buff.TBuffId));
                foreach (var buff in Town.townBuffs) buff.current_duration = 0.5f;    // their minutes pass
                // Twenty frames let the half second left run out, and then every chosen rate is
                // back at 0.
                game.Frames(20);
                Assert.All(chosen, buff => Assert.Equal(0f, Town.GetParamRate(buff.TBuffId)));
            }
            Assert.True(packs.Count > 1);
            Assert.Empty(game.GameErrors);
        }

        // ---- the altar ----

        [Fact]
        public void TheAltarMenuRecruitsAHeroLevelsTheAltarUpAndShowsItsState()
        {
            // Opens the altar menu, recruits, holds the recruit button with auto bless on, levels
            // the altar and checks the panel text.
            using var game = NewTown();
            game.Input.Click("Altar");
            Assert.True(UIController.Instance.pnAltar.activeSelf);
            var panel = UIController.Instance.pnAltar.GetComponent<PnAltarDefault>();
            panel.t_level.text = "";                                        // once the click's smoke bounce ends, the panel is refreshed
            game.Frames(10);
            Assert.Equal("Lv.0", panel.t_level.text);
            // The cost is read before the recruit, and the coins fall from 10000 by exactly that
            // amount.
            int cost = Town.GetRecruitCost();
            game.Input.Click("HeroJoin_Button");
            Assert.Equal(2, Town.heros.Count);
            Assert.Equal(10000 - cost, Town.CoinCount);
            // With auto bless on, a held button recruits while held; its release, a pointer up and then a click as
            // Unity sends them, recruits no one more.
            UIController.Instance.pnSetting.GetComponent<PnSetting>().settingData.isAutoBless = true;
            var join = GameObject.Find("HeroJoin_Button");
            var press = new PointerEventData(EventSystem.current);
            // Nine frames with the button held down recruit one hero: 2 to 3.
            join.GetComponent<BtnAltarHeroJoin>().OnPointerDown(press);
            game.Frames(9);
            Assert.Equal(3, Town.heros.Count);
            join.GetComponent<BtnAltarHeroJoin>().OnPointerUp(press);
            // The release and then the click handlers, called in Unity's order, leave the count at
            // 3.
            foreach (var h in join.GetComponents<IPointerClickHandler>()) h.OnPointerClick(press);
            Assert.Equal(3, Town.heros.Count);
            UIController.Instance.pnSetting.GetComponent<PnSetting>().settingData.isAutoBless = false;
            // Altar level 1 costs 50 honor.
            game.Input.Click("LevelUp_Button");
            Assert.Equal(1, Altar.altarUnit.level);
            Assert.Equal(1000 - 50, Town.HonorCount);
            // Settling shows a result of 1/1 rites and the level Lv.1.
            game.Input.Click("HeroSettle_Button");
            Assert.True(panel.pn_result.activeSelf);
            Assert.Contains("1/1", panel.t_result.text);
            Assert.Equal("Lv.1", panel.t_level.text);
            Assert.Empty(game.GameErrors);
        }

        [Theory]
        [InlineData(1, "brave3")]
        [InlineData(3, "warrior3")]
        public void TheSecondAndFourthRecruitsAreGuaranteedAHighQuality(int recruitedBefore, string quality)
        {
            using var game = NewTown();
            // With 1 or 3 recruits counted before, this recruit is the second or the fourth and
            // gets the guaranteed quality.
            Town.townData.AccumulatedRecruitHeroCount = recruitedBefore;
            game.Input.Click("Altar");
            game.Input.Click("HeroJoin_Button");
            Assert.Equal(quality, Town.heros.Last().GetComponent<HeroManager>().heroUnit.quality);
            Town.townData.AccumulatedRecruitHeroCount = recruitedBefore;        // the guarantee is used once
            game.Input.Click("HeroJoin_Button");
            Assert.Equal(3, Town.heros.Count);
            // The flag for the tier used is set, and the repeat recruit still succeeds, making 3
            // heroes.
            Assert.True(recruitedBefore == 1 ? Town.townData.isSSRGuaranteeUsed : Town.townData.isSSSRGuaranteeUsed);
        }

        [Fact]
        public void RecruitingAndLevellingUpTheAltarNeedTheirCostAndTheAltarStopsAtItsTopLevel()
        {
            using var game = NewTown();
            // With no coins and no honor, neither the recruit nor the level-up happens, and the
            // summon count stays.
            Town.CoinCount = 0;
            Town.HonorCount = 0;
            int summoned = Town.townData.AccumulatedSummonHeroCount;
            game.Input.Click("Altar");
            game.Input.Click("HeroJoin_Button");
            game.Input.Click("LevelUp_Button");
            Assert.Single(Town.heros);
            Assert.Equal(summoned, Town.townData.AccumulatedSummonHeroCount);     // a refused recruit summons no one
            Assert.Equal(0, Altar.altarUnit.level);
            Town.HonorCount = 100000;
            // top is the last index of the level table, so an upgrade there keeps both the level
            // and the honor.
            int top = AltarLevelTable.GetAllConfigs().Count - 1;
            Altar.altarUnit.level = top;
            game.Input.Click("LevelUp_Button");
            Assert.Equal(top, Altar.altarUnit.level);
            Assert.Equal(100000, Town.HonorCount);
        }

        [Fact]
        public void TheAltarTakesOnlyGrownHeroesWhileItHasRitesAndRoom()
        {
            using var game = NewTown();
            var a = Hero("1", 100f, "a");
            Assert.False(Altar.CheckHeroAndSetToAltar(a.gameObject));      // level 0: no rites yet
            // Level 1 with one rite open.
            Altar.altarUnit.level = 1;
            Altar.altarUnit.current_rite_count = 1;
            var child = Hero("1", 150f, "child");
            child.heroUnit.age = 5;
            // A child of age 5 is refused, while a grown hero passes.
            Assert.False(Altar.CheckHeroAndSetToAltar(child.gameObject));
            Assert.True(Altar.CheckHeroAndSetToAltar(a.gameObject));
            var b = Hero("2", 200f, "b");
            var c = Hero("3", 250f, "c");
            b.heroUnit.isBlessed = a.heroUnit.isBlessed = true;
            Assert.False(Altar.CheckHeroAndSetToAltar(b.gameObject));      // two blessed heroes never meet
            b.heroUnit.isBlessed = false;
            Assert.True(Altar.CheckHeroAndSetToAltar(b.gameObject));
            Assert.False(Altar.CheckHeroAndSetToAltar(c.gameObject));      // full
            // Taking the hero off clears the hero1 slot and the hero's altar flag.
            Altar.TakeHeroOffAltar(a.gameObject);
            Assert.Null(Altar.hero1);
            Assert.False(a.heroUnit.isInAltar);
        }

        [Fact]
        public void ABlessedHeroOnTheAltarIsBlessedAgainAndTheOtherIsSacrificed()
        {
            using var game = NewTown();
            Town.HonorCount = 50000;
            game.Input.Click("Altar");
            for (int i = 0; i < 8; i++) game.Input.Click("LevelUp_Button");   // a hero can be blessed from altar level 8 on
            Assert.Equal(8, Altar.altarUnit.level);
            var blessed = Hero("1", 100f, "blessed");
            blessed.heroUnit.quality = "goldEmpire";                        // of the top quality
            game.Input.Click("blessed/MidPoint");
            // Bless and then confirm mark the hero blessed.
            game.Input.Click("btn_bless");
            game.Input.Click("b_confirm");
            Assert.True(blessed.heroUnit.isBlessed);
            // The blessed hero goes on the altar first and stays there through both rites.
            game.Input.Drag("blessed/MidPoint", "AltarImg");
            float speed = blessed.heroUnit.ComputeScaledStat("speedAttack");
            int sacrificed = Town.townData.sacrifice_hero_count;
            foreach (var (name, rise) in new[] { ("other", 1.10f), ("next", 1.19f) })  // the gene's blessing decays the next time
            {
                var other = Hero("2", 200f, name);
                game.Input.Drag(name + "/MidPoint", "AltarImg");
                Assert.True(game.Until(() => UIController.Instance.BtnCreateEgg.activeSelf, 60));
                game.Input.Click("BtnCreateEgg");
                Assert.Null(Town.GetHeroById(other.heroUnit.guid));
                Assert.Same(blessed.gameObject, Altar.hero1);
                // Worked ratios: attack speed is 1.10 times the start after one rite and 1.19
                // after two. The second rise is 1.19 / 1.10 ≈ 1.082, less than the first 10%.
                Assert.Equal(rise, blessed.heroUnit.ComputeScaledStat("speedAttack") / speed, 3);  // blessed by the sacrificed hero's race C
            }
            // Two rites from race C count 2 under C and add 2 sacrifices, and no egg is made.
            Assert.Equal(2, blessed.heroUnit.geneBlessCount["C"]);
            Assert.Equal(sacrificed + 2, Town.townData.sacrifice_hero_count);
            Assert.Empty(Town.eggs);
            Assert.False(UIController.Instance.BtnCreateEgg.activeSelf);
            // With auto-bless on, the join button blesses the hero on the altar with a random gene instead of recruiting.
            game.Input.Click("settingTab");
            game.Input.Click("toggleAutoBless");
            // Counts are read before the join. With auto bless on, the count of heroes stays the
            // same, the blessings go from 2 to 3, and honor falls by the recruit cost.
            int heroes = Town.heros.Count, cost = Town.GetRecruitCost();
            long honor = Town.HonorCount;
            game.Input.Click("AltarImg");
            game.Input.Click("HeroJoin_Button");
            Assert.Equal(heroes, Town.heros.Count);
            Assert.Equal(3, blessed.heroUnit.geneBlessCount.Values.Sum());
            Assert.Equal(honor - cost, Town.HonorCount);                    // paid in honor
            Assert.Empty(game.GameErrors);
            // A relaunch gives the blessings back as the rites gave them, to a hero saved knocked out too.
            string[] stats = { "attack", "EVA", "speedAttack", "HpMax" };
            // Blessed stat totals are read before a killing blow of 1e9. After the relaunch the
            // knocked-out hero has to carry the same totals.
            float[] given = stats.Select(s => blessed.heroUnit.SumStatBySource(s, BuffSource.Blessed)).ToArray();
            blessed.ReceiveDamage(1e9f, 0f, 0f, blessed.transform.position);
            string guid = blessed.heroUnit.guid;
            using var again = Relaunch.Again(game);
            again.Frames(10);
            var loaded = Town.GetHeroById(guid).GetComponent<HeroManager>().heroUnit;
            Assert.True(loaded.isDead);
            for (int i = 0; i < stats.Length; i++) Assert.Equal(given[i], loaded.SumStatBySource(stats[i], BuffSource.Blessed), 4);
        }

        [Fact]
        public void TwoHeroesLeftOnTheAltarAreOnItAgainAfterARelaunch()
        {
            // This game is not disposed here; Relaunch.Again takes it below.
            var first = NewTown();
            first.Input.Click("Altar");
            first.Input.Click("LevelUp_Button");
            float wall = MainController.Instance.wallAutoAdapter.Wall_R.transform.position.x;  // the town widens with the altar
            var hero = Town.heros[0].GetComponent<HeroManager>();
            // At age 10 the starting hero still goes on the altar, next to a recruit still waiting
            // for a house. Both have to be back there after the relaunch.
            hero.heroUnit.age = 10;
            var recruit = Hero("1", 200f, "recruit");
            recruit.heroUnit.isWaitToRegister = true;                       // a recruit still waiting for a house
            first.Input.Drag(hero.name + "/MidPoint", "Altar/summon_anchor");
            first.Input.Drag("recruit/MidPoint", "Altar/summon_anchor");
            Assert.NotNull(Altar.hero2);
            using var game = Relaunch.Again(first);
            Assert.True(game.Until(() => UIController.Instance.BtnCreateEgg.activeSelf, 60));
            Assert.NotNull(Altar.hero1);
            Assert.NotNull(Altar.hero2);
            // The right wall stands where it stood at altar level 1.
            Assert.Equal(wall, MainController.Instance.wallAutoAdapter.Wall_R.transform.position.x);
        }

        [Fact]
        public void AUsedRiteComesBackAfterItsCooldown()
        {
            using var game = NewTown();
            Altar.altarUnit.level = 1;
            Altar.altarUnit.current_rite_count = 1;
            // Completing the rite uses the one open rite: 1 to 0.
            Altar.CheckRiteCompletionAndStartNewCycle();
            Assert.Equal(0, Altar.altarUnit.current_rite_count);
            // The rite time is turned to frames at 30 a second; for example, a base of 10 gives
            // 300. The test runs 285 frames with no rite back, then 30 more to 315, and the rite
            // is back.
            game.Frames(Mathf.CeilToInt(Altar.altarUnit.RiteTimeBase * 30f) - 15);
            Assert.Equal(0, Altar.altarUnit.current_rite_count);
            game.Frames(30);
            Assert.Equal(1, Altar.altarUnit.current_rite_count);
        }

        // ---- eggs ----

        [Fact]
        public void TwoHeroesOnTheAltarMakeAnEggThatHatchesInAHouse()
        {
            // Two heroes on a level-1 altar make an egg. The egg is dropped in the house, waits
            // out its time, hatches there, and the rite comes back.
            using var game = NewTown();
            game.Input.Click("Altar");
            game.Input.Click("LevelUp_Button");                             // level 1: one rite
            Hero("1", 100f, "mother");
            Hero("2", 200f, "father");
            // Both heroes dragged to the summon anchor fill the altar and start the rite.
            game.Input.Drag("mother/MidPoint", "Altar/summon_anchor");
            game.Input.Drag("father/MidPoint", "Altar/summon_anchor");
            Assert.True(game.Until(() => UIController.Instance.BtnCreateEgg.activeSelf, 60));
            var board = UIController.Instance.pnAltarRite.GetComponent<PnAltarRite>().ritecount_text;
            Assert.True(board.gameObject.activeInHierarchy);                // the rite board over the altar
            Assert.Equal("1/1", board.text);
            game.Input.Click("BtnCreateEgg");
            var egg = Assert.Single(Town.eggs).GetComponent<EggManager>();
            egg.name = "egg";
            Assert.Equal("BaseMonsterEggDark", egg.eggUnit.id);            // two races (B, C): a dark egg
            Assert.Equal(0, Altar.altarUnit.current_rite_count);
            // Dropping the egg on the house registers it there and counts it among the residents.
            game.Input.Drag("egg", House.name);
            Assert.Equal(House.buildingUnit.guid, egg.eggUnit.building_guid);
            Assert.Contains(egg.eggUnit.guid, House.buildingUnit.residents);
            Assert.True(game.Until(() => egg.eggUnit.isHatchFinished, 1900));
            game.Input.Click("egg");
            Assert.True(UIController.Instance.pnEggInfo.activeSelf);
            // btn_hatch turns the egg into a hero who lives in the same house, and the egg leaves
            // the residents.
            game.Input.Click("btn_hatch");
            Assert.Empty(Town.eggs);
            var child = Town.heros.Last().GetComponent<HeroManager>();
            Assert.Equal(House.guid, child.heroUnit.buildingGuid);
            Assert.Equal("BC", child.heroUnit.RaceLabel);                  // of both parents' races
            Assert.Equal(1, Altar.altarUnit.current_rite_count);            // the used rite came back after its cooldown
            Assert.DoesNotContain(egg.eggUnit.guid, House.buildingUnit.residents);
            Assert.Empty(game.GameErrors);
        }

        [Fact]
        public void AnEggHatchesOnlyAfterItsTimeInAHouseWithRoom()
        {
            using var game = NewTown();
            // An egg from parents A and B at x 300, in no house.
            var egg = MainController.Instance.friendshipMng.SpawnEggWithParents("A", "B", "hero1", "hero1", new Vector3(300f, 0f, 0f), 20f, 20f, false, false).GetComponent<EggManager>();
            game.Frames(60);
            Assert.Equal(0f, egg.eggUnit.hatch_time);                       // outside a house it waits
            // Hatch before its time does nothing, and the egg stays.
            egg.Hatch();
            Assert.Contains(egg.gameObject, Town.eggs);
            House.buildingUnit.residents.Add("someone");                    // the house is full
            House.TryRegisterEgg(egg.gameObject);
            // The full house refuses it, and the egg keeps no building.
            Assert.Null(egg.eggUnit.building_guid);
            House.buildingUnit.residents.Remove("someone");
            // With room again the egg registers. Thirty frames do not finish it, so Hatch still
            // does nothing.
            House.TryRegisterEgg(egg.gameObject);
            game.Frames(30);
            Assert.False(egg.eggUnit.isHatchFinished);
            egg.Hatch();
            Assert.Contains(egg.gameObject, Town.eggs);
        }

        [Fact]
        public void AnEggHatchesIntoAHeroWhoseRaceLettersAreAllInItsGenesTheLongestFirst()
        {
            using var game = NewTown();
            var egg = new GameObject("egg").AddComponent<EggManager>();
            // The base egg's gene decides which hero it hatches.
            egg.SetEgg("BaseMonsterEgg");
            egg.eggUnit.egg_gene = "BC";
            // Gene BC picks a hero whose race label is BC, the longest label whose letters all
            // appear in the gene.
            string id = egg.ChooseHeroId();
            Assert.Equal("BC", HeroTable.Get(id).GetRaceLabel());
            egg.eggUnit.egg_gene = "A";                                     // two parents of one race: its warrior, never a spirit or the civilian
            Assert.All(Enumerable.Range(0, 20), _ => Assert.Equal("0", egg.ChooseHeroId()));
            egg.eggUnit.hero_id = "7";                                      // an egg of a set kind
            // A set hero_id wins over the gene.
            Assert.Equal("7", egg.ChooseHeroId());
        }
    }
}
