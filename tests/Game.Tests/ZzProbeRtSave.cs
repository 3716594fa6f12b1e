using System.Linq;
using UnityEngine;
using Xunit;
namespace Game.Tests
{
    public class ZzProbeRtSave
    {
        [Fact]
        public void Probe()
        {
            using var game = new Game().Start();
            Application.logMessageReceived += (m, st, t) => { if (t == LogType.Exception || t == LogType.Error) System.Console.WriteLine("P " + m + "\n" + st); };
            game.Frames(10);
            TutorialTests.PickTutorialStep(game, TutorialStep.Completed);
            game.Input.Click("monsterTab");
            game.Frames(20);
            TownMng.Instance.town_level = 1;
            game.Frames(20);
            System.Console.WriteLine("P click");
            game.Input.Click("bar_Goblin");
            game.Frames(20);
        }
    }
}
