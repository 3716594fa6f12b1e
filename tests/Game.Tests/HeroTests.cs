using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class HeroTests
    {
        static void W(string s) => Console.WriteLine("P " + s);
        static void Errs(Game game) { foreach (var e in game.GameErrors.Distinct().Take(6)) W("ERR " + e.Split('\n')[0]); }
        [Fact]
        public void ProbeDrag()
        {
            using var game = new Game().Start();
            game.Frames(30);
            var town = TownMng.Instance;
            var first = town.heros[0].GetComponent<HeroManager>();
            var b = town.buildings[0].GetComponent<BuildingController>();
            var go = town.SpawnHero("1", new Vector3(-500, 5, 0), first.heroUnit.quality, false, true);
            var h = go.GetComponent<HeroManager>();
            game.Frames(5);
            game.Input.Drag(go.name, b.name);
            W($"after drag {h.fsm.currentState} pos {h.transform.position} vel {h.GetComponent<Rigidbody>().velocity} bld {h.heroUnit.buildingGuid == b.buildingUnit.guid} wait {h.heroUnit.isWaitToRegister}");
            for (int i = 0; i < 10; i++) { game.Frames(15); W($"f{i} {h.fsm.currentState} pos {h.transform.position} vel {h.GetComponent<Rigidbody>().velocity}"); }
            town.CoinCount = 100000; town.GoldAmount = 1000;
            var altar = town.altar.GetComponent<AltarController>();
            game.Input.Click("Altar"); game.Frames(5);
            game.Input.Click("LevelUp_Button"); game.Frames(60);
            W($"altar lv {altar.altarUnit.level} rite {altar.altarUnit.IsRiteSelected} left {altar.altarUnit.HasRitesLeft()}");
            game.Input.Drag(go.name, "Altar");
            W($"altar {h.fsm.currentState} pos {h.transform.position} inAltar {h.heroUnit.isInAltar}");
            game.Frames(30);
            W($"altar {h.fsm.currentState} pos {h.transform.position} inAltar {h.heroUnit.isInAltar}");
            Errs(game);
        }
    
        [Fact]
        public void ProbeFight()
        {
            using var game = new Game().Start();
            game.Frames(30);
            var h = TownMng.Instance.heros[0].GetComponent<HeroManager>();
            var m = TownMng.Instance.SpawnMonster("Slime", "0");
            m.transform.position = h.transform.position + new Vector3(80, 20, 0);
            var mm = m.GetComponent<MonsterManager>();
            for (int i = 0; i < 20; i++) { game.Frames(15); W($"f{i} {h.fsm.currentState} hp {h.heroUnit.hp} coin {h.heroUnit.coin} dist {(m==null?0:Vector3.Distance(m.transform.position,h.transform.position))} exp {h.heroUnit.exp} lv {h.heroUnit.level} | mon hp {(m == null ? -1 : mm.monsterUnit.hp)} dead {(m == null ? true : mm.monsterUnit.isDead)}"); }
            Errs(game);
        }
    }
}
