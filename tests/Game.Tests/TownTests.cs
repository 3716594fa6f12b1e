// The town's jobs from the start (the loop, the boss and defense stages, the town buffs, the save on quit) and the
// rules they rest on, and the data tables loaded as MainController loads them.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

namespace Game.Tests
{
    public class TownTests
    {
        // A new game whose tutorial is over: until then the tutorial bans auto-spawn and hides the top bar.
        static Game NewTown()
        {
            return new Game().StartPastTutorial();
        }

        static TownMng Town => TownMng.Instance;
        static UISceneTop Top => UIController.Instance.uISceneTop.GetComponent<UISceneTop>();

        static void FramesUntil(Game game, Func<bool> done, int cap = 3000)
        {
            Assert.True(game.Until(done, cap), "not reached in " + cap + " frames");
        }

        // The kills fill the hot bar (as MonsterManager adds a kill's hot) and unlock the stage; the player clicks it.
        static void OpenStage(Game game, int hotLevel)
        {
            Town.HotLevel = hotLevel;
            Town.AddHot(Town.HotPointsNeeded + 1f);
            game.Frames(1);
            game.Input.Click("btn_boss_summon");
        }

        static MonsterUnit Boss() => Town.monsters.Where(m => m != null).Select(m => m.GetComponent<MonsterManager>().monsterUnit).SingleOrDefault(u => u.isBoss);

        [Fact]
        public void TownLoopRunsTheClockSpawnsMonstersAndBuildsUpTaxToCollect()
        {
            using var game = NewTown();
            var building = Town.buildings[0].GetComponent<BuildingController>().buildingUnit;
            Town.heros[0].GetComponent<HeroManager>().heroUnit.coin = 40;   // earned on patrol; paid in at home
            game.Frames(310);                                               // level 0 spawns one monster each 10 s
            Assert.Single(Town.monsters.Where(m => m != null));
            Assert.Equal(0, GameTime.GameTimeHour);
            game.Frames(200);                                               // a game hour is 15 s
            Assert.Equal(1, GameTime.GameTimeHour);
            Assert.Equal(40, building.tax);
            Assert.True(MainController.Instance.btnSun.btn_coin.activeSelf);
            game.Input.Click("btn_coin");
            Assert.Equal(340, Town.CoinCount);
            Assert.Equal(0, building.tax);
            Assert.Empty(game.GameErrors);
        }

        [Fact]
        public void TheMonsterTideTownBuffBringsTheMonstersMoreOften()
        {
            using var game = NewTown();
            Town.AddTownBuff(new TownBuff("monster_gen_speed", 600f) { param = 30f });  // a town-buff card's +30 %
            game.Frames(310);                                               // level 0's 10 s interval is now 7.7 s
            Assert.Equal(2, Town.monsters.Count(m => m != null));
        }

        [Fact]
        public void ARightDragPansTheTownViewNoFurtherThanItsEdge()
        {
            using var game = NewTown();
            var view = MainController.Instance.ObjectsCamera.transform;
            Player.SetMouse(new Vector3(800f, 300f, 0f));
            Player.SetMouseButton(1, true);
            game.Frames(1);
            Player.SetMouse(new Vector3(-4200f, 300f, 0f));                 // far to the left: the view follows to the right
            game.Frames(1);
            Player.SetMouseButton(1, false);
            game.Frames(1);
            Assert.Equal(MainController.Instance.sceneCamera.moveArea.y, view.position.x);
        }

        [Fact]
        public void BossStageOpensWhenTheHotBarFillsAndItsWinLevelsTheTownUp()
        {
            using var game = NewTown();
            Assert.False(Top.btn_boss_summon.gameObject.activeSelf);
            OpenStage(game, 0);
            Assert.Equal(WaveType.Boss, Town.game_mode);
            Assert.Equal(0f, Town.HotPoints);
            game.Frames(120);                                               // the boss drops at the altar after 3.5 s
            var boss = Boss();
            Assert.Equal("BossFlower", boss.id);
            Assert.InRange(Town.boss_time_remain, 80f, 87f);
            var hero = Town.heros[0].GetComponent<HeroManager>().heroUnit;
            float hp = hero.hp;
            FramesUntil(game, () => hero.hp < hp, 300);                     // the boss takes on the hero
            boss.hp = 1;                                                    // worn down by the fight
            FramesUntil(game, () => Town.HotLevel == 1);
            Assert.Equal(WaveType.Normal, Town.game_mode);
            Assert.Null(Boss());
            Assert.Equal("0/150", Top.text_hot.text);
            Assert.Contains(Town.items, i => i != null && i.GetComponent<ItemManager>().itemUnit.itemID == "1002");
            Assert.True(Top.text_boss_time.gameObject.activeSelf);           // the won stage's time runs on to its end
            Town.boss_time_remain = 1f;
            FramesUntil(game, () => !Top.text_boss_time.gameObject.activeSelf, 60);
            OpenStage(game, 1);                                             // the next stage shows its own time
            Assert.True(Top.text_boss_time.gameObject.activeSelf);
            Assert.Empty(game.GameErrors);
        }

        [Fact]
        public void ABossBeatenWhileTheGameIsInTheBackgroundLeavesTheMusicMuted()
        {
            using var game = NewTown();
            OpenStage(game, 0);
            game.Frames(120);                                               // the boss lands
            Player.SetFocus(false);                                         // the player works in another window
            Assert.Equal(0f, AudioManager.Instance.musicSource.volume);    // muted in the background, as set by default
            Boss().hp = 1;
            FramesUntil(game, () => Town.HotLevel == 1);
            Assert.Equal(0f, AudioManager.Instance.musicSource.volume);
            Player.SetFocus(true);
            Assert.True(AudioManager.Instance.musicSource.volume > 0f);
        }

        [Fact]
        public void DefenseStageGuardsTheCrystalAgainstWavesFromBothSidesUntilTheTimeRunsOut()
        {
            using var game = NewTown();
            OpenStage(game, 2);
            Assert.Equal(WaveType.Defense, Town.game_mode);
            game.Frames(120);                                               // the crystal lands by the altar after 3.5 s
            var crystal = Town.crystal.GetComponent<DefenseEgg>();
            Assert.Equal(1000f, crystal.heroUnit.hp);
            var bar = UnityEngine.Object.FindObjectOfType<pnCrystalHp>();
            crystal.heroUnit.hp = 750f;
            game.Frames(1);
            Assert.Equal(0.75f, bar.slider.value, 3);                       // its bar shows what is left of its 1000
            game.Input.Click(crystal.name);                                 // not a hero to select
            Assert.Empty(game.GameErrors);
            crystal.heroUnit.hp = 1e6f;                                     // it holds
            var firstSeenX = new Dictionary<GameObject, float>();           // where each wave monster comes in
            FramesUntil(game, () =>
            {
                foreach (var m in Town.monsters) if (m != null) firstSeenX.TryAdd(m, m.transform.position.x);
                return firstSeenX.Count >= 6;
            });
            Assert.Equal(3, firstSeenX.Values.Count(x => x < -600f));
            Assert.Equal(3, firstSeenX.Values.Count(x => x > 600f));
            Town.boss_time_remain = 3f;                                     // near the end of the 90 s
            FramesUntil(game, () => Town.game_mode == WaveType.Normal, 150);
            Assert.Equal(3, Town.HotLevel);
            Assert.True(Town.crystal == null);
            Assert.Empty(Town.monsters.Where(m => m != null && m.GetComponent<MonsterManager>().monsterUnit.isDenfenseGeneral));
            Assert.Empty(game.GameErrors);
        }

        [Fact]
        public void ADefenseStageLeftForAnotherSlotInItsFirstSecondsSendsItsWavesTheNextTime()
        {
            using var game = NewTown();
            OpenStage(game, 2);                                             // its waves set off after 3 s
            game.Frames(10);
            game.Input.Click("settingTab");
            game.Input.Click("BtnSave1");                                   // a new game in slot 1: the scene loads again
            game.Frames(2);
            game.PickTutorialStep(TutorialStep.Completed);
            OpenStage(game, 2);
            FramesUntil(game, () => Town.monsters.Any(m => m != null && m.GetComponent<MonsterManager>().monsterUnit.isDenfenseGeneral), 300);
        }

        // The rules the stages rest on.

        [Fact]
        public void HotBarOpensTheStageOnlyPastItsLimitAndNeverDropsBelowZero()
        {
            using var game = NewTown();
            Town.AddHot(-5f);
            Assert.Equal(0f, Town.HotPoints);
            Town.AddHot(100f);
            Assert.False(Town.isReadySummonBoss);
            Town.AddHot(10f);
            Assert.True(Town.isReadySummonBoss);
            Assert.Equal(100f, Town.HotPoints);
            Assert.True(Top.btn_boss_summon.gameObject.activeSelf);
        }

        [Theory]
        [InlineData(0, 108)]    // first cycle: the level stays
        [InlineData(1, 107)]    // a later cycle: the level drops back (past the table's last 14 levels)
        public void BossTimeoutTakesTheBossAwayAndEndsTheStage(int cycle, int levelAfter)
        {
            using var game = NewTown();
            Town.hot_cycle = cycle;
            OpenStage(game, 108);
            game.Frames(120);
            Assert.NotNull(Boss());
            var boss = Town.monsters.Single(m => m != null);
            Town.boss_time_remain = 2f;
            game.Frames(70);
            Assert.Equal(WaveType.Normal, Town.game_mode);
            Assert.Null(Boss());
            Assert.True(boss == null);                                      // its death tween took it off the scene
            Assert.Null(Example.Commands.Find("BarBossHp(Clone)"));
            Assert.Equal(levelAfter, Town.HotLevel);
            Assert.Empty(game.GameErrors);
        }

        [Fact]
        public void BossOfALaterCycleIsStrongerAndAFastWinPastLevel15FillsHalfTheNextBar()
        {
            using var game = NewTown();
            Town.hot_cycle = 2;
            OpenStage(game, 15);
            var boss = Boss();
            Assert.Equal(boss.maxHp, boss.hp);
            Assert.Equal(float.Parse(ConfigTable.GetRecord("15").GetBossHp()) * 1.3f, boss.maxHp, 2);  // the stage's boss hp, +15% a cycle
            game.Frames(150);                                               // down at the altar, and felled at once
            Town.monsters.Single(m => m != null).GetComponent<MonsterManager>().TakeDamage(boss.maxHp);
            FramesUntil(game, () => Town.HotLevel == 16, 150);
            Assert.Equal(475f, Town.HotPoints);                             // need_hot of level 17 is 950
        }

        [Fact]
        public void LevelPastTheLastStageStartsANewCycle()
        {
            using var game = NewTown();
            Town.HotLevel = ConfigTable.GetAll().Count;
            Assert.Equal(1, Town.hot_cycle);
            Assert.Equal(ConfigTable.GetAll().Count - 7, Town.HotLevel);
        }

        [Fact]
        public void CrystalBrokenByTheWavesEndsTheDefenseWithoutALevel()
        {
            using var game = NewTown();
            OpenStage(game, 2);
            game.Frames(120);
            Town.crystal.GetComponent<DefenseEgg>().heroUnit.hp = 1f;
            FramesUntil(game, () => Town.game_mode == WaveType.Normal);
            Assert.Equal(2, Town.HotLevel);
            Assert.Equal(0f, Town.boss_time_remain);
            Assert.False(Top.text_boss_time.gameObject.activeSelf);
            game.Frames(150);
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<MonsterManager>().Where(m => m.monsterUnit.isDenfenseGeneral));   // their death tweens took them off
            Assert.True(Town.crystal == null);    // its death clip's end removed it
            Assert.Empty(game.GameErrors);
        }

        [Fact]
        public void AutoSpawnStopsAtTheStageLimitAndDuringAStage()
        {
            using var game = NewTown();
            var present = Enumerable.Range(0, 8).Select(_ => Town.SpawnMonster("Slime", "0")).ToList();  // level 0 allows 8
            game.Frames(330);                                               // past the 10 s spawn interval
            Assert.Empty(Town.monsters.Where(m => m != null && !present.Contains(m)));
            OpenStage(game, 0);
            game.Frames(600);
            Assert.Single(Town.monsters.Where(m => m != null));             // the boss alone
        }

        // The data tables, loaded as DataRegistry.PreloadAll loads them for MainController.Awake.
        [Fact]
        public void DataTablesLoadAndAnswerEachKindOfLookup()
        {
            using var game = new Game();
            DataRegistry.Instance.PreloadAll();
            Assert.Empty(game.Errors);
            Assert.Equal("Boss", ConfigTable.GetRecord("0").GetStageType());                        // by key
            Assert.Null(ConfigTable.GetRecord("no such level"));
            Assert.Contains(ConfigTable.GetAll(), r => r.GetStageType() == "Defense");                // all rows
            Assert.Equal("BossFlower", MonsterDataSource.GetAll().First(r => r.GetKey() == "BossFlower|0").GetMonsterId()); // "id|level"
            Assert.Equal("100", StatDatabase.Get("0_1").GetBaseHp());                               // "id_level"
            Assert.Equal("20013", AbilityTable.Get("20013_1").GetDecorateId());                               // "id_lv"
            Assert.Equal(new[] { "0", "1", "2", "3" }, HeroTable.GetAll().Keys.Take(4));   // as a dictionary
            var defense = ScriptableObject.CreateInstance<DefenseData>();                           // cells over several lines
            defense.LoadItems();
            Assert.Equal(new[] { "Skeleton", "Wolf", "13" }, defense.FindRecordById("D3").monsters.Select(m => m.monster_id));
            Assert.Empty(game.Errors);
        }
    }
}
