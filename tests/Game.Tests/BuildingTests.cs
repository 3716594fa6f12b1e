using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Game.Tests
{
    public class BuildingTests
    {
        readonly ITestOutputHelper o;
        public BuildingTests(ITestOutputHelper o) { this.o = o; }

        [Fact]
        public void Probe()
        {
            using var game = new Game().Start();
            game.Frames(60);
            var altar = TownMng.Instance.altar.GetComponent<AltarController>();
            o.WriteLine("tut " + TutorialManager.Instance.isTutorialActive + " " + TutorialManager.Instance.currentStep);
            var pc = UnityEngine.Object.FindObjectOfType<PlayerController>();
            o.WriteLine("pc " + pc + " altar pos " + altar.transform.position + " screen " + Camera.main.WorldToScreenPoint(altar.transform.position));
            int n = game.Logs.Count;
            game.Input.Click("Altar");
            game.Frames(5);
            o.WriteLine("mouse world " + pc.mousePosition + " count " + altar.TutorialAltarClickCount);
            foreach (var l in game.Logs.Skip(n)) o.WriteLine(l.Split('\n')[0]);
            foreach (var l in game.GameErrors) o.WriteLine("ERR " + string.Join("\n", l.Split('\n').Take(6)));
        }
    }
}
