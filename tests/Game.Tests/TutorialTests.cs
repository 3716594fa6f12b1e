/*
 * Drives the running game through a test harness and asserts on the game's singletons
 * (TutorialManager, TownMng, UIController, MenuDataManager, RedDotManager). Game.Frames advances
 * time, Input clicks objects and types into fields by name, and Until runs frames until a
 * condition holds or its limit runs out. Relaunch.Again starts a second game from the first one's
 * saved state, which is how restored progress is checked. TutorialTests plays the tutorial from a
 * new game to its end and checks what survives a relaunch. HubTests covers toasts, the top bar,
 * the debug panel, activity events and red dots.
 */
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class TutorialTests
    {
        /// <summary>
        /// Walks from UIController's altar talk panel through its PnAltarTalk message object to the
        /// TextMeshPro text, so it returns whatever the altar is saying right now. Callers compare
        /// by prefix or after Trim rather than by equality.
        /// </summary>
        static string Talk() => UIController.Instance.pnAltarTalk.GetComponent<PnAltarTalk>().talk_msg_text.GetComponent<TextMeshProUGUI>().text;

        /// <summary>
        /// After 60 frames a fresh game must already be on the first tutorial step with no game
        /// errors, and the top bar stays hidden while the tutorial runs.
        /// </summary>
        [Fact]
        public void NewGameBeginsTheTutorialWithTheAltarsFirstLine()
        {
            using var game = new Game().Start();
            game.Frames(60);
            Assert.Empty(game.GameErrors);
            Assert.True(TutorialManager.Instance.isTutorialActive);
            Assert.Equal(TutorialStep.WelcomeIntro, TutorialManager.Instance.currentStep);
            Assert.StartsWith("Welcome, keeper of the town!", Talk());
            Assert.False(UIController.Instance.uISceneTop.activeSelf);
        }

        /// <summary>
        /// Read again on each access, so Until conditions see the step change between frames.
        /// </summary>
        static TutorialStep Step => TutorialManager.Instance.currentStep;
        /// <summary>
        /// True once Example.Commands.Find can locate a UI object of that name, which lets a wait
        /// end when a button appears.
        /// </summary>
        static bool Shown(string name) => Example.Commands.Find(name) != null;

        // The tutorial as a new player plays it, by clicks from the start to its end.
        [Fact]
        public void TheTutorialPlayedByClicksReachesItsEnd()
        {
            using var game = new Game().Start();
            var town = TownMng.Instance;
            game.Frames(30);
            game.Input.Click("Altar");
            // The first two clicks only move through the welcome lines, and the step is still
            // WelcomeIntro; the third click ends it.
            game.Input.Click("Altar");
            Assert.Equal(TutorialStep.WelcomeIntro, Step);
            game.Input.Click("Altar");
            game.Frames(60);
            Assert.Equal(TutorialStep.OnBuildingCompleted, Step);
            Assert.StartsWith("The house is ready!", Talk());
            game.Frames(240);                                           // its last line: the altar hands out honor
            // Worked numbers: 20 honor after the line, and building on plot_20 leaves 20 - 10 =
            // 10.
            Assert.Equal(20, town.HonorCount);
            game.Input.Click("Altar");
            game.Input.Click("BuildNewBuilding_Button");
            game.Input.Click("plot_20");                                // a new house costs 10 honor
            Assert.Equal(10, town.HonorCount);
            // Until returns false when its limit (20000 here) runs out, so a stuck tutorial fails
            // the assert instead of hanging the test.
            Assert.True(game.Until(() => Step == TutorialStep.CollectTax && Shown("btn_coin"), 20000));    // a hero brings its coins home
            game.Input.Click("btn_coin");
            Assert.Equal(TutorialStep.SummonMonster, Step);
            game.Input.Click("monsterTab");
            game.Frames(5);
            game.Input.Click("bar_GreenSlime");                         // the slime follows the mouse to the altar
            game.Frames(5);
            game.Input.Click("Altar");
            // Setting the first slime on the altar moves the step on within 30 frames.
            Assert.True(game.Until(() => Step == TutorialStep.SummonAndKillBoss, 30));
            for (int i = 0; i < 3; i++) game.Input.Click("Altar");      // each slime set down brings the next to the hand, till the summons run out
            Assert.Equal(0, MenuDataManager.Instance.genMonsterData.gen_count_remain);
            // The boss button appears only after the slime summons are used up.
            Assert.True(game.Until(() => Shown("btn_boss_summon"), 1000));
            game.Input.Click("btn_boss_summon");
            Assert.Equal(TutorialStep.BossFightTip, Step);
            // The step stays at BossFightTip while the fight runs and reaches UpgradeHouse only
            // after the boss falls.
            Assert.True(game.Until(() => Step == TutorialStep.UpgradeHouse, 3000));
            Assert.Equal(1, town.townData.AccumulatedBossKilled);       // the tutorial's two heroes beat its boss
            Assert.True(game.Until(() => town.HonorCount == 40, 300));  // its honor, and the altar's for the upgrade
            // buildings[1] is the second building in the town's list, the house built on plot_20
            // here, and Body gives the name to click on.
            string house = BuildingTests.Body(town.buildings[1].GetComponent<BuildingController>());
            game.Input.Click(house);
            if (!UIController.Instance.pnBuilding.activeSelf) game.Input.Click(house);    // the first click took its tax
            // Honor goes from 40 to 35, so the upgrade costs 5.
            game.Input.Click("btn_upgrade");
            Assert.Equal(35, town.HonorCount);
            Assert.Equal(TutorialStep.RecruitHero, Step);
            // The click names a child of the altar because other objects stand in front of it.
            game.Input.Click("Altar/h1_anchor");                        // the altar's body, above the heads of those before it
            game.Input.Click("HeroJoin_Button");
            Assert.True(game.Until(() => TutorialManager.Instance.isTutorialCompleted, 1000));
            Assert.Equal(TutorialStep.Completed, Step);
            Assert.True(UIController.Instance.uISceneTop.activeSelf);
            // Translating every hint key gives the texts the altar may show, and the trimmed talk
            // is compared against them.
            var hints = MainController.Instance.hintController.msgList.Select(k => MainController.Instance.i18N_Controller.Translate(k)).ToList();
            Assert.True(game.Until(() => hints.Contains(Talk().Trim()), 9000));     // the altar's idle hints, every 2 to 5 minutes
            Assert.Empty(game.GameErrors);
        }

        [Fact]
        public void FinishedTutorialStaysFinishedAndTheAltarTalksIdleHints()
        {
            // Start(true) with PickTutorialStep jumps straight to a step without playing the
            // earlier ones.
            using var first = new Game().Start(true);
            first.Frames(10);
            first.PickTutorialStep(TutorialStep.Completed);
            Assert.False(TutorialManager.Instance.isTutorialActive);
            Assert.True(UIController.Instance.uISceneTop.activeSelf);
            using var game = Relaunch.Again(first);
            game.Frames(10);
            Assert.False(TutorialManager.Instance.isTutorialActive);
            Assert.True(TutorialManager.Instance.isTutorialCompleted);
            // Right after the relaunch the altar says nothing; a hint appears within 250 frames.
            Assert.Equal("", Talk());
            game.Frames(250);
            var hints = MainController.Instance.hintController.msgList.Select(k => MainController.Instance.i18N_Controller.Translate(k));
            Assert.Contains(Talk().Trim(), hints);
            Assert.Empty(game.GameErrors);
        }

        [Fact]
        public void AnUnfinishedTutorialResumesAtItsStepAfterARelaunch()
        {
            using var first = new Game().Start(true);
            first.Frames(10);
            // Jumping to MonsterIntro and relaunching must bring the tutorial back to that exact
            // step and keep it active.
            first.PickTutorialStep(TutorialStep.MonsterIntro);
            using var game = Relaunch.Again(first);
            game.Frames(10);
            Assert.True(TutorialManager.Instance.isTutorialActive);
            Assert.Equal(TutorialStep.MonsterIntro, TutorialManager.Instance.currentStep);
        }

        [Fact]
        public void TheRecruitStepsGiftOfCoinsIsNotGivenAgainAfterARelaunch()
        {
            using var first = new Game().Start(true);
            first.Frames(10);
            first.PickTutorialStep(TutorialStep.RecruitHero);               // its line hands the town 1000 coins
            // The 300 frames let the step's line finish and pay out before the coin count is
            // recorded.
            first.Frames(300);
            long coins = TownMng.Instance.CoinCount;
            using var game = Relaunch.Again(first);
            game.Frames(300);
            Assert.Equal(TutorialStep.RecruitHero, TutorialManager.Instance.currentStep);
            // An unchanged count after the second game's 300 frames shows the restored step did
            // not pay its gift again.
            Assert.Equal(coins, TownMng.Instance.CoinCount);
        }
    }

    // The UI hub: toasts, the top bar and resource panel, the debug panel, activity events and red dots.
    public class HubTests
    {
        /// <summary>
        /// Show writes the named object's tree as text, with lines like "name: text" for its
        /// children, and the string it returns is what the asserts search.
        /// </summary>
        static string Shown(string name)
        {
            var output = new StringWriter();
            new Example.Commands(output).Show(name);
            return output.ToString();
        }

        [Fact]
        public void AToastRaisedByTheGameIsShownAndThenFades()
        {
            // A value that is not a number makes the hot level command raise a toast on SceneUI;
            // 70 frames later the toast is gone.
            using var game = new Game().Start(true);
            game.Frames(10);
            game.Input.Click("btn_debug_panel");
            game.Input.Type("hot_level_input", "high");
            game.Input.Click("btn_hot_level");
            Assert.Contains("t_msg: 请输入正确的热度等级!", Shown("SceneUI"));
            game.Frames(70);
            Assert.DoesNotContain("t_msg:", Shown("SceneUI"));
        }

        [Fact]
        public void TopBarAndResourcePanelFollowTheTown()
        {
            // One frame after changing the town lets the top bar and resource panel redraw. Worked
            // numbers: 5 added honor shows 15, so this start leaves the town with 10; the hot text
            // is points over the floor of HotPointsNeeded.
            using var game = new Game().StartPastTutorial();
            game.Frames(9);
            var town = TownMng.Instance;
            town.AddCoin(1700);
            town.AddHonor(5);
            town.HotPoints = 42f;
            game.Frames(1);
            string bar = Shown("uISceneTop"), resources = Shown("pnResource");
            Assert.Contains("text_hot: 42/" + Mathf.FloorToInt(town.HotPointsNeeded), bar);
            Assert.Contains("text_hot_level: " + town.HotLevel, bar);
            Assert.Contains("text_coin: 2K", resources);                  // shortened from a thousand on
            Assert.Contains("text_honor: 15", resources);
            Assert.Contains("text_gem: 0", resources);
        }

        [Fact]
        public void TheDebugPanelOpensInDebugModeAndItsCommandsSetTheHotLevelAndAddHeroesItemsBuildingsAndMonsters()
        {
            using var game = new Game().StartPastTutorial();
            game.Frames(10);
            game.Input.Click("btn_debug_panel");
            game.Input.Type("hot_level_input", "2");
            game.Input.Click("btn_hot_level");
            Assert.Contains("text_hot_level: 2", Shown("uISceneTop"));
            game.Input.Type("hero_ID_input", "2");
            game.Input.Type("hero_quality_input", "brave");
            game.Input.Type("hero_level_input", "3");
            game.Input.Click("btn_hero");
            game.Frames(60);
            Assert.Contains(TownMng.Instance.heros, h => h.GetComponent<HeroManager>().heroUnit.level == 3);
            game.Input.Type("item_ID_input", "20020");
            game.Input.Type("item_quantity_input", "3");
            game.Input.Click("btn_item");
            Assert.Equal(3, MenuDataManager.Instance.inventoryDataDict["20020"]);
            game.Input.Type("item_ID_input", "1001");
            game.Input.Click("btn_item");
            Assert.False(MenuDataManager.Instance.inventoryDataDict.ContainsKey("1001"));
            game.Input.Type("building_ID_input", "1");
            game.Input.Click("btn_build");
            Assert.Equal(2, TownMng.Instance.buildings.Count);
            int monsters = TownMng.Instance.monsters.Count;
            game.Input.Type("monster_ID_input", "13");
            game.Input.Type("monster_hp_input", "77");
            game.Input.Type("monster_atk_input", "none");
            game.Input.Click("btn_monster");
            Assert.Equal(77, TownMng.Instance.monsters[monsters].GetComponent<MonsterManager>().monsterUnit.hp);
            game.Input.Click("pnDebug/btn_close");
            Assert.Null(Example.Commands.Find("pnDebug"));
            // The memory monitor is on screen in this mode and shows a monster label.
            Assert.Contains("怪物:", Shown("MemoryMonitor"));
            Assert.Empty(game.GameErrors);
        }

        [Fact]
        public void WithoutDebugModeNoDebugControlShows()
        {
            using var game = new Game().Start();
            game.Frames(10);
            // A plain Start shows none of the three debug controls, checked one by one.
            foreach (var control in new[] { "btn_debug_panel", "MemoryMonitor", "BtnActivityEvent/btn_debug" })
                Assert.Null(Example.Commands.Find(control));
        }

        // The event's goblins in the town and the ones the hero has killed.
        static int Goblins() => TownMng.Instance.monsters.Count(m => m != null && m.GetComponent<MonsterManager>().monsterUnit.id == "Goblin")
            + TownMng.Instance.townData.AccumulatedMonsterIdKilled["Goblin"];

        [Fact]
        public void AnActivityEventStartedFromItsButtonSummonsEveryIntervalUpToItsCountAcrossARelaunch()
        {
            // Frame totals: nothing by frame 305, one goblin by 315 and two by 765, just before
            // the relaunch.
            using var first = new Game().Start();
            first.Frames(10);
            first.Input.Click("BtnActivityEvent");
            Assert.True(MainController.Instance.activityEventManager.eventDict["event_1"].summoning);
            first.Frames(295);
            Assert.Equal(0, Goblins());
            first.Frames(10);
            Assert.Equal(1, Goblins());
            first.Frames(450);    // 25 s: two summoned, then the town is saved and the program started again
            Assert.Equal(2, Goblins());
            using var game = Relaunch.Again(first);
            game.Frames(1200);
            // After 1200 more frames in the second game summoning has stopped at five goblins, so
            // both the count and the progress carried across the save.
            Assert.False(MainController.Instance.activityEventManager.eventDict["event_1"].summoning);
            Assert.Equal(5, Goblins());
            Assert.Empty(game.GameErrors);
        }

        [Fact]
        public void AnActivityEventDoesNotStartDuringABossStage()
        {
            using var game = new Game().Start();
            game.Frames(10);
            // With the town set to a boss wave, the button refuses to start the event and raises a
            // toast instead.
            TownMng.Instance.game_mode = WaveType.Boss;
            game.Input.Click("BtnActivityEvent");
            Assert.False(MainController.Instance.activityEventManager.eventDict["event_1"].summoning);
            Assert.Contains("t_msg:", Shown("SceneUI"));
        }

        [Fact]
        public void ARedDotRaisedByAnUnlockIsCountedAndClearsWhenItsTabIsOpenedTillANewUnlock()
        {
            using var game = new Game().StartPastTutorial();
            game.Frames(9);
            var dots = RedDotManager.Instance;
            var menu = UIController.Instance.uIMainMenu.GetComponent<UIMainMenu>();
            // Opening the monster tab first clears any dot from the start, so the count starts at
            // zero.
            game.Input.Click("monsterTab");
            game.Frames(20);
            Assert.Equal(0, dots.GetCategoryCount("monster"));
            // Clearing Goblin's unlock conditions unlocks it within 20 frames, which raises one
            // monster dot and the main menu's red point.
            UnlockConditionMng.Instance.FindMonsterData("Goblin").conditions.Clear();
            game.Frames(20);
            Assert.Equal(1, dots.GetCategoryCount("monster"));
            Assert.True(dots.IsRedDotActive("MonsterRedDot_Goblin"));
            Assert.True(menu.monster_red_point.activeSelf);
            game.Input.Click("monsterTab");
            game.Frames(20);
            Assert.Equal(0, dots.GetCategoryCount("monster"));
            Assert.False(menu.monster_red_point.activeSelf);
            // A later unlock raises only its own dot; the Goblin dot, once cleared, stays cleared.
            UnlockConditionMng.Instance.FindMonsterData("Skeleton").conditions.Clear();
            game.Frames(20);
            Assert.True(dots.IsRedDotActive("MonsterRedDot_Skeleton"));
            Assert.False(dots.IsRedDotActive("MonsterRedDot_Goblin"));
        }
    }
}
