using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class TownTests
    {
        [Fact]
        public void Explore()
        {
            using var game = new Game().Start();
            game.Frames(1);
            TutorialManager.Instance.GoToStep(TutorialStep.Completed);
            var town = TownMng.Instance;
            town.HotLevel = 2;
            town.AddHot(500);
            game.Frames(2);
            game.Input.Click("btn_boss_summon");
            for (int i = 0; i < 45; i++)
            {
                game.Frames(90);
                var h = town.heros[0].GetComponent<HeroManager>();
                var c = town.crystal;
                Console.WriteLine($"STATE t={Time.time:F1} mode {town.game_mode} remain {town.boss_time_remain:F1} lvl {town.HotLevel} crystal {(c != null ? c.transform.position + " hp " + c.GetComponent<DefenseEgg>().heroUnit?.hp : "none")} hero {h.transform.position} hp {h.heroUnit.hp} state {h.fsm?.currentState} monsters {town.monsters.Count(m => m != null)} L {town.defenseGenMonsterPos_l.gameObject.activeSelf} items {string.Join(",", town.items.Where(m => m != null).Select(m => m.GetComponent<ItemManager>().itemUnit?.itemID))} hot {town.HotPoints}/{town.StageTimeLimit} gem {town.Tier} bars {UIController.Instance.SceneUI.GetComponentsInChildren<pnCrystalHp>().Length}");
            }
            Console.WriteLine("ERRORS: " + string.Join("\n---\n", game.GameErrors.Distinct()));
        }
    }
}
