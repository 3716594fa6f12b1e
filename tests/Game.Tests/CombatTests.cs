/*
 * Tests hero and monster combat, the magic towers' spells and the buffs by running a real game
 * frame by frame and sending it simulated clicks. Each test starts a fresh game through
 * Fight.NewGame and places heroes, monsters or towers with the Fight helpers. It then either
 * advances a fixed number of frames or polls a condition with Until, which gives up after a frame
 * budget. Assertions read state from singletons such as TownMng, DPSManager and UIController, and
 * several tests also check that the game logged no errors. Disposing the game with using ends each
 * test; the save-and-load test passes its first game to Relaunch.Again instead.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // What the combat tests share: a new game past the tutorial, its first hero, monsters placed in the town, the magic
    // tower built as the decoration placement builds it.
    static class Fight
    {
        /// <summary>
        /// Runs five frames after StartPastTutorial, so each test begins with the scene already
        /// updating rather than on the frame it was built.
        /// </summary>
        public static Game NewGame()
        {
            var game = new Game().StartPastTutorial();
            game.Frames(5);
            return game;
        }

        /// <summary>
        /// Reads TownMng.Instance.heros[0] again on every access, so after a spawn or relaunch it
        /// gives the current first hero, not a cached one.
        /// </summary>
        public static HeroManager Hero => TownMng.Instance.heros[0].GetComponent<HeroManager>();

        /// <summary>
        /// Spawns the monster by id and moves it to x at height 5. A positive hp sets both hp and
        /// maxHp, so Monster("Slime", 700f, 1000f) starts at 1000/1000. The default 0 keeps the
        /// spawned values.
        /// </summary>
        public static MonsterManager Monster(string id, float x, float hp = 0f)
        {
            var m = TownMng.Instance.SpawnMonster(id, "0").GetComponent<MonsterManager>();
            m.transform.position = new Vector3(x, 5f, 0f);
            if (hp > 0f) m.monsterUnit.hp = m.monsterUnit.maxHp = hp;
            return m;
        }

        /// <summary>
        /// Instantiates the tower prefab under the scene's decorate node and gives it default data
        /// for its id, marked as built. It loads that data, places it on the ground at x, and sets
        /// cd_current to 0 so the tower begins with no cooldown left.
        /// </summary>
        public static DecorateMagicTower Tower(float x, int id = 20040)
        {
            var go = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Prefabs/Decorate/" + id), MainController.Instance.GameScene.transform.Find("decorate"));
            var data = new DecorateData();
            data.InitializeDefault(id);
            data.is_build = true;
            var tower = go.GetComponent<DecorateMagicTower>();
            tower.LoadData(data, true);
            tower.PlaceBuilding(new Vector3(x, 0f, 0f));
            tower.data.cd_current = 0f;
            return tower;
        }

        /// <summary>
        /// Collects the floating damage numbers currently in the scene; tests compare their text
        /// with the hp a monster lost.
        /// </summary>
        public static DamageWord[] Numbers() => UnityEngine.Object.FindObjectsOfType<DamageWord>();
    }

    public class CombatTests
    {
        [Fact]
        public void AHeroHittingAMonsterShowsTheDamageAndTheDpsPanelCountsIt()
        {
            using var game = Fight.NewGame();
            var hero = Fight.Hero;
            var monster = Fight.Monster("Slime", hero.transform.position.x + 60f);
            float hp = monster.monsterUnit.hp;
            // Polls for up to 300 frames while the hero walks to the monster 60 units away and
            // lands a hit.
            Assert.True(game.Until(() => monster.monsterUnit.hp < hp, 300));
            // The loss is floored to match the shown number: a drop of 12.7 hp must appear as
            // "12".
            int damage = Mathf.FloorToInt(hp - monster.monsterUnit.hp);
            Assert.Contains(Fight.Numbers(), w => w.textMeshPro.text == damage.ToString());
            // The check is at least, not equal, because the running total counts every hit
            // recorded so far, not only this one.
            Assert.True(DPSManager.Instance.GetTotalDamage() >= damage);
            // These 35 frames let the DPS panel refresh before its total text is compared with the
            // manager's total, formatted with the string table's format.
            game.Frames(35);
            var panel = UnityEngine.Object.FindObjectOfType<DPSDisplay>();
            Assert.Equal(string.Format(Strings.StringTable.iis(), DPSManager.Instance.GetTotalDamage()), panel.text_total_damage.text);
            Assert.Empty(game.GameErrors);
        }

        [Fact]
        public void TheDpsChartShowsTheLatestSeconds()
        {
            using var game = Fight.NewGame();
            var hero = Fight.Hero;
            // With 1e6 hp the monster survives the whole run, so the hero keeps dealing damage and
            // every second has a nonzero sample.
            Fight.Monster("Slime", hero.transform.position.x + 60f, 1e6f);
            // Converts 40 seconds into frames, which is 2400 frames at a 1/60 s step.
            game.Frames((int)(40 / UnityEngine.Host.Player.DeltaTime));     // more seconds than the chart has bars
            var chart = UnityEngine.Object.FindObjectOfType<DPSDisplay>().chartContainer;
            // Takes the last 30 history values and the chart's child bar heights (the container's
            // own RectTransform is excluded). Each bar must equal its value divided by the
            // window's maximum, times the chart height: with a maximum of 50 and a value of 25 on
            // a 200-high chart, that bar is 100. Requiring more than 30 values proves the history
            // has outgrown the bars.
            bool ShowsTheLatest()
            {
                float[] history = DPSManager.Instance.GetRecordHistory();
                float[] latest = history.Skip(history.Length - 30).ToArray();
                float[] bars = chart.GetComponentsInChildren<RectTransform>().Where(b => b != chart).Select(b => b.sizeDelta.y).ToArray();
                return history.Length > 30 && bars.SequenceEqual(latest.Select(v => v / latest.Max() * chart.rect.height));
            }
            // Polls for up to 30 frames rather than testing once, since the chart and the history
            // may update on different frames.
            Assert.True(game.Until(ShowsTheLatest, 30));
        }

        [Fact]
        public void ARangedHeroShootsItsBulletsAtAMonsterFromAfarAndTheDamageShows()
        {
            using var game = Fight.NewGame();
            game.Input.Click("monsterTab");
            game.Input.Click("toggle_auto");    // auto mode with no monster slotted: no other monster comes into its line of fire
            // Hero type "1" is spawned 400 units to the right of the first hero, so the monster
            // placed 100 units beyond it is far from the first hero.
            var hero = TownMng.Instance.SpawnHero("1", Fight.Hero.transform.position + new Vector3(400f, 0f, 0f), "0", false, false).GetComponent<HeroManager>();
            game.Frames(2);
            // With 1000 hp the monster outlives the few hits this test waits for.
            var monster = Fight.Monster("Slime", hero.transform.position.x + 100f, 1000f);
            var bullets = MainController.Instance.GameScene.transform.Find("BulletContainer");
            Assert.True(game.Until(() => bullets.GetComponentsInChildren<WeaponCol>().Any(b => b.heroObj == hero.gameObject && b.isBulletStart), 150));    // its attack clip's event
            Assert.True(game.Until(() => monster.monsterUnit.hp < 1000f, 60));
            int damage = Mathf.FloorToInt(1000f - monster.monsterUnit.hp);
            // Each hit shows its own floored number, so their sum can trail the floored total
            // loss: hits of 10.6 and 10.6 show 10 + 10 = 20 against floor(21.2) = 21. The range
            // allows a difference of one.
            Assert.InRange(Fight.Numbers().Sum(w => int.Parse(w.textMeshPro.text)), damage - 1, damage + 1);    // a number per hit
            // More than 50 units between them shows the damage came from range, not from contact.
            Assert.True(Mathf.Abs(monster.transform.position.x - hero.transform.position.x) > 50f);
            Assert.Empty(game.GameErrors);
        }

        // A ranged hero's bullet bursts on its target; the burst hits each monster in it once, though a monster has two
        // colliders (its hit box and its body).
        [Fact]
        public void ARangedHerosBurstHitsEachMonsterInItOnce()
        {
            using var game = Fight.NewGame();
            game.Input.Click("monsterTab");
            game.Input.Click("toggle_auto");
            var hero = TownMng.Instance.SpawnHero("1", Fight.Hero.transform.position + new Vector3(400f, 0f, 0f), "0", false, false).GetComponent<HeroManager>();
            game.Frames(2);
            hero.heroUnit.AddCappedModifier("EVA", -1f, BuffSource.SpecialAbility, "test");   // no critical hits
            // The two monsters stand 15 units apart so a single burst covers both, and 1e6 hp
            // keeps both alive for the 300 frames.
            var monsters = new[] { Fight.Monster("Slime", hero.transform.position.x + 100f, 1e6f), Fight.Monster("Slime", hero.transform.position.x + 115f, 1e6f) };
            var hits = new System.Collections.Generic.List<float>();
            float[] hp = monsters.Select(m => m.monsterUnit.hp).ToArray();
            // Samples both monsters every frame and records each drop in hp as one hit. If one
            // burst hit a monster through both of its colliders in the same frame, the drop would
            // be doubled (24 instead of 12) and would show up as a second distinct value.
            for (int f = 0; f < 300; f++)
            {
                game.Frames(1);
                for (int i = 0; i < 2; i++)
                {
                    if (monsters[i].monsterUnit.hp < hp[i]) hits.Add(hp[i] - monsters[i].monsterUnit.hp);
                    hp[i] = monsters[i].monsterUnit.hp;
                }
            }
            // At least three hits ensures the single-value check below compares several hits
            // rather than one.
            Assert.True(hits.Count >= 3);
            Assert.Single(hits.Distinct());                                 // a hit's damage, once each
        }

        [Fact]
        public void AShieldHeroShieldsTheHeroBesideItWhileAMonsterIsNear()
        {
            using var game = Fight.NewGame();
            var ally = Fight.Hero;
            // Hero type "7" stands 30 units from the first hero, which is the ally this test
            // expects to receive the shield.
            TownMng.Instance.SpawnHero("7", ally.transform.position + new Vector3(30f, 0f, 0f), "0", false, false);
            game.Frames(2);
            Fight.Monster("Slime", ally.transform.position.x + 200f, 1e6f);
            // Allows up to 600 frames for the monster, 200 units away, to come near and the shield
            // to be cast.
            Assert.True(game.Until(() => ally.heroUnit.IsBuffActive("shield"), 600));
            Assert.Empty(game.GameErrors);
        }

        [Fact]
        public void ACriticalHitDoublesTheDamageAndShowsTheCriticalNumber()
        {
            using var game = Fight.NewGame();
            var hero = Fight.Hero;
            var monster = Fight.Monster("Slime", 700f, 1000f);
            // Raising EVA to 100 makes the hit critical; AttackMonster then hits directly, with no
            // frames in between.
            hero.heroUnit.AddCappedModifier("EVA", 100f, BuffSource.SpecialAbility, "test");
            float attack = hero.heroUnit.ComputeScaledStat("attack");
            hero.AttackMonster(monster.gameObject);
            // The hp is checked to three decimals: with an attack of 15 the monster falls from
            // 1000 to 970.
            Assert.Equal(1000f - 2f * attack, monster.monsterUnit.hp, 3);
            // Exactly one number must show the floored doubled damage, and its active background
            // marks it as the critical style.
            var number = Assert.Single(Fight.Numbers(), w => w.textMeshPro.text == Mathf.FloorToInt(2f * attack).ToString());
            Assert.True(number.bgObject.activeSelf);
        }

        [Fact]
        public void AHeroDodgesOnlyWhenItsEvasionWins()
        {
            using var game = Fight.NewGame();
            var hero = Fight.Hero;
            var monster = Fight.Monster("Slime", 700f);
            float hp = hero.heroUnit.hp;
            hero.heroUnit.AddCappedModifier("EVA", 100f, BuffSource.SpecialAbility, "test");
            // A one-off attack with EVA at 100: the hero's hp must not change.
            monster.AttackTarget(hero.gameObject, 1f);
            Assert.Equal(hp, hero.heroUnit.hp);
            // Removing the test's modifier first leaves the -1 as the only modifier this test has
            // added.
            hero.heroUnit.RemoveModifiersBySource("EVA", BuffSource.SpecialAbility, "test");
            hero.heroUnit.AddCappedModifier("EVA", -1f, BuffSource.SpecialAbility, "test");
            monster.AttackTarget(hero.gameObject, 1f);
            // The hit now lands in full: the hero loses exactly the monster's scaled attack.
            Assert.Equal(hp - monster.monsterUnit.ComputeScaledStat("attack"), hero.heroUnit.hp, 3);
        }

        [Fact]
        public void AShieldTakesTheDamageUntilItBreaks()
        {
            using var game = Fight.NewGame();
            var hero = Fight.Hero;
            hero.heroUnit.AddCappedModifier("EVA", -1f, BuffSource.SpecialAbility, "test");
            // A level 1 magic shield with no source or target objects, as in the other shield
            // tests.
            hero.buffManager.AddBuff(Buff.CreateBuff("shield", "magic", null, null, 1, null));
            float hp = hero.heroUnit.hp;
            hero.ReceiveDamage(30f);
            Assert.Equal(hp, hero.heroUnit.hp);
            hero.ReceiveDamage(30f);
            // The first 30 is fully absorbed and the second costs 10 hp, so this shield held 50 in
            // total before it broke.
            Assert.Equal(hp - 10f, hero.heroUnit.hp, 3);
            Assert.False(hero.heroUnit.IsBuffActive("shield"));

            var monster = Fight.Monster("Slime", 700f, 1000f);
            monster.buffManager.AddBuff(Buff.CreateBuff("shield", "magic", null, null, 1, null));
            // The shielded monster loses no hp, yet the number "30" is still shown for the hit.
            monster.TakeDamage(30f);
            Assert.Equal(1000f, monster.monsterUnit.hp);
            Assert.Contains(Fight.Numbers(), w => w.textMeshPro.text == "30");
        }

        [Fact]
        public void DamageNumbersFollowTheSetting()
        {
            using var game = Fight.NewGame();
            var monster = Fight.Monster("Slime", 700f, 1000f);
            // With the damage words setting off, the 7 damage still applies (1000 to 993) but no
            // number appears.
            UIController.Instance.pnSetting.GetComponent<PnSetting>().settingData.damageWords = false;
            monster.TakeDamage(7f);
            Assert.Equal(993f, monster.monsterUnit.hp);
            Assert.Empty(Fight.Numbers());
        }

        [Fact]
        public void TheDpsIsSampledEachIntervalAndTheResetButtonClearsIt()
        {
            using var game = Fight.NewGame();
            var dps = DPSManager.Instance;
            // Frames pass before the damage is added so that it lands within a sampling interval
            // rather than on its boundary.
            game.Frames(35);
            dps.AddDamage(60f);
            // Each 31-frame wait covers one sampling interval. The 60 added during the first
            // interval is that interval's sample, the next interval with no damage reads 0, and
            // the total keeps 60 throughout.
            game.Frames(31);
            Assert.Equal(60f, dps.FetchLastDps());
            Assert.Equal(60f, dps.GetTotalDamage());
            game.Frames(31);
            Assert.Equal(0f, dps.FetchLastDps());
            // The reset button must clear both the total and the whole record history.
            game.Input.Click("btn_reset_stats");
            Assert.Equal(0f, dps.GetTotalDamage());
            Assert.Empty(dps.GetRecordHistory());
        }
    }

    public class MagicTests
    {
        // Each tower of the data casts its own spell from its ready crystal where the player clicks next: the attack
        // spells hurt the monster where they land, the blessings give their buff to the hero they are cast on.
        [Theory]
        [InlineData(20040, "stone")]
        [InlineData(20041, "ice_storm")]
        [InlineData(20042, "fire_wall")]
        [InlineData(20043, "wind")]
        [InlineData(20044, "shield")]
        [InlineData(20045, "rage")]
        public void EachTowerCastsItsSpellAndItTakesEffect(int id, string spell)
        {
            using var game = Fight.NewGame();
            var hero = Fight.Hero;
            var monster = Fight.Monster("Slime", 330f, 1000f);
            // Shield and rage are cast on the hero; every other spell is cast on the monster at x
            // 330.
            bool blessing = spell == "shield" || spell == "rage";
            var target = blessing ? hero.gameObject : monster.gameObject;
            // The tower stands 30 units to the left of its target.
            var tower = Fight.Tower(target.transform.position.x - 30f, id);
            game.Frames(2);
            // The tower's ready crystal is found by the instantiated prefab's name plus its
            // magic_gobj child.
            game.Input.Click(id + "(Clone)/magic_gobj");
            var magic = UIController.Instance.UIMagic.GetComponent<UIMagic>();
            Assert.True(magic.is_cast_ready);
            Assert.Equal(spell, magic.current_magic);
            // Clicking the target casts the spell: readiness is used up, the town's magic use
            // count goes to 1, and the cooldown becomes 50 (compared with zero decimals).
            game.Input.Click(target.name);
            Assert.False(magic.is_cast_ready);
            Assert.Equal(1, TownMng.Instance.townData.AccumulatedMagicUse);
            Assert.Equal(50f, tower.data.cd_current, 0);
            // Blessings are given 30 frames to take effect; attack spells get 120 frames to travel
            // and hurt the monster.
            Assert.True(blessing ? game.Until(() => hero.heroUnit.IsBuffActive(spell), 30) : game.Until(() => monster.monsterUnit.hp < 1000f, 120));
            // The crystal stays hidden after the cast while the tower recharges.
            Assert.False(tower.magic_gobj.activeSelf);
            Assert.Empty(game.GameErrors);
        }

        [Fact]
        public void ATowerLevelledUpRechargesInItsNewLevelsTime()
        {
            using var game = Fight.NewGame();
            var hero = Fight.Hero;
            var tower = Fight.Tower(hero.transform.position.x - 30f, 20044);
            tower.data.lv = 2;                                              // as its menu's level-up does
            game.Frames(2);
            game.Input.Click("20044(Clone)/magic_gobj");
            game.Input.Click(hero.name);
            Assert.Equal(40f, tower.data.cd_current, 0);                    // level 1 takes 50 s
        }

        [Fact]
        public void AMonsterTheFireWallKillsDiesLikeAnyOther()
        {
            using var game = Fight.NewGame();
            // With 1 hp any fire wall hit kills the monster.
            var monster = Fight.Monster("Slime", 330f, 1f);
            Fight.Tower(monster.transform.position.x - 30f, 20042);
            game.Frames(2);
            game.Input.Click("20042(Clone)/magic_gobj");
            game.Input.Click(monster.name);
            // monster == null uses Unity's overloaded equality, which becomes true once the object
            // has been destroyed.
            Assert.True(game.Until(() => monster == null, 600));            // its death clip ends: loot, then gone
            Assert.Empty(game.GameErrors);
        }

        [Fact]
        public void EachStoneOfTheIceStormHitsAMonsterOnce()
        {
            using var game = Fight.NewGame();
            var monster = Fight.Monster("Slime", 330f, 1000f);
            // The tower at 300 is 30 units to the left of the monster at 330, as in the theory
            // test.
            Fight.Tower(300f, 20041);
            game.Frames(2);
            game.Input.Click("20041(Clone)/magic_gobj");
            game.Input.Click(monster.name);
            // The storm object only exists after the cast, so it is looked up after the click.
            var storm = UnityEngine.Object.FindObjectOfType<IceStormMagicFeild>();
            float stone = storm.magic_unit.base_damage, hp = monster.monsterUnit.hp;
            var hits = new System.Collections.Generic.List<float>();
            // Samples every frame for 150 frames. Each drop must equal one stone's base damage, so
            // two stones hitting in the same frame, or one stone hitting twice, would both fail.
            for (int i = 0; i < 150; i++)
            {
                game.Frames(1);
                if (monster.monsterUnit.hp < hp) hits.Add(hp - monster.monsterUnit.hp);
                hp = monster.monsterUnit.hp;
            }
            Assert.NotEmpty(hits);
            Assert.All(hits, hit => Assert.Equal(stone, hit));               // a stone's damage, once
        }

        [Fact]
        public void TheFireWallThrowsTheMonstersAwayFromItOnEachSide()
        {
            using var game = Fight.NewGame();
            // The monsters stand at 290, 330 and 370, so the wall cast on the middle one has a
            // monster on each side.
            var left = Fight.Monster("Slime", 290f, 1000f);
            Fight.Monster("Slime", 330f, 1000f);
            var right = Fight.Monster("Slime", 370f, 1000f);
            Fight.Tower(300f, 20042);
            game.Frames(2);
            game.Input.Click("20042(Clone)/magic_gobj");
            game.Input.Click("Slime(Clone)#2");                            // cast on the middle one
            Assert.True(game.Until(() => left.monsterUnit.hp < 1000f && right.monsterUnit.hp < 1000f, 120));
            // The left monster is pushed toward negative x and the right one toward positive x,
            // away from the wall.
            Assert.True(left.knockbackVelocity.x < 0f);
            Assert.True(right.knockbackVelocity.x > 0f);
        }
    }

    public class BuffTests
    {
        [Fact]
        public void AMonsterAttackSlowsTheHeroUntilTheSlowRunsOut()
        {
            using var game = Fight.NewGame();
            var hero = Fight.Hero;
            var monster = Fight.Monster("Slime", hero.transform.position.x + 60f, 1000f);
            // A buff chance of 1 makes every monster hit apply the slow.
            monster.monsterUnit.buff_chance = 1f;
            Assert.True(game.Until(() => hero.heroUnit.IsBuffActive("slow"), 300));
            Assert.True(hero.heroUnit.SumModifiers("speedMove") < 0f);
            // Setting the chance to 0 stops new hits from renewing the slow, so it can run out.
            monster.monsterUnit.buff_chance = 0f;
            Assert.True(game.Until(() => !hero.heroUnit.IsBuffActive("slow"), 200));
            // Once the slow has expired, its speedMove modifier must be fully removed, leaving the
            // sum at 0.
            Assert.Equal(0f, hero.heroUnit.SumModifiers("speedMove"));
        }

        [Fact]
        public void AHeroAbilityPutsItsBuffOnTheMonsterItHits()
        {
            using var game = Fight.NewGame();
            var hero = Fight.Hero;
            var monster = Fight.Monster("Slime", 800f, 100000f);
            game.Frames(1);
            hero.AddAbility(new SpecialAbility("burn", 100f, 1));
            // The ability's buff must be active right after the direct attack, with no frames in
            // between.
            hero.AttackMonster(monster.gameObject);
            Assert.True(monster.monsterUnit.IsBuffActive("burn"));
        }

        [Fact]
        public void AHitTheShieldTakesWholeThrowsTheHeroBackAQuarterAsFar()
        {
            using var game = Fight.NewGame();
            var hero = Fight.Hero;
            Vector3 from = hero.transform.position + Vector3.right * 10f;
            // The hit comes from 10 units to the right; the resulting knockback is the baseline
            // without a shield.
            hero.ReceiveDamage(1f, 2f, 0f, from);
            float full = hero.knockbackVelocity.x;
            hero.buffManager.AddBuff(Buff.CreateBuff("shield", "magic", null, hero.gameObject, 1, hero.gameObject));
            hero.ReceiveDamage(1f, 2f, 0f, from);
            // With a shield the knockback is a quarter of the baseline: a baseline of -8 becomes
            // -2, checked to two decimals.
            Assert.Equal(full / 4f, hero.knockbackVelocity.x, 2);
        }

        [Theory]
        [InlineData("slow", "monster", true)]
        [InlineData("stun", "monster", true)]
        [InlineData("burn", "hero", false)]
        [InlineData("poison", "hero", false)]
        [InlineData("fear", "hero", false)]
        [InlineData("love", "hero", false)]
        [InlineData("frozen", "hero", false)]
        [InlineData("shield", "magic", true)]
        [InlineData("rage", "magic", true)]
        public void EachBuffTakesEffectThenExpires(string type, string context, bool onHero)
        {
            using var game = Fight.NewGame();
            var hero = Fight.Hero;
            var monster = Fight.Monster("Slime", 800f, 100000f);
            // onHero selects which unit carries the buff; the monster's hp is recorded in both
            // cases because burn and poison are judged by the monster's loss.
            MemberUnit unit = onHero ? hero.heroUnit : monster.monsterUnit;
            CreatureManager target = onHero ? hero : monster;
            float hp = monster.monsterUnit.hp;
            game.Frames(1);
            // The buff targets the chosen creature and has the hero as its source.
            target.buffManager.AddBuff(Buff.CreateBuff(type, context, null, target.gameObject, 1, hero.gameObject));
            game.Frames(35);
            Assert.True(unit.IsBuffActive(type));
            Assert.True(Works(type, unit, monster, hp));
            // Up to 900 frames for the buff to expire. Then a new hp baseline and 35 more frames
            // must show that the effect has stopped.
            Assert.True(game.Until(() => !unit.IsBuffActive(type), 900));
            hp = monster.monsterUnit.hp;
            game.Frames(35);
            Assert.False(Works(type, unit, monster, hp));
            Assert.Empty(game.GameErrors);
        }

        /// <summary>
        /// Decides whether a buff's effect is visible. Slow needs any negative speedMove, while
        /// stun and frozen need at least -1, for example -0.3 passes for slow but not for stun.
        /// Burn and poison need the monster's hp to have dropped since the given baseline. Shield
        /// needs a 10 hit to be fully absorbed. Any type not listed returns false.
        /// </summary>
        static bool Works(string type, MemberUnit unit, MonsterManager monster, float hp) => type switch
        {
            "slow" => unit.SumModifiers("speedMove") < 0f,
            "stun" or "frozen" => unit.SumModifiers("speedMove") <= -1f,
            "burn" or "poison" => monster.monsterUnit.hp < hp,
            "fear" => monster.fsm.currentState == monster.fsm.states[MonsterState.fear],
            "love" => monster.monsterUnit.isCharm,
            "shield" => unit.AbsorbDamage(10f) == 0f,
            "rage" => unit.SumModifiers("attack") > 0f,
            _ => false,
        };

        [Fact]
        public void ACoinMarkStaysUntilTheMonsterDiesAndThenDropsCoins()
        {
            using var game = Fight.NewGame();
            var monster = Fight.Monster("Slime", 800f);
            monster.buffManager.AddBuff(Buff.CreateBuff("coin_mark", "hero", null, monster.gameObject, 1, Fight.Hero.gameObject));
            // After 300 frames the mark must still be active, so it does not expire on a timer.
            game.Frames(300);
            Assert.True(monster.monsterUnit.IsBuffActive("coin_mark"));
            int items = TownMng.Instance.items.Count;
            // The assertions then require these 1000 damage to end the monster at its spawned hp:
            // the mark is gone and the town gains items.
            monster.TakeDamage(1000f);
            Assert.False(monster.monsterUnit.IsBuffActive("coin_mark"));
            Assert.True(TownMng.Instance.items.Count > items);
        }

        [Fact]
        public void BuffsSurviveASaveAndLoad()
        {
            var first = Fight.NewGame();
            var hero = Fight.Hero;
            hero.buffManager.AddBuff(Buff.CreateBuff("shield", "magic", null, null, 1, null));
            hero.buffManager.AddBuff(Buff.CreateBuff("slow", "monster", null, hero.gameObject, 1, null));
            // The hero is found again by guid, not by index, in the relaunched game.
            string guid = hero.heroUnit.guid;
            // The first game goes to Relaunch.Again, and the relaunched game is the one disposed
            // at the end.
            using var game = Relaunch.Again(first);
            game.Frames(5);
            var unit = TownMng.Instance.heros.Select(h => h.GetComponent<HeroManager>().heroUnit).Single(u => u.guid == guid);
            Assert.True(unit.IsBuffActive("shield"));
            Assert.True(unit.IsBuffActive("slow"));
            Assert.True(unit.SumModifiers("speedMove") < 0f);
            // A hit of 10 returning 0 shows the reloaded shield still absorbs the whole hit.
            Assert.Equal(0f, unit.AbsorbDamage(10f));
            Assert.Empty(game.GameErrors);
        }
    }
}
