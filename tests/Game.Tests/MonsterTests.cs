/*
 * Plays the monster side of the town through whole runs: buying from the shop and placing by hand,
 * combat and drops, the ticket generator and its levels, and auto mode with its slots and
 * difficulty. It also covers clearing and card unlocks, and the special visitors (thief, fox
 * merchant, summoner minions, bosses). Most tests start from Town, put a monster into play either
 * through Buy and a click or through Spawn, which places it directly. Each test then waits with
 * Frames or Until and reads TownMng, MenuDataManager and the monster's own fsm and unit. The last
 * two tests turn a monster's fsm off and drive it with a BehaviorTree instead, so only the tasks
 * act.
 */
using System.Linq;
using BehaviorDesigner.Runtime;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class MonsterTests
    {
        // The town after the tutorial (picked in the debug panel's tutorial tester), where the monster shop is open.
        static Game Town()
        {
            var game = new Game().StartPastTutorial();
            game.Frames(5);
            return game;
        }

        /// <summary>
        /// Hand is the player controller, whose GrabGobj holds the monster bought or picked up and
        /// not yet placed, or null.
        /// </summary>
        static PlayerController Hand => MainController.Instance.playerController;

        /// <summary>
        /// The newest scene message is taken, since earlier toasts may still be on screen.
        /// </summary>
        static string Toast() => Object.FindObjectsOfType<UISceneMsg>().Last().t_msg.GetComponent<TMPro.TextMeshProUGUI>().text;
        static GenMonsterData Gen => MenuDataManager.Instance.genMonsterData;
        static HeroManager FirstHero => TownMng.Instance.heros[0].GetComponent<HeroManager>();

        // What the town's spawners do: a monster of the table at a place.
        static MonsterManager Spawn(string id, Vector3 at)
        {
            // The monster is spawned through the town, so it joins TownMng.Instance.monsters, and
            // it is then moved to the given point.
            var monster = TownMng.Instance.SpawnMonster(id, "0").GetComponent<MonsterManager>();
            monster.transform.position = at;
            return monster;
        }

        // Opens the main menu's monster tab and clicks a monster card.
        static void Buy(Game game, string monsterId)
        {
            game.Input.Click("monsterTab");
            // Clicking a card puts a bought monster in the hand when a ticket is left; otherwise
            // the hand stays empty (see the ticket test).
            game.Input.Click("bar_" + monsterId);
        }

        [Fact]
        public void ShopSellsAMonsterThatThePlayerPlacesInTheTownWhereItPatrols()
        {
            using var game = Town();
            Buy(game, "GreenSlime");
            var bought = Hand.GrabGobj.GetComponent<MonsterManager>();
            Assert.True(bought.isPurchase && bought.isGrab);
            // Buying closes the monster panel so the town can be clicked.
            Assert.False(UIController.Instance.pnMonster.activeSelf);

            game.Input.Click("Altar");
            Assert.False(bought.isPurchase || bought.isGrab || bought.monsterUnit.isGeneral);
            Assert.NotSame(bought.gameObject, Hand.GrabGobj);
            // Placing one monster puts another bought one in the hand right away, so several can
            // be placed in a row.
            Assert.True(Hand.GrabGobj.GetComponent<MonsterManager>().isPurchase);
            Assert.True(game.Until(() => bought.isGround && bought.fsm.currentState is MonsterPatrolState, 30));
            float x = bought.transform.position.x;
            // The monster counts as patrolling only once it has moved more than 20 units along x
            // within 150 frames.
            Assert.True(game.Until(() => Mathf.Abs(bought.transform.position.x - x) > 20f, 150));
            var next = Hand.GrabGobj;
            // With boss time remaining, the click on the altar does not place the monster; the
            // same object stays in the hand, still marked as bought.
            TownMng.Instance.boss_time_remain = 30f;                        // a stage runs: the next one is refused and stays in the hand
            game.Input.Click("Altar");
            Assert.Same(next, Hand.GrabGobj);
            Assert.True(next.GetComponent<MonsterManager>().isPurchase);
            Assert.Empty(game.GameErrors);
        }

        [Fact]
        public void MonsterPlacedBesideAHeroFightsItDiesAndDropsItsRewards()
        {
            using var game = Town();
            var hero = FirstHero;
            Buy(game, "GreenSlime");
            var monster = Hand.GrabGobj.GetComponent<MonsterManager>();
            game.Input.Click(hero.name);
            bool fought = false;
            // The fight is noted with |= on every frame, because the monster is destroyed at the
            // end; Unity's == makes a destroyed monster compare equal to null.
            Assert.True(game.Until(() => { fought |= monster != null && monster.fsm.currentState is MonsterCombatAi && monster.target == hero.gameObject; return monster == null; }, 1500));
            Assert.True(fought);
            Assert.Equal(1, TownMng.Instance.townData.AccumulatedMonsterIdKilled["GreenSlime"]);
            Assert.Equal(3 + 10, hero.heroUnit.coin);    // the drop and, for a bought monster, its price
            Assert.True(TownMng.Instance.HotPoints > 0);
        }

        [Fact]
        public void MeleeMonsterHitsItsTargetForItsAttack()
        {
            using var game = Town();
            var hero = FirstHero;
            var monster = Spawn("GreenSlime", hero.transform.position + new Vector3(20, 0, 0));
            game.Frames(2);
            // The monster's health is made huge so that it survives the hero while the first hit
            // is awaited.
            monster.monsterUnit.hp = monster.monsterUnit.maxHp = 1e6f;
            monster.target = hero.gameObject;
            monster.fsm.SetState(MonsterState.fight);
            Assert.True(game.Until(() => hero.heroUnit.hp < 100f, 900));
            // The hero starts at 100 hp, and the exact value shows that one hit took off the
            // monster's attack.
            Assert.Equal(100f - monster.monsterUnit.attack, hero.heroUnit.hp);
        }

        [Fact]
        public void TicketsRefillAsTheBarFillsAndThePlayerCannotPlaceWithoutOne()
        {
            using var game = Town();
            Gen.gen_count_remain = 0;
            // The bar is set just short of full, so the test expects a ticket within 30 frames and
            // the progress to restart at 0.
            Gen.current_progress_time = 119.5f;
            Buy(game, "GreenSlime");
            // With no ticket left, clicking the card leaves the hand empty.
            Assert.Null(Hand.GrabGobj);
            Assert.True(game.Until(() => Gen.gen_count_remain == 1, 30));
            Assert.Equal(0f, Gen.current_progress_time);

            Buy(game, "GreenSlime");
            var first = Hand.GrabGobj;
            game.Input.Click("Altar");
            Assert.Equal(0, Gen.gen_count_remain);
            var second = Hand.GrabGobj;
            // The second monster goes back out of the hand, so the town keeps only the first
            // GreenSlime.
            game.Input.Click("Altar");    // no ticket left: the monster in the hand goes back
            game.Frames(1);
            Assert.True(second == null);
            Assert.False(UIController.Instance.pnMonster.GetComponent<PnMonster>().isHold);
            Assert.Equal(new[] { first }, TownMng.Instance.monsters.Where(m => m.GetComponent<MonsterManager>().monsterID == "GreenSlime"));
        }

        [Fact]
        public void GeneratorLevelsUpForCoinsUpToItsLastLevel()
        {
            using var game = Town();
            game.Input.Click("monsterTab");
            game.Input.Click("btnLevelUp");
            Assert.Equal(1, Gen.level);
            // The first level-up leaves 250 coins, and the card count text shows 4 tickets in
            // total.
            Assert.Equal(250L, TownMng.Instance.CoinCount);
            Assert.Equal("4", UIController.Instance.pnMonster.GetComponent<PnMonster>().GenCountTotal.GetComponent<TMPro.TextMeshProUGUI>().text);

            TownMng.Instance.AddCoin(-200);
            game.Input.Click("btnLevelUp");    // 100 needed, 50 left
            Assert.Equal(1, Gen.level);
            Assert.Equal(50L, TownMng.Instance.CoinCount);

            // Levels count from 0, so the last one is the row count minus 1; at that level the
            // level-up button is disabled.
            Gen.level = GenMonsterLevelTable.GetRows().Count - 1;
            game.Frames(1);
            Assert.False(UIController.Instance.pnMonster.GetComponent<PnMonster>().btnLevelUp.interactable);
        }

        [Fact]
        public void AutoModeSpawnsTheSlottedMonstersAtTheChosenDifficulty()
        {
            using var game = Town();
            var shop = UIController.Instance.pnMonster.GetComponent<PnMonster>();
            var auto = MenuDataManager.Instance.autoGenMonsterData;
            game.Input.Click("monsterTab");
            game.Input.Click("toggle_auto");    // the altar must be level 1 first
            // The first toggle is refused at altar level 0, so the mode stays off until the level
            // is raised and a frame passes.
            Assert.False(auto.is_auto_gen_mode);
            TownMng.Instance.altar.GetComponent<AltarController>().altarUnit.level = 1;
            game.Frames(1);
            game.Input.Click("toggle_auto");
            Assert.True(auto.is_auto_gen_mode && shop.slots.activeSelf && !shop.btnLevelUp.gameObject.activeSelf);

            game.Input.Click("bar_GreenSlime");
            game.Input.Click("bar_GreenSlime");
            // Two clicks on the same card still fill only slot 0 of the four; the later GenSlot0
            // click empties it, and another card click fills it again.
            Assert.Equal(new[] { "GreenSlime", "", "", "" }, auto.slot_monster_id.Values.ToArray());
            Assert.True(shop.GenSlots[0].transform.Find("Img_Bg_OutRing").gameObject.activeSelf);
            game.Input.Click("GenSlot0");
            Assert.Equal("", auto.slot_monster_id[0]);
            game.Input.Click("bar_GreenSlime");

            game.Input.Click("btn_dif_up");
            game.Input.Click("btn_dif_up");    // level 1 altar: difficulty 2 at most
            // The second click up is capped at 2, the most a level 1 altar allows, and is shown as
            // "II".
            Assert.Equal(2, auto.dif_level);
            Assert.Equal("II", shop.txt_dif_level.text);
            game.Input.Click("btn_dif_down");
            game.Input.Click("btn_dif_down");
            Assert.Equal(1, auto.dif_level);
            // The second click down finds the difficulty already at 1 and only shows the toast.
            Assert.Equal("The difficulty cannot go any further.", Toast());      // at the lowest

            int before = TownMng.Instance.monsters.Count;
            Assert.True(game.Until(() => TownMng.Instance.monsters.Count > before, 400));
            var spawned = TownMng.Instance.monsters.Last().GetComponent<MonsterManager>();
            Assert.Equal("GreenSlime", spawned.monsterID);
            // The spawned monster's level string follows the difficulty of 1 chosen above.
            Assert.Equal("1", spawned.monsterUnit.level);
        }

        [Fact]
        public void ClearButtonRemovesTheTownsMonstersExceptDuringABossStage()
        {
            using var game = Town();
            var monster = Spawn("GreenSlime", new Vector3(300, 5, 0));
            game.Input.Click("monsterTab");
            TownMng.Instance.game_mode = WaveType.Boss;
            game.Input.Click("btn_clear");
            // In boss mode the clear button keeps the monster and shows the refusal toast; in
            // Normal mode the same click removes it.
            Assert.Contains(monster.gameObject, TownMng.Instance.monsters);
            Assert.Equal("Monsters cannot be cleared during a boss or defence stage.", Toast());
            TownMng.Instance.game_mode = WaveType.Normal;
            game.Input.Click("btn_clear");
            Assert.DoesNotContain(monster.gameObject, TownMng.Instance.monsters);
            // After the clear the monster is either destroyed already or still there but dead.
            Assert.True(monster == null || monster.monsterUnit.isDead);
        }

        [Fact]
        public void LockedCardUnlocksWhenItsConditionIsMetAndTheClickClaimsIt()
        {
            using var game = Town();
            var goblin = UIController.Instance.pnMonster.GetComponent<PnMonster>().Content.Find("bar_Goblin");
            Gen.gen_count_remain = 2;
            Gen.current_progress_time = 0f;
            Buy(game, "Goblin");
            Assert.Null(Hand.GrabGobj);
            // The Goblin card is locked, so the click buys nothing; its two flags start as false
            // and true.
            Assert.Equal(new[] { false, true }, TownMng.Instance.MonsterUnlockStates["Goblin"]);

            Buy(game, "GreenSlime");
            game.Input.Click("Altar");
            game.Input.Click("Altar");
            // With 2 tickets, two GreenSlimes are placed and the third goes back. The two in town
            // meet the Goblin's condition, so its first flag turns true and the red point and mark
            // show.
            game.Input.Click("Altar");    // out of tickets: the third goes back; two stay in town
            game.Input.Click("monsterTab");
            Assert.True(game.Until(() => TownMng.Instance.MonsterUnlockStates["Goblin"][0], 30));
            Assert.True(goblin.Find("red_point").gameObject.activeSelf);
            Assert.True(goblin.Find("img_monster/img_mark").gameObject.activeSelf);

            game.Input.Click("bar_Goblin");
            // Clicking the unlocked card claims it: both flags become false and the red point goes
            // away.
            Assert.Equal(new[] { false, false }, TownMng.Instance.MonsterUnlockStates["Goblin"]);
            Assert.False(goblin.Find("red_point").gameObject.activeSelf);
        }

        [Fact]
        public void GrabbedMonsterFollowsTheMouseAndLandsWhereItIsLetGo()
        {
            using var game = Town();
            var monster = Spawn("GreenSlime", new Vector3(300, 10, 0));
            game.Frames(30);
            game.Input.Drag(monster.name, "Altar");
            Assert.False(monster.isGrab);
            // The monster is let go over the altar and lands at an x of 0 to one decimal, no
            // longer grabbed.
            Assert.Equal(0f, monster.transform.position.x, 1);
            Assert.True(game.Until(() => monster.isGround && monster.fsm.currentState is MonsterPatrolState, 30));
        }

        [Fact]
        public void ThiefStealsABuildingsTaxAndItsCorpseDropsHonorWhenThrown()
        {
            using var game = Town();
            TownMng.Instance.tutorial_ban_auto_spawn = true;    // no other monster comes under the hand
            var building = TownMng.Instance.buildings[0].GetComponent<BuildingController>();
            building.buildingUnit.tax = 100;
            var thief = (MonsterTheif)Spawn("GoblinThief", building.transform.position + new Vector3(30, 5, 0));
            game.Frames(2);
            // The patrol timer is set to its end, so the thief stops patrolling and goes to the
            // building; one theft lowers the tax from 100 to 98.
            thief.patrolTimer = thief.patrol_time;
            Assert.True(game.Until(() => building.buildingUnit.tax < 100, 60));
            Assert.Equal(98, building.buildingUnit.tax);

            thief.transform.position = new Vector3(300, 5, 0);
            // The thief is moved away from the building and killed at once. Its corpse is then
            // dragged to the altar, and new honor items (1002) appear, counted against the number
            // taken before.
            thief.TakeDamage(1000f);
            game.Frames(40);
            Assert.True(thief != null && thief.monsterUnit.isDead);
            int honor = TownMng.Instance.items.Count(i => i.GetComponent<ItemManager>().itemUnit.itemID == "1002");
            game.Input.Drag(thief.name, "Altar");
            Assert.True(game.Until(() => TownMng.Instance.items.Count(i => i.GetComponent<ItemManager>().itemUnit.itemID == "1002") > honor, 60));
            Assert.True(thief != null);    // a thief's corpse stays
        }

        [Fact]
        public void FoxMerchantRunsOffWhenHitAndDropsFruitForEveryTwentiethOfItsHealth()
        {
            using var game = Town();
            var fox = Spawn("FoxMerchant", new Vector3(300, 5, 0));
            game.Frames(2);
            int items = TownMng.Instance.items.Count;
            // A sixth of max hp takes the fox from 100 % to about 83 %, past the 95, 90 and 85 %
            // marks, so it drops 3 fruit and starts to flee.
            fox.TakeDamage(fox.monsterUnit.maxHp / 6f, FirstHero.gameObject);
            Assert.IsType<MonsterEscapeState>(fox.fsm.currentState);
            var fruit = TownMng.Instance.items.Skip(items).Select(i => i.GetComponent<ItemManager>().itemUnit.itemID).ToArray();
            Assert.Equal(3, fruit.Length);
            Assert.All(fruit, id => Assert.Contains(id, new[] { "20020", "20030", "20031" }));
            fox.TakeDamage(fox.monsterUnit.maxHp / 6f, FirstHero.gameObject);       // down to two thirds: 80%, 75% and 70% passed
            // The second sixth takes it to about 67 %, past 80, 75 and 70 %, for 3 more fruit and
            // 6 in all.
            Assert.Equal(6, TownMng.Instance.items.Count - items);
        }

        [Fact]
        public void AWoundedFoxMerchantPaysOnlyItsNextFruitAfterARelaunch()
        {
            var first = Town();
            var fox = Spawn("FoxMerchant", new Vector3(300, 5, 0));
            first.Frames(2);
            fox.TakeDamage(fox.monsterUnit.maxHp / 6f, FirstHero.gameObject);       // 95%, 90% and 85% paid
            using var game = Relaunch.Again(first);
            game.Frames(2);
            // After the relaunch the fox is looked up again, since the earlier reference belongs
            // to the previous run.
            fox = TownMng.Instance.monsters.Select(m => m.GetComponent<MonsterManager>()).Single(m => m.monsterID == "FoxMerchant");
            int items = TownMng.Instance.items.Count;
            fox.TakeDamage(fox.monsterUnit.maxHp / 6f, FirstHero.gameObject);       // 80%, 75% and 70%
            // Only 3 fruit come, so the marks already paid before the relaunch (95, 90, 85 %) are
            // not paid again.
            Assert.Equal(3, TownMng.Instance.items.Count - items);
        }

        [Fact]
        public void FoxMerchantComesToATownOfHotLevel120WithALevel2AltarWithinItsTime()
        {
            using var game = Town();
            TownMng.Instance.altar.GetComponent<AltarController>().altarUnit.level = 2;
            TownMng.Instance.HotLevel = 120;
            game.Input.Click("monsterTab");
            game.Input.Click("toggle_auto");    // auto mode with no monster slotted: the town stays quiet
            MonsterManager Fox() => TownMng.Instance.monsters.Select(m => m?.GetComponent<MonsterManager>()).FirstOrDefault(m => m != null && m.monsterID == "FoxMerchant");
            // Seconds are turned into frames by dividing by the player's DeltaTime. No fox may
            // come in the first 299 s, and one must come within the next 1201 s, about 1500 s in
            // all.
            Assert.False(game.Until(() => Fox() != null, (int)(299 / UnityEngine.Host.Player.DeltaTime)));
            Assert.True(game.Until(() => Fox() != null, (int)(1201 / UnityEngine.Host.Player.DeltaTime)));
            // The fox's max hp is expected to be 1250 / 5 = 250, and the town's foxMerchant field
            // points to it.
            Assert.Equal(1250f / 5f, Fox().monsterUnit.maxHp);    // the level's merchant value
            Assert.Same(Fox().gameObject, TownMng.Instance.foxMerchant);
        }

        [Fact]
        public void TheGoblinThiefComesAgainAfterARandomTwoToFiveMinutes()
        {
            using var game = Town();
            TownMng.Instance.altar.GetComponent<AltarController>().altarUnit.level = 2;
            game.Input.Click("monsterTab");
            game.Input.Click("toggle_auto");    // auto mode with no monster slotted: the town stays quiet
            MonsterManager Thief() => TownMng.Instance.monsters.Select(m => m?.GetComponent<MonsterManager>()).FirstOrDefault(m => m != null && m.monsterID == "GoblinThief");
            var waits = new System.Collections.Generic.List<float>();
            for (int i = 0; i < 3; i++)
            {
                // Each wait is timed from when the previous thief is gone, or from the start for
                // the first one.
                float gone = Time.time;
                Assert.True(game.Until(() => Thief() != null, (int)(301 / UnityEngine.Host.Player.DeltaTime)));
                waits.Add(Time.time - gone);
                game.Frames(2);
                Thief().DestroySelf();          // driven off
                game.Frames(40);
            }
            // Each of the three waits must fall between 119 and 301 s, and at least one over 140
            // s, so the delay is not fixed at the lower bound.
            Assert.All(waits, wait => Assert.InRange(wait, 119f, 301f));
            Assert.Contains(waits, wait => wait > 140f);    // not always at the two minutes
        }

        [Theory]
        [InlineData(90f)]
        [InlineData(-90f)]                                                  // on its left the minion turns, its weapon too
        public void ASummonersAttackBringsAMinionThatFightsItsTargetAndVanishesAfterItsLifetime(float side)
        {
            using var game = Town();
            // A hero of id 6 is spawned next to the first hero; the monster is then put on its
            // right or left, by the sign of side.
            var hero = TownMng.Instance.SpawnHero("6", FirstHero.transform.position, "0", false, false).GetComponent<HeroManager>();    // a summoner, as an egg hatches one
            var monster = Spawn("GreenSlime", hero.transform.position + new Vector3(side, 5, 0));
            game.Frames(2);
            monster.monsterUnit.hp = monster.monsterUnit.maxHp = 1e6f;
            Assert.True(game.Until(() => hero.minions.Count > 0, 150));    // the summon event of its attack clip
            var minion = hero.minions[0].GetComponent<MinionManager>();
            // The minion is put under the BulletContainer object, not under the hero.
            Assert.Equal("BulletContainer", minion.transform.parent.name);
            Assert.True(game.Until(() => monster.target == minion.gameObject, 150));
            Assert.True(game.Until(() => minion == null, 300));
            // When the minion vanishes at the end of its lifetime, it is also taken out of the
            // hero's minion list, so no null entry is left.
            Assert.DoesNotContain(hero.minions, m => m == null);
        }

        [Fact]
        public void BossComesWithAnHpBarThatFollowsItsHealthAndDropsItsLoot()
        {
            using var game = Town();
            var boss = Spawn("BossFlower", new Vector3(300, 5, 0));
            game.Frames(1);
            var bar = Object.FindObjectsOfType<BarBossHp>().Single(b => b.monster == boss.gameObject);
            // The boss's hp bar is created under the scene UI and starts full.
            Assert.Same(UIController.Instance.SceneUI.transform, bar.transform.parent);
            Assert.Equal(1f, bar.slider.value);
            boss.TakeDamage(boss.monsterUnit.maxHp / 4f);
            game.Frames(1);
            // A quarter of max hp in damage brings the slider to 0.75.
            Assert.Equal(0.75f, bar.slider.value, 3);
            int items = TownMng.Instance.items.Count;
            boss.TakeDamage(boss.monsterUnit.maxHp);
            game.Frames(1);
            // One frame after the killing blow the bar is destroyed, before the boss itself is
            // gone.
            Assert.True(bar == null);
            Assert.True(game.Until(() => boss == null, 60));
            var dropped = TownMng.Instance.items.Skip(items).Select(i => i.GetComponent<ItemManager>().itemUnit).ToArray();
            var loot = dropped.Select(i => i.itemID).ToArray();
            // Each id in the boss's '|'-separated drop list must be among the items dropped after
            // its death.
            Assert.All(MonsterDataLookup.Get("BossFlower").GetDropItemId().Split('|'), id => Assert.Contains(id, loot));    // their rates are 1000 per mille
            Assert.All(dropped, item => Assert.True(item.Quantity >= 1));
        }

        [Fact]
        public void TheVampireTeleportsBehindTheHeroItPicked()
        {
            using var game = Town();
            var hero = FirstHero;
            var vampire = Spawn("BossVampire", hero.transform.position + new Vector3(100, 5, 0));
            game.Frames(1);
            // A local scale of one makes the hero face right, so "behind" is to its left;
            // TeleportToBack puts the vampire 30 units left of the hero.
            hero.transform.Find("Body").localScale = Vector3.one;                   // facing right, towards the vampire
            var action = vampire.GetComponent<MonsterAction>();
            action.teleportObj = hero.gameObject;
            action.TeleportToBack();                                                // its clip's event
            Assert.Equal(hero.transform.position.x - 30f, vampire.transform.position.x, 1);
        }

        [Fact]
        public void MonsterTasksChaseAndHitOnABehaviorTree()
        {
            using var game = Town();
            var hero = FirstHero;
            var monster = Spawn("GreenSlime", hero.transform.position + new Vector3(150, 5, 0));
            game.Frames(2);
            // The fsm is turned off so that only the behavior tree's move, attack and wait tasks
            // act on the monster.
            monster.fsm.enabled = false;
            monster.monsterUnit.hp = monster.monsterUnit.maxHp = 1e6f;
            monster.target = hero.gameObject;
            monster.gameObject.AddComponent<BehaviorTree>().SetTasks(new BTMonsterMoveAndAttack(), new BTMonsterMeleeAttack(), new BTMonsterWait());
            Assert.True(game.Until(() => hero.heroUnit.hp < 100f, 900));
        }

        [Fact]
        public void ThiefTaskStealsFromItsTargetBuildingOnABehaviorTree()
        {
            using var game = Town();
            var building = TownMng.Instance.buildings[0].GetComponent<BuildingController>();
            building.buildingUnit.tax = 100;
            var thief = Spawn("GoblinThief", building.transform.position + new Vector3(120, 5, 0));
            game.Frames(2);
            // With the fsm off, only the steal task acts; it must take tax from the building
            // within 120 frames.
            thief.fsm.enabled = false;
            thief.target = building.gameObject;
            thief.gameObject.AddComponent<BehaviorTree>().SetTasks(new BTMonsterStealFight());
            Assert.True(game.Until(() => building.buildingUnit.tax < 100, 120));
        }
    }
}
