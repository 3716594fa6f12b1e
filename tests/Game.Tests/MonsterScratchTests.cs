using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
    public class MonsterScratchTests
    {
        readonly ITestOutputHelper o;
        public MonsterScratchTests(ITestOutputHelper o) { this.o = o; }

        Game Town()
        {
            var game = new Game();
            var seen = new System.Collections.Generic.HashSet<string>();
            Application.logMessageReceived += (m, st, t) => { if ((t == LogType.Exception || t == LogType.Error) && !m.Contains("32.dll") && !m.Contains("BarHeroManager") && seen.Add(m + st.Split('\n')[0])) o.WriteLine("EXC " + m + "\n" + string.Join("\n", st.Split('\n').Take(8))); };
            game.Start();
            game.Frames(5);
            TutorialTests.PickTutorialStep(game, TutorialStep.Completed);
            game.Frames(5);
            return game;
        }
        void Show(string tag, GameObject mm)
        {
            var m = mm.GetComponent<MonsterManager>();
            o.WriteLine($"  {tag} {mm.name} {mm.transform.position} grab {m.isGrab} gr {m.isGround} {m.afw?.currentState} hp {m.monsterUnit.hp} dead {m.monsterUnit.isDead} tgt {m.target} anim {m.AnimatorHelp?.drc()}");
        }

        [Fact]
        public void Thief()
        {
            using var game = Town();
            var b = TownMng.Instance.buildings[0].GetComponent<BuildingController>();
            game.Frames(300);
            o.WriteLine($"building {b.transform.position} tax {b.buildingUnit.tax} max {b.buildingUnit.TaxValue}");
            b.buildingUnit.tax = 10; long coin0 = TownMng.Instance.CoinCount;
            var t = TownMng.Instance.SpawnMonster("GoblinThief", "0");
            t.transform.position = new Vector3(0, 20, 0);
            for (int k = 0; k < 16; k++) { game.Frames(30); Show("k" + k, t); o.WriteLine($"   tax {b.buildingUnit.tax} coin {TownMng.Instance.CoinCount}"); }
        }

        [Fact]
        public void Minion()
        {
            using var game = Town();
            var hero = TownMng.Instance.heros[0].GetComponent<HeroManager>();
            hero.GetComponent<HeroAction>().SummonMinionAction();
            var mi = hero.minions[0];
            var m = TownMng.Instance.SpawnMonster("GreenSlime", "0");
            m.transform.position = hero.transform.position + new Vector3(80, 10, 0);
            for (int k = 0; k < 12; k++) { game.Frames(30); o.WriteLine($"t {Time.time:F1} minion {(mi == null ? "gone" : mi.transform.position + " " + mi.GetComponent<MinionManager>().currentState + " tgt " + mi.GetComponent<MinionManager>().target)} n {hero.minions.Count} hero {hero.transform.position} htgt {hero.target}"); if (m != null) Show("m", m); }
        }

        [Fact]
        public void Fox()
        {
            using var game = Town();
            var hero = TownMng.Instance.heros[0].GetComponent<HeroManager>();
            var m = TownMng.Instance.SpawnMonster("FoxMerchant", "0");
            m.transform.position = hero.transform.position + new Vector3(80, 10, 0);
            int items0 = TownMng.Instance.items.Count;
            for (int k = 0; k < 12; k++) { game.Frames(30); if (m != null) Show("m", m); o.WriteLine("items " + TownMng.Instance.items.Count); }
        }

        [Fact]
        public void Boss()
        {
            using var game = Town();
            var m = TownMng.Instance.SpawnMonster("BossFlower", "0");
            m.transform.position = new Vector3(300, 10, 0);
            game.Frames(2);
            var bars = UnityEngine.Object.FindObjectsOfType<BarBossHp>();
            o.WriteLine("bars " + bars.Length + " " + string.Join(",", bars.Select(b => b.name + " act " + b.gameObject.activeInHierarchy + " mon " + b.monster + " v " + b.slider.value + " parent " + b.transform.parent?.name)));
            m.GetComponent<MonsterManager>().TakeDamage(100, null);
            game.Frames(2);
            bars = UnityEngine.Object.FindObjectsOfType<BarBossHp>();
            o.WriteLine("bars " + bars.Length + " " + string.Join(",", bars.Select(b => b.name + " act " + b.gameObject.activeInHierarchy + " mon " + b.monster + " v " + b.slider.value + " pos " + b.transform.position)));
            for (int k = 0; k < 10; k++) { game.Frames(30); if (m != null) Show("m", m); }
        }

        [Fact]
        public void BT()
        {
            using var game = Town();
            var hero = TownMng.Instance.heros[0].GetComponent<HeroManager>();
            var m = TownMng.Instance.SpawnMonster("GreenSlime", "0");
            m.transform.position = hero.transform.position + new Vector3(150, 10, 0);
            var mm = m.GetComponent<MonsterManager>();
            game.Frames(10);
            mm.afw.enabled = false;
            mm.target = hero.gameObject;
            var tree = m.AddComponent<BehaviorDesigner.Runtime.BehaviorTree>();
            tree.SetTasks(new BTMonsterMoveAndAttack(), new BTMonsterMeleeAttack(), new BTMonsterWait());
            for (int k = 0; k < 30; k++) { game.Frames(5); Show("m", m); o.WriteLine($"   hero {hero.transform.position} hp {hero.heroUnit.hp} w {mm.weapon_col.enabled}"); }
        }

        [Fact]
        public void Grab()
        {
            using var game = Town();
            var m = TownMng.Instance.SpawnMonster("GreenSlime", "0");
            m.transform.position = new Vector3(300, 10, 0);
            game.Frames(30);
            Show("before", m);
            game.Input.Drag(m.name, "Altar");
            Show("released", m);
            o.WriteLine("  v " + m.GetComponent<Rigidbody>().velocity + " grab " + MainController.Instance.playerController.GrabGobj);
            for (int k = 0; k < 8; k++) { game.Frames(10); Show("k", m); }
        }

        [Fact]
        public void AllBT()
        {
            using var game = Town();
            var hero = TownMng.Instance.heros[0].GetComponent<HeroManager>();
            var b = TownMng.Instance.buildings[0].GetComponent<BuildingController>();
            b.buildingUnit.tax = 10;
            var cases = new (string id, Func<BehaviorDesigner.Runtime.Tasks.Task> t)[] {
                ("GreenSlime", () => new BTMonsterPatrol()), ("GreenSlime", () => new BTMonsterEscape()), ("GreenSlime", () => new BTMonsterFear()),
                ("GreenSlime", () => new BTMonsterGrab()), ("GreenSlime", () => new BTMonsterMagicAttack()), ("GreenSlime", () => new BTMonsterRangeAttack()),
                ("GreenSlime", () => new BTMonsterAdvance()), ("GoblinThief", () => new BTMonsterPatrol_theif()), ("GoblinThief", () => new BTMonsterStealFight()),
                ("BossFlower", () => new BTBossflowerPatrol()), ("BossFlower", () => new BTBossFlowerAttack()), ("BossVampire", () => new BTBossVampirePatrol()),
                ("BossVampire", () => new BTBossVampireAttack()), ("BossDragon", () => new BTBossDragonAttack()), ("GreenSlime", () => new BTMonsterWait()) };
            foreach (var (id, mk) in cases)
            {
                var m = TownMng.Instance.SpawnMonster(id, "0");
                m.transform.position = hero.transform.position + new Vector3(40, 10, 0);
                game.Frames(5);
                var mm = m.GetComponent<MonsterManager>();
                mm.afw.enabled = false;
                mm.target = id == "GoblinThief" && mk().GetType() == typeof(BTMonsterStealFight) ? b.gameObject : hero.gameObject;
                var task = mk();
                o.WriteLine("=== " + task.GetType().Name + " on " + id);
                var tree = m.AddComponent<BehaviorDesigner.Runtime.BehaviorTree>();
                tree.SetTasks(task);
                var p0 = m.transform.position; float hp0 = hero.heroUnit.hp;
                game.Frames(90);
                if (m != null) Show("after", m);
                o.WriteLine($"   moved {(m == null ? 0 : (m.transform.position - p0).x):F1} herohp {hp0}->{hero.heroUnit.hp} tax {b.buildingUnit.tax}");
                if (m != null) UnityEngine.Object.Destroy(m);
                game.Frames(1);
            }
        }

        [Fact]
        public void Melee()
        {
            using var game = Town();
            var hero = TownMng.Instance.heros[0].GetComponent<HeroManager>();
            var monster = TownMng.Instance.SpawnMonster("GreenSlime", "0").GetComponent<MonsterManager>();
            monster.transform.position = hero.transform.position + new Vector3(20, 0, 0);
            game.Frames(2);
            monster.monsterUnit.hp = monster.monsterUnit.maxHp = 1e6f;
            monster.target = hero.gameObject;
            monster.afw.SetState(MonsterState.fight);
            for (int f = 0; f < 100; f++) { game.Frames(3); var st = monster.afw.currentState; var ai = st as MonsterCombatAi; string s2 = ai == null ? "" : typeof(MonsterCombatAi).GetField("state", System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Instance).GetValue(ai).ToString(); o.WriteLine($"   {st} {s2} x {monster.transform.position.x:F1} hx {hero.transform.position.x:F1} {hero.fsm.currentState} house {hero.heroUnit.isInHouse} gr {hero.isGround} w {monster.weapon_col.enabled} anim {monster.AnimatorHelp.drc()} hhp {hero.heroUnit.hp} tgt {monster.target?.name} stay {((System.Collections.Generic.HashSet<GameObject>)typeof(MonsterWeaponCol).GetField("HaveStayColliderTarget", System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Instance).GetValue(monster.weapon_col.GetComponent<MonsterWeaponCol>())).Count} dodge {hero.heroUnit.ComputeScaledStatC(Strings.StringTable.CachedString3350())} wpos {monster.weapon_col.transform.position.x:F1}"); }
        }

        [Fact]
        public void Thief2()
        {
            using var game = Town();
            var building = TownMng.Instance.buildings[0].GetComponent<BuildingController>();
            building.buildingUnit.tax = 100;
            var thief = TownMng.Instance.SpawnMonster("GoblinThief", "0").GetComponent<MonsterTheif>();
            thief.transform.position = building.transform.position + new Vector3(30, 5, 0);
            game.Frames(2);
            thief.patrolTimer = thief.patrol_time;
            game.Frames(10);
            thief.transform.position = new Vector3(300, 5, 0);
            thief.TakeDamage(1000f);
            game.Frames(40);
            Show("dead", thief.gameObject);
            game.Input.Drag(thief.name, "Altar");
            for (int f = 0; f < 20; f++) { game.Frames(3); Show("t", thief.gameObject); o.WriteLine($"    items {string.Join(",", TownMng.Instance.items.Select(i => i.GetComponent<ItemManager>().itemUnit.itemID))} capsule {thief.GetComponent<CapsuleCollider>().enabled} v {thief.GetComponent<Rigidbody>().velocity}"); }
        }

        [Fact]
        public void Main()
        {
            using var game = Town();
            game.Input.Click("monsterTab");
            game.Input.Click("bar_GreenSlime");
            var bought = MainController.Instance.playerController.GrabGobj.GetComponent<MonsterManager>();
            game.Input.Click("Altar");
            game.Frames(150);
        }

        [Fact]
        public void Kill()
        {
            using var game = Town();
            var hero = TownMng.Instance.heros[0].GetComponent<HeroManager>();
            o.WriteLine("hero " + hero.transform.position + " coin " + hero.heroUnit.coin + " exp " + hero.heroUnit.exp + " hot " + TownMng.Instance.HotPoints);
            game.Input.Click("monsterTab");
            game.Frames(2);
            game.Input.Click("bar_GreenSlime");
            game.Frames(2);
            var m = MainController.Instance.playerController.GrabGobj;
            game.Input.Click(hero.gameObject.name);
            for (int k = 0; k < 20; k++)
            {
                for (int f = 0; f < 15; f++) { game.Frames(1); if (m != null) { var mm = m.GetComponent<MonsterManager>(); var st = mm.afw.currentState; var ai = st as MonsterCombatAi; string s2 = ai == null ? "" : typeof(MonsterCombatAi).GetField("state", System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Instance).GetValue(ai).ToString(); o.WriteLine($"   {st} {s2} x {m.transform.position.x:F1} hx {hero.transform.position.x:F1} w {mm.weapon_col.enabled} anim {mm.AnimatorHelp.drc()} hhp {hero.heroUnit.hp} mhp {mm.monsterUnit.hp} r {hero.GetComponent<CapsuleCollider>().radius}"); } }
                if (m == null) { o.WriteLine("gone"); break; }
                Show("k" + k, m);
                o.WriteLine($"  HERO {hero.transform.position} {hero.fsm.currentState} hp {hero.heroUnit.hp} coin {hero.heroUnit.coin} exp {hero.heroUnit.exp}");
            }
            o.WriteLine("kills " + string.Join(",", TownMng.Instance.townData.AccumulatedMonsterIdKilled.Select(kv => kv.Key + "=" + kv.Value)) + " items " + TownMng.Instance.items.Count + " hot " + TownMng.Instance.HotPoints + " coin " + hero.heroUnit.coin);
        }
    }
}
