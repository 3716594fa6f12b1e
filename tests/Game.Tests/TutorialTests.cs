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
        static string Talk() => UIController.Instance.pnAltarTalk.GetComponent<PnAltarTalk>().talk_msg_text.GetComponent<TextMeshProUGUI>().text;

        // The debug panel's tutorial tester: the developer opens the panel and picks a step in its list.
        internal static void PickTutorialStep(Game game, TutorialStep step)
        {
            UIController.Instance.pnDebug.SetActive(true);
            game.Frames(1);
            Example.Commands.Find("stepSelector").GetComponent<Dropdown>().value = (int)step;
            game.Frames(1);
        }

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

        [Fact]
        public void ThreeClicksOnTheAltarEndTheWelcomeStep()
        {
            using var game = new Game().Start();
            game.Frames(30);
            game.Input.Click("Altar");
            game.Input.Click("Altar");
            Assert.Equal(TutorialStep.WelcomeIntro, TutorialManager.Instance.currentStep);
            game.Input.Click("Altar");
            game.Frames(60);
            Assert.Equal(TutorialStep.OnBuildingCompleted, TutorialManager.Instance.currentStep);
            Assert.StartsWith("The house is ready!", Talk());
        }

        [Fact]
        public void FinishedTutorialStaysFinishedAndTheAltarTalksIdleHints()
        {
            using var first = new Game().Start();
            first.Frames(10);
            PickTutorialStep(first, TutorialStep.Completed);
            Assert.False(TutorialManager.Instance.isTutorialActive);
            Assert.True(UIController.Instance.uISceneTop.activeSelf);
            using var game = Relaunch.Again(first);
            game.Frames(10);
            Assert.False(TutorialManager.Instance.isTutorialActive);
            Assert.True(TutorialManager.Instance.isTutorialCompleted);
            Assert.Equal("", Talk());
            game.Frames(250);
            var hints = MainController.Instance.hintController.msgList.Select(k => MainController.Instance.i18N_Controller.Translate(k));
            Assert.Contains(Talk().Trim(), hints);
            Assert.Empty(game.GameErrors);
        }

        [Fact]
        public void AnUnfinishedTutorialResumesAtItsStepAfterARelaunch()
        {
            using var first = new Game().Start();
            first.Frames(10);
            PickTutorialStep(first, TutorialStep.MonsterIntro);
            using var game = Relaunch.Again(first);
            game.Frames(10);
            Assert.True(TutorialManager.Instance.isTutorialActive);
            Assert.Equal(TutorialStep.MonsterIntro, TutorialManager.Instance.currentStep);
        }
    }

    // The UI hub: toasts, the top bar and resource panel, the debug panel, activity events and red dots.
    public class HubTests
    {
        static string Shown(string name)
        {
            var output = new StringWriter();
            new Example.Commands(output).Show(name);
            return output.ToString();
        }

        [Fact]
        public void AToastRaisedByTheGameIsShownAndThenFades()
        {
            using var game = new Game().Start();
            game.Frames(10);
            UIController.Instance.pnDebug.SetActive(true);
            UIController.Instance.pnDebug.GetComponent<DebugController>().hot_level_input.text = "high";
            game.Input.Click("btn_hot_level");
            Assert.Contains("t_msg: 请输入正确的热度等级!", Shown("SceneUI"));
            game.Frames(70);
            Assert.DoesNotContain("t_msg:", Shown("SceneUI"));
        }

        [Fact]
        public void TopBarAndResourcePanelFollowTheTown()
        {
            using var game = new Game().Start();
            game.Frames(10);
            TutorialTests.PickTutorialStep(game, TutorialStep.Completed);
            var town = TownMng.Instance;
            town.AddCoin(1700);
            town.AddHonor(5);
            town.HotPoints = 42f;
            game.Frames(1);
            string bar = Shown("uISceneTop"), resources = Shown("pnResource");
            Assert.Contains("text_hot: 42/" + Mathf.FloorToInt(town.StageTimeLimit), bar);
            Assert.Contains("text_hot_level: " + town.HotLevel, bar);
            Assert.Contains("text_coin: 2000", resources);
            Assert.Contains("text_honor: 15", resources);
            Assert.Contains("text_gem: 0", resources);
        }

        [Fact]
        public void DebugPanelCommandsSetTheHotLevelAndAddItemsBuildingsAndMonsters()
        {
            using var game = new Game().Start();
            game.Frames(10);
            UIController.Instance.pnDebug.SetActive(true);
            var debug = UIController.Instance.pnDebug.GetComponent<DebugController>();
            debug.hot_level_input.text = "2";
            game.Input.Click("btn_hot_level");
            Assert.Equal(2, TownMng.Instance.HotLevel);
            debug.item_ID_input.text = "20020";
            debug.item_quantity_input.text = "3";
            game.Input.Click("btn_item");
            Assert.Equal(3, MenuDataManager.Instance.inventoryDataDict["20020"]);
            debug.item_ID_input.text = "1001";
            game.Input.Click("btn_item");
            Assert.False(MenuDataManager.Instance.inventoryDataDict.ContainsKey("1001"));
            debug.building_ID_input.text = "1";
            game.Input.Click("btn_build");
            Assert.Equal(2, TownMng.Instance.buildings.Count);
            debug.monster_ID_input.text = "13";
            debug.monster_hp_input.text = "77";
            debug.monster_atk_input.text = "none";
            game.Input.Click("btn_monster");
            Assert.Equal(77, TownMng.Instance.monsters.Single().GetComponent<MonsterManager>().monsterUnit.hp);
            Assert.Empty(game.GameErrors);
        }

        [Fact]
        public void AnActivityEventStartedFromItsButtonRunsItsTimer()
        {
            using var game = new Game().Start();
            game.Frames(10);
            game.Input.Click("BtnActivityEvent");
            var unit = MainController.Instance.activityEventManager.eventDict["event_1"];
            Assert.True(unit.summoning);
            game.Frames(300);
            Assert.Equal(50f, unit.current_summon_duration, 0);
            game.Frames(1500);
            Assert.False(unit.summoning);
            Assert.Empty(game.GameErrors);
        }

        [Fact]
        public void AnActivityEventDoesNotStartDuringABossStage()
        {
            using var game = new Game().Start();
            game.Frames(10);
            TownMng.Instance.game_mode = WaveType.Boss;
            game.Input.Click("BtnActivityEvent");
            Assert.False(MainController.Instance.activityEventManager.eventDict["event_1"].summoning);
            Assert.Contains("t_msg:", Shown("SceneUI"));
        }

        [Fact]
        public void ARedDotRaisedByAnUnlockIsCountedAndClearsWhenItsTabIsOpenedTillANewUnlock()
        {
            using var game = new Game().Start();
            game.Frames(10);
            TutorialTests.PickTutorialStep(game, TutorialStep.Completed);
            var dots = RedDotManager.Instance;
            var menu = UIController.Instance.uIMainMenu.GetComponent<UIMainMenu>();
            game.Input.Click("monsterTab");
            game.Frames(20);
            Assert.Equal(0, dots.GetCategoryCount("monster"));
            UnlockConditionMng.Instance.FindMonsterData("Goblin").conditions.Clear();
            game.Frames(20);
            Assert.Equal(1, dots.GetCategoryCount("monster"));
            Assert.True(dots.IsRedDotActive("MonsterRedDot_Goblin"));
            Assert.True(menu.monster_red_point.activeSelf);
            game.Input.Click("monsterTab");
            game.Frames(20);
            Assert.Equal(0, dots.GetCategoryCount("monster"));
            Assert.False(menu.monster_red_point.activeSelf);
            UnlockConditionMng.Instance.FindMonsterData("Skeleton").conditions.Clear();
            game.Frames(20);
            Assert.True(dots.IsRedDotActive("MonsterRedDot_Skeleton"));
            Assert.False(dots.IsRedDotActive("MonsterRedDot_Goblin"));
        }
    }
}
