// The heroes' jobs as the player sees them from the start: patrol, moving into a house, sleep, fight, knock-out and
// healing, level-up, growing up; the mouse's grab and drop; the info panel and the hero list; teams, formation and
// eggs from two parents; and the heroes' Behavior Designer tasks. Then the rules these rest on.
using System;
using UnityEngine;
using UnityEngine.Host;
using Object = UnityEngine.Object;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Each test builds its own Game with a using declaration, so Dispose unhooks the log handler
    /// and resets the player when the method ends, including when an assert throws. Tests run one
    /// at a time, as set at assembly level in Game.cs, so the statics below always refer to the
    /// scene of the running test. Most tests end by asserting that GameErrors is empty, which
    /// leaves out the user32 and kernel32 messages.
    /// </summary>
    public class HeroTests
    {
        /// <summary>
        /// This reads TownMng.Instance on every access instead of storing it. Each test starts a
        /// new scene through Game.Start, and Player.Reset runs between tests, so a stored reference
        /// would point at the previous test's town.
        /// </summary>
        static TownMng Town => TownMng.Instance;

        /// <summary>
        /// This is index 0 of Town.heros, so it throws once the list is empty. Tests use it while
        /// the starting hero still stands, and Summon reads it too, so no summon can follow the
        /// starting hero's burial or its rite into an egg.
        /// </summary>
        static HeroManager FirstHero() => Town.heros[0].GetComponent<HeroManager>();

        /// <summary>
        /// This is index 0 of Town.buildings. The sleep and kick-out tests treat it as the starting
        /// hero's home, and the experience test reads its level cap.
        /// </summary>
        static BuildingController House() => Town.buildings[0].GetComponent<BuildingController>();

        // A hero summoned as the altar summons one: it waits for a house (or not) where it is put.
        static HeroManager Summon(float x, bool waitsForAHouse, string id = "1")
        {
            // The new hero copies the starting hero's quality. The last argument decides whether
            // it enters WaitToRegisterState to look for a house (true) or patrols without one
            // (false).
            var hero = Town.SpawnHero(id, new Vector3(x, 0f, 0f), FirstHero().heroUnit.quality, false, waitsForAHouse).GetComponent<HeroManager>();
            // Tests that later read Town.heros, such as the egg test that expects the list to end
            // empty, count the summoned hero as part of the town after this call.
            Town.RegisterObject(hero.gameObject);
            return hero;
        }

        /// <summary>
        /// dx is signed. A positive value places the slime to the hero's right and a negative value
        /// to its left; the fight-ready task test uses -100 to make the hero turn. The slime also
        /// starts 20 units above the hero.
        /// </summary>
        static MonsterManager SlimeBeside(HeroManager hero, float dx)
        {
            // The slime is spawned by type name, and its position is then set by hand, so the
            // spawn point passed here does not matter to these tests.
            var slime = Town.SpawnMonster("Slime", "0");
            slime.transform.position = hero.transform.position + new Vector3(dx, 20f, 0f);
            return slime.GetComponent<MonsterManager>();
        }

        /// <summary>
        /// This compares the FSM's current state by class name, so asserts read as strings like
        /// "HeroPatrolState". It keeps working when the FSM is disabled and a behavior tree
        /// switches the states.
        /// </summary>
        static string State(HeroManager hero) => hero.fsm.currentState.GetType().Name;

        // ---- the heroes' own life ----

        [Fact]
        public void TheStartingHeroPatrolsTheTown()
        {
            using var game = new Game().Start();
            // Ten frames let MainController's Start run with the first frame and let the hero
            // settle before its x is sampled.
            game.Frames(10);
            var hero = FirstHero();
            float x = hero.transform.position.x;
            // Mathf.Abs accepts a 40-unit walk in either direction, with up to 600 frames for it
            // to happen.
            Assert.True(game.Until(() => Mathf.Abs(hero.transform.position.x - x) > 40f, 600));
            Assert.Equal("HeroPatrolState", State(hero));
            // Precision 0 rounds both values to whole numbers before comparing, so any y from
            // about 1.5 to 2.5 passes.
            Assert.Equal(2f, hero.transform.position.y, 0);
            Assert.Empty(game.GameErrors);
        }

        [Fact]
        public void ASummonedHeroFindsAFreeHouseAndMovesIn()
        {
            using var game = new Game().Start();
            game.Frames(5);
            var house = House();
            // Summoned 150 units right of the house, the hero has to walk there. The true argument
            // makes it wait for a house.
            var hero = Summon(house.transform.position.x + 150f, true);
            // One frame lets the new hero's FSM enter its first state before that state is
            // checked.
            game.Frames(1);
            Assert.Equal("WaitToRegisterState", State(hero));
            Assert.True(game.Until(() => !hero.heroUnit.isWaitToRegister, 900));
            // Moving in is checked from both sides: the hero's buildingGuid points at the house,
            // and the house's residents hold the hero's guid.
            Assert.Equal(house.buildingUnit.guid, hero.heroUnit.buildingGuid);
            Assert.Contains(hero.heroUnit.guid, house.buildingUnit.residents);
            Assert.Equal("HeroPatrolState", State(hero));
            Assert.Empty(game.GameErrors);
        }

        [Fact]
        public void ATiredHeroSleepsAtHomeAndComesOutRested()
        {
            using var game = new Game().Start();
            game.Frames(5);
            var hero = FirstHero();
            // With one point of stamina left, the hero tires almost at once and heads home.
            hero.heroUnit.stamina = 1f;
            Assert.True(game.Until(() => hero.heroUnit.isInHouse, 900));
            // While the hero is inside, its FSM still reports WalkToTargetState, not a separate
            // sleep state.
            Assert.Equal("WalkToTargetState", State(hero));
            // This is an exact float comparison, so it expects the hero to be placed at the
            // house's x, not merely near it.
            Assert.Equal(House().transform.position.x, hero.transform.position.x);
            Assert.True(game.Until(() => !hero.heroUnit.isInHouse, 900));
            // Coming out rested means stamina is back to exactly MaxStamina.
            Assert.Equal(hero.heroUnit.MaxStamina, hero.heroUnit.stamina);
            Assert.Equal("HeroPatrolState", State(hero));
            Assert.Empty(game.GameErrors);
        }

        [Fact]
        public void AHeroStunnedAsItHeadsHomeWalksOnOnceTheStunWearsOff()
        {
            using var game = new Game().Start();
            game.Frames(5);
            var hero = FirstHero();
            // Moving the hero 150 units to the right puts a walk between it and the house, so the
            // stun lands while it still has to head home.
            hero.transform.position += new Vector3(150f, 0f, 0f);
            hero.buffManager.ApplyBuffDirect(Buff.CreateBuff("stun", "monster", null, hero.gameObject));    // a monster's stun: 2 s
            hero.heroUnit.stamina = 1f;
            // The switch to WalkToTargetState is expected within 45 frames even though the stun is
            // on. The next wait shows the walk still reaches the house once the stun ends.
            Assert.True(game.Until(() => State(hero) == "WalkToTargetState", 45));
            Assert.True(game.Until(() => hero.heroUnit.isInHouse, 600));
        }

        [Fact]
        public void AHeroFightsAMonsterThatComesNearAndTakesItsDrop()
        {
            using var game = new Game().Start();
            game.Frames(5);
            var hero = FirstHero();
            var slime = SlimeBeside(hero, 80f);
            // A slime 80 units away has to draw the hero into HeroFightReadyState within 30
            // frames, with the slime as its target.
            Assert.True(game.Until(() => State(hero) == "HeroFightReadyState", 30));
            Assert.Same(slime.gameObject, hero.target);
            Assert.True(game.Until(() => State(hero) == "HeroCombatState", 60));
            // Unity's overloaded == makes a destroyed object compare equal to null, so this waits
            // for the slime's death.
            Assert.True(game.Until(() => slime == null, 900));
            // These are exact values. They assume the starting hero begins with 0 experience and 0
            // coin and that this slime is its only kill.
            Assert.Equal(5, hero.heroUnit.exp);
            Assert.Equal(3, hero.heroUnit.coin);
            Assert.True(game.Until(() => State(hero) == "HeroPatrolState", 60));
            Assert.Empty(game.GameErrors);
        }

        [Fact]
        public void AKillThatFillsTheExperienceBarLevelsTheHeroUp()
        {
            using var game = new Game().Start();
            game.Frames(5);
            var hero = FirstHero();
            // Experience one short of MaxStack means a single slime kill fills the bar.
            hero.heroUnit.exp = hero.heroUnit.MaxStack - 1;
            float attack = hero.heroUnit.Attack;
            SlimeBeside(hero, 80f);
            Assert.True(game.Until(() => hero.heroUnit.level == 2, 900));
            Assert.Equal("LevelUpState", State(hero));
            // The kill gives 5, so experience reaches MaxStack + 4. Asserting 0 shows the 4 over
            // the bar is not carried into level 2.
            Assert.Equal(0, hero.heroUnit.exp);
            Assert.True(hero.heroUnit.Attack > attack);
            // Health after level-up must equal the stat lookup that the heal-task test below uses
            // as full health.
            Assert.Equal(hero.heroUnit.GetStat(Strings.StringTable.StringAt761()), hero.heroUnit.hp);
            Assert.True(game.Until(() => State(hero) == "HeroPatrolState", 90));
            Assert.Empty(game.GameErrors);
        }

        [Fact]
        public void AKnockedOutHeroLiesStillUntilTheMouseHealsItBackOnItsFeet()
        {
            using var game = new Game().Start();
            game.Frames(5);
            var hero = FirstHero();
            // With 1 hp, the hero is knocked out by the slime's first hit.
            hero.heroUnit.hp = 1f;
            var slime = SlimeBeside(hero, 60f);
            // The slime's huge hp keeps the hero from winning before it goes down.
            slime.monsterUnit.hp = 10000f;
            Assert.True(game.Until(() => hero.heroUnit.isDead, 900));
            Assert.Equal("KnockedOutState", State(hero));
            // The slime is removed so nothing else acts on the hero. The next 30 frames show it
            // stays knocked out without help.
            Object.Destroy(slime.gameObject);
            game.Frames(30);
            Assert.Equal("KnockedOutState", State(hero));
            // Four clicks, 3 frames apart, have to bring health to full. The assert after the loop
            // expects exactly full, not just more.
            for (int click = 0; click < 4; click++)
            {
                game.Input.Click(hero.name);
                game.Frames(3);
            }
            Assert.Equal(hero.heroUnit.GetStat(Strings.StringTable.StringAt761()), hero.heroUnit.hp);
            // Once health is full, the hero gets up within 90 frames and goes back to patrolling.
            Assert.True(game.Until(() => !hero.heroUnit.isDead, 90));
            Assert.Equal("HeroPatrolState", State(hero));
            Assert.Empty(game.GameErrors);
        }

        [Fact]
        public void AChildGrowsUpOnItsFifthBirthday()
        {
            using var game = new Game().Start();
            game.Frames(5);
            var hero = FirstHero();
            hero.heroUnit.isChild = true;
            hero.heroUnit.age = 4;
            // The FSM is switched to the child state by hand so that it agrees with the isChild
            // flag set above.
            hero.fsm.ChangeState(NpcBehavior.child);
            // With GameTime.CurrentTime at T, born_time becomes T − 86160. The age moves from 4 to
            // 5 within the 15 + 60 frames that follow.
            hero.heroUnit.born_time = GameTime.CurrentTime - 86400 + 240;
            game.Frames(15);
            Assert.Equal("ChildWanderState", State(hero));
            // Growing up clears isChild, raises the age to 5 and hands the hero back to patrol.
            Assert.True(game.Until(() => !hero.heroUnit.isChild, 60));
            Assert.Equal(5, hero.heroUnit.age);
            Assert.Equal("HeroPatrolState", State(hero));
            Assert.Empty(game.GameErrors);
        }

        // ---- the mouse: grab and drop ----

        [Fact]
        public void DroppingAWaitingHeroOnAHouseMovesItIn()
        {
            using var game = new Game().Start();
            game.Frames(5);
            var house = House();
            // Summoned 300 units away, the hero is still waiting for a house when it is picked up.
            var hero = Summon(house.transform.position.x + 300f, true);
            game.Frames(2);
            // Drag completes within the call: the next three asserts expect the hero to have moved
            // in without any frame in between.
            game.Input.Drag(hero.name, house.name);
            Assert.False(hero.heroUnit.isWaitToRegister);
            Assert.Equal(house.buildingUnit.guid, hero.heroUnit.buildingGuid);
            Assert.True(game.Until(() => State(hero) == "HeroPatrolState", 60));
            Assert.Empty(game.GameErrors);
        }

        [Fact]
        public void DroppingAHeroOnTheAltarSetsItInTheRite()
        {
            using var game = new Game().Start();
            game.Frames(5);
            var altar = Town.altar.GetComponent<AltarController>();
            // A level of 1 and one rite count let the altar take a hero.
            // AFullHouseAndAnAltarWithoutARiteTurnADroppedHeroAway leaves both at their start
            // values and is turned away.
            altar.altarUnit.level = 1;
            altar.altarUnit.current_rite_count = 1;
            var hero = FirstHero();
            // Drag aims at the scene object named "Altar", not at the AltarController.
            game.Input.Drag(hero.name, "Altar");
            Assert.True(hero.heroUnit.isInAltar);
            Assert.Same(hero.gameObject, altar.hero1);
            Assert.Equal("RitualState", State(hero));
            game.Frames(30);
            // After 30 frames, the hero stands exactly at the first anchor's x.
            Assert.Equal(altar.h1_anchor.transform.position.x, hero.transform.position.x);
            Assert.Empty(game.GameErrors);
        }

        [Fact]
        public void DroppingAHeroOnAnotherMakesATeamThatFollowsItsLeader()
        {
            using var game = new Game().Start();
            game.Frames(2);
            // The leader is summoned at x = -500 without waiting for a house, so it stands free
            // and patrols.
            var leader = Summon(-500f, false);
            var member = FirstHero();
            game.Frames(2);
            game.Input.Drag(member.name, leader.name);
            // The Body scale is reset to one after the drop, so the later -1 can only come from
            // the member turning to follow.
            member.transform.Find("Body").localScale = Vector3.one;
            // A teamId of -1 means no team. The leader must have a real id, and the member must
            // share it.
            Assert.NotEqual(-1, leader.heroUnit.teamId);
            Assert.Equal(leader.heroUnit.teamId, member.heroUnit.teamId);
            Assert.True(leader.heroUnit.isTeamLeader);
            Assert.Equal("HeroFollowState", State(member));
            game.Frames(300);
            Assert.Equal("HeroFollowState", State(member));
            // Over the 300 frames, the member has to stay within 60 units of the leader.
            Assert.True(Mathf.Abs(member.transform.position.x - leader.transform.position.x) < 60f);
            Assert.Equal(-1f, member.transform.Find("Body").localScale.x);        // it turned to walk after the leader
            Assert.Empty(game.GameErrors);
        }

        [Fact]
        public void AGrabbedHeroLetGoWhileTheHandMovesIsThrownWithItsSpeed()
        {
            using var game = new Game().Start();
            game.Frames(5);
            var hero = FirstHero();
            Vector3 from = hero.transform.position;
            // Throw lets the hero go while the hand moves at 300 across and 150 up.
            game.Input.Throw(hero.name, 300f, 150f);
            var velocity = hero.GetComponent<Rigidbody>().velocity;
            // The throw's direction has to survive: x must be twice y, within 1. For example, a y
            // of 75 needs an x between 149 and 151.
            Assert.True(velocity.x > 0f && velocity.y > 0f && Mathf.Abs(velocity.y * 2f - velocity.x) < 1f);
            // Within 60 frames, the thrown hero must pass 400 units right of where it was picked
            // up.
            Assert.True(game.Until(() => hero.transform.position.x > from.x + 400f, 60));
            Assert.Empty(game.GameErrors);
        }

        [Fact]
        public void AHeroClickedAfterAThrowIsNotThrownAgain()
        {
            using var game = new Game().Start();
            game.Frames(5);
            var hero = FirstHero();
            game.Input.Throw(hero.name, 300f, 150f);
            game.Frames(200);                                                   // landed and walking again
            // A plain click on a hero that has landed and walks again must not throw it with the
            // earlier hand speed.
            game.Input.Click(hero.name);
            // Precision 1 rounds to one decimal place, so the vertical speed must be under about
            // 0.05 in size.
            Assert.Equal(0f, hero.GetComponent<Rigidbody>().velocity.y, 1);
        }

        [Fact]
        public void AHeroThrownFarPastTheRightWallStandsInsideTheWallsAgainWithinTenSeconds()
        {
            using var game = new Game().Start();
            game.Frames(5);
            var hero = FirstHero();
            // The right wall is found by its scene name, and only its x is used.
            float wallR = GameObject.Find("Wall_R").transform.position.x;
            // The loop makes up to six throws, 60 frames apart, and stops as soon as the hero is
            // past the wall. The assert after it fails if six throws were not enough.
            for (int i = 0; i < 6 && hero.transform.position.x <= wallR; i++)
            {
                game.Input.Throw(hero.name, 300f, 150f);
                game.Frames(60);
            }
            Assert.True(hero.transform.position.x > wallR);
            game.Input.Throw(hero.name, 300f, 150f);                             // from beyond the wall, twice: out past x 2000
            game.Frames(60);
            game.Input.Throw(hero.name, 300f, 150f);
            // It lands on the ground, and WallAutoAdapter's ten-second check brings it back in within ten seconds.
            Assert.True(game.Until(() => hero.transform.position.x < wallR && Mathf.Abs(hero.transform.position.y) < 5f, 300));
        }

        // ---- the info panel and the hero list ----

        static PnHeroInfo Info => UIController.Instance.pnHeroInfo.GetComponent<PnHeroInfo>();

        /// <summary>
        /// This reads the TextMeshPro text on one of the info panel's fields.
        /// </summary>
        static string Text(GameObject go) => go.GetComponent<TMPro.TextMeshProUGUI>().text;

        /// <summary>
        /// The tutorial is ended through the debug panel, so these games run with GAME_DEBUG_MODE
        /// set and have already advanced one frame before the test begins.
        /// </summary>
        static Game StartWithoutTutorial() => new Game().StartPastTutorial();

        [Fact]
        public void ClickingAHeroShowsItsInfoPanelWhereItCanBeRenamed()
        {
            using var game = StartWithoutTutorial();
            var hero = FirstHero();
            hero.heroUnit.quality = "hero3";                                // the fourth of seven qualities: purple
            game.Input.Click(hero.name);
            game.Frames(3);
            Assert.Same(hero, Info.cur_hero);
            // An alpha of 1 on the panel's CanvasGroup is how the tests see that it is showing.
            // The bury test expects 0 once the hero is gone.
            Assert.Equal(1f, Info.GetComponent<CanvasGroup>().alpha);
            // "Arthur" is the starting hero's name before any rename. It comes back at the end,
            // once the custom name is cleared.
            Assert.Equal("Arthur", Text(Info.heroName));
            Assert.Equal(ColorPalette.Orchid, Info.heroName.GetComponent<TMPro.TextMeshProUGUI>().color);
            Assert.Equal("1", Text(Info.heroLevel));
            Assert.Equal("100/100", Text(Info.t_heroHp));
            game.Input.Click("pnHeroInfo/btn_rename");
            var field = Info.rename_input.GetComponent<RenameController>().nameInputField;
            Assert.True(field.gameObject.activeInHierarchy);
            // Typing into the field and waiting 3 frames has to store the name in custom_name,
            // show it on the panel and hide the rename input.
            game.Input.Type("nameInputField", "Bob");
            game.Frames(3);
            Assert.Equal("Bob", hero.heroUnit.custom_name);
            Assert.Equal("Bob", Text(Info.heroName));
            Assert.False(Info.rename_input.activeSelf);
            game.Input.Click("pnHeroInfo/btn_rename");
            // The field is cleared and deactivated directly instead of through Input.Type. With
            // the custom name emptied, the panel shows the hero's own name again.
            field.text = "";
            field.DeactivateInputField();
            game.Frames(3);
            Assert.Equal("Arthur", Text(Info.heroName));
            Assert.Empty(game.GameErrors);
        }

        [Fact]
        public void TheInfoPanelKicksAHeroOutOfItsHouseAndBuriesIt()
        {
            using var game = StartWithoutTutorial();
            var hero = FirstHero();
            var house = House();
            game.Input.Click(hero.name);
            // The first kick-out clears AssignedBuilding and removes the hero from the house's
            // residents.
            game.Input.Click("pnHeroInfo/btn_kickout");
            Assert.Null(hero.AssignedBuilding);
            Assert.DoesNotContain(hero.heroUnit.guid, house.buildingUnit.residents);
            // The number of UISceneMsg objects is counted before the second kick-out. A hero
            // already out of its house only produces one more message.
            int toasts = Object.FindObjectsOfType<UISceneMsg>().Length;
            game.Input.Click("pnHeroInfo/btn_kickout");
            Assert.Equal(toasts + 1, Object.FindObjectsOfType<UISceneMsg>().Length);
            // Burying asks for confirmation first, so the hero only goes after b_confirm is
            // clicked.
            game.Input.Click("pnHeroInfo/btn_bury");
            Assert.True(UIController.Instance.pnPopupComfirm.activeSelf);
            game.Input.Click("pnPopupComfirm/b_confirm");
            game.Frames(2);
            // Unity's overloaded == shows the hero's object was destroyed. The town then holds no
            // hero and exactly one tomb, and its bury count is 1.
            Assert.True(hero == null);
            Assert.Empty(Town.heros);
            Assert.Single(Town.tombs);
            Assert.Equal(1, Town.townData.bury_hero_count);
            Assert.Equal(0f, Info.GetComponent<CanvasGroup>().alpha);
            Assert.Empty(game.GameErrors);
        }

        // Kicked out of its house (from its row in the list or from its info) while inside, a hero comes out and walks.
        [Theory]
        [InlineData("BarHeroManager(Clone)/btn_kickout")]
        [InlineData("pnHeroInfo/btn_kickout")]
        public void AHeroKickedOutWhileInsideItsHouseComesOut(string button)
        {
            // Each button is clicked once in its own fresh game: the row's kick-out button in the
            // hero list and the one on the info panel.
            using var game = StartWithoutTutorial();
            var hero = FirstHero();
            var house = House();
            hero.heroUnit.stamina = 0f;
            // With stamina at 0 and the FSM set to sleep, the hero heads into its house. The wait
            // below gives it 600 frames to get inside.
            hero.fsm.ChangeState(NpcBehavior.sleep);
            Assert.True(game.Until(() => hero.heroUnit.isInHouse, 600));
            game.Input.Click("btn_heroList");
            game.Frames(2);
            // Clicking the row's portrait opens the hero's info. This way both the list row and
            // pnHeroInfo exist when the button is clicked.
            game.Input.Click("BarHeroManager(Clone)/portrait");             // its info
            game.Input.Click(button);
            Assert.False(hero.heroUnit.isInHouse);
            // This checks herosInBuilding, the house's list of heroes inside, which is separate
            // from the residents list the other kick-out test checks.
            Assert.DoesNotContain(hero.heroUnit.guid, house.buildingUnit.herosInBuilding);
            float x = hero.transform.position.x;
            Assert.True(game.Until(() => Mathf.Abs(hero.transform.position.x - x) > 40f, 900));
            Assert.Empty(game.GameErrors);
        }

        [Fact]
        public void TheInfoPanelSendsAHeroToTheBarAndItsRowInTheListBringsItBack()
        {
            using var game = StartWithoutTutorial();
            var data = MenuDataManager.Instance.FindDecorateById(20038);   // a bar, brought back built by a save
            // All three flags are set in one chained assignment, so the bar is unlocked, created
            // and built before BuildDecorate places it at x 300.
            data.is_unlock = data.is_created = data.is_build = true;
            data.build_pos = new Vector3(300f, 0f, 0f);
            MainController.Instance.buildController.BuildDecorate(data);
            var hero = FirstHero();
            game.Input.Click(hero.name);
            game.Frames(3);
            game.Input.Click("pnHeroInfo/btn_bar");
            // Going to the bar puts the hero's guid in bar_data.residents and clears its house
            // assignment.
            Assert.True(hero.heroUnit.isInBar);
            Assert.Contains(hero.heroUnit.guid, MenuDataManager.Instance.bar_data.residents);
            Assert.Null(hero.AssignedBuilding);
            game.Frames(10);
            // Ten frames later, the hero sits 70 units below the altar's y, within 1.
            Assert.Equal(Town.altar.transform.position.y - 70f, hero.transform.position.y, 1f);
            game.Input.Click("btn_heroList");
            game.Frames(2);
            game.Input.Click("BarHeroManager(Clone)/btn_bar");
            Assert.False(hero.heroUnit.isInBar);
            Assert.DoesNotContain(hero.heroUnit.guid, MenuDataManager.Instance.bar_data.residents);
            // Brought back from the bar, the hero's Rigidbody is no longer kinematic, so physics
            // moves it again.
            Assert.False(hero.GetComponent<Rigidbody>().isKinematic);
            Assert.True(game.Until(() => State(hero) == "WaitToRegisterState", 120));     // out of the bar it looks for a house again
            Assert.Empty(game.GameErrors);
        }

        [Theory]
        [InlineData("BarHeroManager(Clone)/btn_bar")]
        [InlineData("pnHeroInfo/btn_bar")]
        public void AHeroSentToTheBarFromInsideItsHouseWalksAgainWhenBroughtBack(string button)
        {
            using var game = StartWithoutTutorial();
            var data = MenuDataManager.Instance.FindDecorateById(20038);
            data.is_unlock = data.is_created = data.is_build = true;
            data.build_pos = new Vector3(300f, 0f, 0f);
            MainController.Instance.buildController.BuildDecorate(data);
            var hero = FirstHero();
            hero.heroUnit.stamina = 0f;
            hero.fsm.ChangeState(NpcBehavior.sleep);
            // As in the kick-out test, the hero is sent to sleep and has to be inside its house
            // before the list is opened.
            Assert.True(game.Until(() => hero.heroUnit.isInHouse, 600));
            game.Input.Click("btn_heroList");
            game.Frames(2);
            game.Input.Click("BarHeroManager(Clone)/portrait");
            game.Input.Click(button);
            Assert.True(hero.heroUnit.isInBar);
            Assert.False(hero.heroUnit.isInHouse);
            game.Frames(2);
            game.Input.Click("BarHeroManager(Clone)/btn_bar");             // back out of the bar, from the list still open
            // After 300 frames, the hero is sampled and must then move more than 40 units within
            // 900 frames, which shows it walks again.
            game.Frames(300);
            float x = hero.transform.position.x;
            Assert.True(game.Until(() => Mathf.Abs(hero.transform.position.x - x) > 40f, 900));
            Assert.Empty(game.GameErrors);
        }

        [Fact]
        public void TheTopBarOpensTheHeroListSortedByTheChosenKey()
        {
            using var game = StartWithoutTutorial();
            var first = FirstHero();
            // The second hero is summoned at x 300 without waiting for a house, with id "2".
            var second = Summon(300f, false, "2");
            // One level-up makes the second hero level 2 against the starting hero's 1, so the
            // level sort has a clear order.
            second.LevelUp();
            game.Input.Click("btn_heroList");
            game.Frames(3);
            var list = UIController.Instance.SceneUI.transform.Find("pnHeroManager");
            Assert.True(list.gameObject.activeSelf);
            // The rows are read from the scroll content on each call, so every check sees the rows
            // as they stand after the latest sort or rebuild.
            string[] Names()
            {
                var content = list.GetComponent<UnityEngine.UI.LoopScrollRect>().content;
                var names = new string[content.childCount];
                for (int i = 0; i < names.Length; i++) names[i] = content.GetChild(i).GetComponent<BarHeroManager>().t_name.text;
                return names;
            }
            Assert.Equal(2, Names().Length);
            game.Input.Click("dropdown_sort");
            game.Input.Click("Item 3: Level");                                      // the options read as words
            game.Frames(3);
            Assert.Equal("Level", list.Find("dropdown_sort/Label").GetComponent<TMPro.TextMeshProUGUI>().text);
            // Sorted by level, the level-2 hero comes first.
            Assert.Equal(new[] { Text(second), Text(first) }, Names());
            var row = list.GetComponent<UnityEngine.UI.LoopScrollRect>().content.GetChild(0).GetComponent<BarHeroManager>();
            Assert.Equal(("Attack", ((int)second.heroUnit.power).ToString()), (row.state_name2.text, row.state_value2.text));  // the value beside the level
            game.Input.Click("dropdown_sort");
            // The same row object is checked again after the Crit key is chosen. Its second stat
            // label and value change with the key, and the value ends in a percent sign.
            game.Input.Click("Item 7: Crit");
            game.Frames(3);
            Assert.Equal("Crit", row.state_name2.text);
            Assert.EndsWith("%", row.state_value2.text);
            game.Input.Click("dropdown_sort");
            game.Input.Click("Item 3: Level");
            game.Frames(3);
            // btn_sort flips the order, so the level-1 starting hero comes first.
            game.Input.Click("pnHeroManager/btn_sort");
            game.Frames(3);
            Assert.Equal(new[] { Text(first), Text(second) }, Names());
            // Clicking the top-bar button again closes the list.
            game.Input.Click("btn_heroList");
            Assert.False(list.gameObject.activeSelf);
            game.Input.Click(second.name);                                          // buried while the list is closed
            game.Input.Click("pnHeroInfo/btn_bury");
            game.Input.Click("pnPopupComfirm/b_confirm");
            game.Frames(2);
            game.Input.Click("btn_heroList");
            game.Frames(3);
            // When the list reopens, it holds only the starting hero, so the rows are rebuilt from
            // the town and do not keep the buried hero.
            Assert.Equal(new[] { Text(first) }, Names());
            Assert.Empty(game.GameErrors);
        }

        /// <summary>
        /// The list rows show the hero's localized heroName through the i18N controller, not its
        /// custom name. This overload gives the expected row text.
        /// </summary>
        static string Text(HeroManager hero) => MainController.Instance.i18N_Controller.GetString(hero.heroUnit.heroName, null);

        // ---- formation and eggs ----

        [Fact]
        public void SummoningTheBossSendsTheHeroesToTheirPlacesBesideTheAltar()
        {
            using var game = StartWithoutTutorial();
            var first = FirstHero();
            var second = Summon(-400f, false, "2");
            // AddHot is given a large amount before the summon button is clicked. The assert that
            // game_mode is Boss shows the click took effect.
            Town.AddHot(100000f);
            game.Frames(2);
            game.Input.Click("btn_boss_summon");
            // The first hero's Body is turned to -1 by hand, so the later 1 can only come from it
            // facing the altar.
            first.transform.Find("Body").localScale = new Vector3(-1f, 1f, 1f);
            Assert.Equal(WaveType.Boss, Town.game_mode);
            Assert.Equal("HeroFormationState", State(first));
            Assert.Equal("HeroFormationState", State(second));
            float altarX = Town.altar.transform.position.x;
            // Each flag latches once its hero comes within 1 unit of its spot, so a hero that
            // later moves on still counts. The first hero's spot is 200 left of the altar, and the
            // second's is 218 left, 18 units further out.
            bool firstInPlace = false, secondInPlace = false;
            Assert.True(game.Until(() =>
            {
                firstInPlace |= Mathf.Abs(first.transform.position.x - (altarX - 200f)) < 1f;
                secondInPlace |= Mathf.Abs(second.transform.position.x - (altarX - 218f)) < 1f;
                return firstInPlace && secondInPlace;
            }, 600));
            Assert.Equal(1f, first.transform.Find("Body").localScale.x);          // left of the altar, it faces it
            Assert.Empty(game.GameErrors);
        }

        [Fact]
        public void TwoHeroesOnTheAltarBecomeAnEggThatCarriesBothParentsGenes()
        {
            using var game = new Game().Start();
            game.Frames(2);
            var altar = Town.altar.GetComponent<AltarController>();
            // The altar gets the same level and rite count as in the rite test, so it takes both
            // heroes.
            altar.altarUnit.level = 1;
            altar.altarUnit.current_rite_count = 1;
            var mother = FirstHero();
            var father = Summon(300f, false, "2");
            // Both parents' RaceLabel strings are joined here. Assert.All walks this string one
            // character at a time, so each character must appear in the egg's egg_gene.
            string genes = mother.heroUnit.RaceLabel + father.heroUnit.RaceLabel;
            game.Frames(2);
            game.Input.Drag(mother.name, "Altar");
            game.Input.Drag(father.name, "Altar");
            // Once both heroes are on the altar, the egg button appears, with up to 900 frames to
            // do so.
            Assert.True(game.Until(() => UIController.Instance.BtnCreateEgg.activeSelf, 900));
            game.Input.Click("BtnCreateEgg");
            game.Frames(5);
            // Making the egg removes both parents from Town.heros and leaves exactly one egg.
            Assert.Empty(Town.heros);
            var egg = Assert.Single(Town.eggs).GetComponent<EggManager>().eggUnit;
            Assert.All(genes, gene => Assert.Contains(gene, egg.egg_gene));
            Assert.Empty(game.GameErrors);
        }

        // ---- the heroes' Behavior Designer tasks ----

        [Fact]
        public void AHeroRunByItsBehaviorTreePatrolsAndTurnsOnAMonsterInView()
        {
            using var game = new Game().Start();
            game.Frames(5);
            var hero = FirstHero();
            // With the FSM disabled, only the behavior tree drives the hero. State still reads
            // fsm.currentState, which the tasks set.
            hero.fsm.enabled = false;
            var patrol = new BTPatrol();
            hero.gameObject.AddComponent<BehaviorDesigner.Runtime.BehaviorTree>().SetTasks(patrol);
            game.Frames(1);
            // After one frame, the patrol task has chosen its point. That point is recorded so its
            // arrival can be detected.
            var point = patrol.CurrentPatrolPoint;
            // Unity's Vector3 == is approximate, so this waits for SwapPoint to become the
            // recorded point. The x check that follows allows 5 units.
            Assert.True(game.Until(() => patrol.SwapPoint == point, 600));
            Assert.Equal(point.x, hero.transform.position.x, 5f);
            var slime = SlimeBeside(hero, 100f);
            // A slime 100 units away must be seen within a single frame, setting the hero's target
            // and its fight-ready state.
            game.Frames(1);
            Assert.Same(slime.gameObject, hero.target);
            Assert.Equal("HeroFightReadyState", State(hero));
            Assert.Empty(game.GameErrors);
        }

        [Fact]
        public void TheFightReadyTasksFaceTheTargetAndWaitASecondBeforeTheFight()
        {
            using var game = new Game().Start();
            game.Frames(5);
            var hero = FirstHero();
            hero.fsm.enabled = false;
            var slime = SlimeBeside(hero, -100f);
            // The target is set by hand, so the tree starts at the fight-ready tasks without any
            // search.
            hero.target = slime.gameObject;
            hero.gameObject.AddComponent<BehaviorDesigner.Runtime.BehaviorTree>().SetTasks(new BTFightReady(), new BTwaitTimeToFight());
            game.Frames(20);
            // The slime is to the left, so the sprite's x scale becomes -1 as the hero faces it.
            Assert.Equal(-1f, hero.transform.Find("Body/Sprite").localScale.x);
            // After 20 frames, the state is still patrol. The switch to combat must come within
            // the next 20 frames, after the task's wait.
            Assert.Equal("HeroPatrolState", State(hero));
            Assert.True(game.Until(() => State(hero) == "HeroCombatState", 20));
            Assert.Empty(game.GameErrors);
        }

        [Fact]
        public void TheHealTaskGetsAKnockedOutHeroUpOnceItsHealthIsFull()
        {
            using var game = new Game().Start();
            game.Frames(5);
            var hero = FirstHero();
            hero.fsm.enabled = false;
            // The hero is marked down with 50 hp. The first 60 frames show the heal task keeps it
            // down while health is below full.
            hero.heroUnit.isDead = true;
            hero.heroUnit.hp = 50f;
            hero.gameObject.AddComponent<BehaviorDesigner.Runtime.BehaviorTree>().SetTasks(new BTHeal());
            game.Frames(60);
            Assert.True(hero.heroUnit.isDead);
            // Health is set to the full-health stat by hand, and the task then gets the hero up
            // within 60 frames.
            hero.heroUnit.hp = hero.heroUnit.GetStat(Strings.StringTable.StringAt761());
            Assert.True(game.Until(() => !hero.heroUnit.isDead, 60));
            Assert.Equal("HeroPatrolState", State(hero));
            Assert.Empty(game.GameErrors);
        }

        // ---- the rules underneath ----

        [Fact]
        public void AnExhaustedHeroWithoutAHouseStaysOutSleepily()
        {
            using var game = new Game().Start();
            game.Frames(5);
            var hero = FirstHero();
            // Evicting the hero leaves it without a house, so nothing can rest it.
            House().EvictHeroResident(hero.heroUnit);
            hero.heroUnit.stamina = 1f;
            game.Frames(60);
            // Stamina runs from 1 down to exactly 0 within 60 frames. The hero keeps patrolling
            // and shows an emoji.
            Assert.Equal(0f, hero.heroUnit.stamina);
            Assert.Equal("HeroPatrolState", State(hero));
            Assert.NotNull(hero.emoji);
        }

        [Fact]
        public void ExperienceStopsAtTheBarWithoutAHouseOrAtTheHousesLevelCap()
        {
            using var game = new Game().Start();
            game.Frames(5);
            var capped = FirstHero();
            while (capped.heroUnit.level < House().buildingUnit.MaxHeroLevel) capped.LevelUp();
            // Gaining twice MaxStack would be two full bars. Still, the level stays at the cap and
            // experience stops at exactly one bar, MaxStack.
            capped.GainExperience(capped.heroUnit.MaxStack * 2);
            Assert.Equal(House().buildingUnit.MaxHeroLevel, capped.heroUnit.level);
            Assert.Equal(capped.heroUnit.MaxStack, capped.heroUnit.exp);
            var homeless = Summon(300f, false, "2");
            // A hero without a house gets the same two bars, stays at level 1 and also stops at
            // MaxStack.
            homeless.GainExperience(homeless.heroUnit.MaxStack * 2);
            Assert.Equal(1, homeless.heroUnit.level);
            Assert.Equal(homeless.heroUnit.MaxStack, homeless.heroUnit.exp);
        }

        [Fact]
        public void AFullHouseAndAnAltarWithoutARiteTurnADroppedHeroAway()
        {
            using var game = new Game().Start();
            game.Frames(5);
            var house = House();
            // The starting hero already lives in this house. Assigning one more hero makes it
            // full, so the next hero dropped there is refused.
            Town.AssignResidentChecked(Summon(-500f, false, "2").gameObject, house.gameObject);
            var hero = Summon(-300f, true);
            game.Frames(2);
            game.Input.Drag(hero.name, house.name);
            // The refused hero keeps waiting for a house and is not added to the residents.
            Assert.True(hero.heroUnit.isWaitToRegister);
            Assert.DoesNotContain(hero.heroUnit.guid, house.buildingUnit.residents);
            game.Frames(30);
            // The altar is left at its start values, so it does not take the hero either.
            game.Input.Drag(hero.name, "Altar");
            Assert.False(hero.heroUnit.isInAltar);
            Assert.Null(Town.altar.GetComponent<AltarController>().hero1);
            Assert.Empty(game.GameErrors);
        }

        [Fact]
        public void AKnockedOutHeroOrOneAsleepInItsHouseCannotBeGrabbed()
        {
            using var game = new Game().Start();
            game.Frames(5);
            var hero = FirstHero();
            while (!hero.heroUnit.isDead) hero.ReceiveDamage(1000f);
            game.Frames(5);
            Vector3 lying = hero.transform.position;
            // A knocked-out hero does not get grabbed: isGrab stays false, it stays where it lies
            // within 1 unit, and it stays in KnockedOutState.
            game.Input.Drag(hero.name, "Altar");
            Assert.False(hero.isGrab);
            Assert.Equal(lying.x, hero.transform.position.x, 1f);
            Assert.Equal("KnockedOutState", State(hero));
            // The hero is revived by hand and put to sleep inside its house through EnterHouse,
            // without waiting any frames.
            hero.heroUnit.isDead = false;
            hero.heroUnit.stamina = 0f;
            hero.fsm.ChangeState(NpcBehavior.sleep);
            hero.EnterHouse();
            Vector3 asleep = hero.transform.position;
            game.Input.Drag(hero.name, "Altar");
            Assert.Equal(asleep.x, hero.transform.position.x, 1f);         // not carried off to the altar
            Assert.True(hero.heroUnit.isInHouse);
        }

        [Fact]
        public void AHeroicSpiritFadesAwayWithoutATombWhenItsTimeRunsOut()
        {
            using var game = new Game().Start();
            game.Frames(5);
            var hero = FirstHero();
            hero.heroUnit.isHeroicSpirit = true;
            // With half a unit of heroic-spirit time, the hero is still there after 10 frames and
            // gone after 15 more.
            hero.heroUnit.heroicSpirit_time = 0.5f;
            game.Frames(10);
            Assert.False(hero == null);
            game.Frames(15);
            Assert.True(hero == null);
            Assert.Empty(Town.heros);
            // No tomb is left behind, unlike the burial from the info panel.
            Assert.Empty(Town.tombs);
        }

        [Fact]
        public void AnEggIsOfTheKindThatItsParentsGenesMake()
        {
            using var game = new Game().Start();
            game.Frames(5);
            // Each call spawns one egg at the origin from two gene strings, with the same other
            // arguments each time, and returns the egg's id. That id shows which kind the genes
            // make.
            string Kind(string genes1, string genes2) =>
                FriendshipMng.Instance.SpawnEggWithParents(genes1, genes2, "brave", "brave", Vector3.zero, 10f, 10f, false, false).GetComponent<EggManager>().eggUnit.id;
            Assert.Equal("BaseMonsterEggIcs", Kind("a", "a"));
            Assert.Equal("BaseMonsterEggDark", Kind("a", "bc"));
            Assert.Equal("BaseMonsterEggLegend", Kind("ab", "ce"));
            Assert.Equal("BaseMonsterEggNikEgg", Kind("abc", "d"));
            // The four calls above leave four eggs in Town.eggs.
            Assert.Equal(4, Town.eggs.Count);
        }
    }
}
