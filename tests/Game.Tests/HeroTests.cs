using System;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class HeroTests
    {
        static string P(Transform t) => t.parent == null ? t.name : P(t.parent) + "/" + t.name;
        [Fact]
        public void Dump()
        {
            using var game = new Game().Start();
            game.Frames(10);
            foreach (var h in UnityEngine.Object.FindObjectsOfType<HeroManager>()) Console.WriteLine("HERO " + P(h.transform) + " " + h.transform.position + " state=" + h.fsm?.currentState);
            foreach (var b in UnityEngine.Object.FindObjectsOfType<BuildingController>()) Console.WriteLine("BLD " + P(b.transform) + " " + b.transform.position);
            foreach (var e in game.GameErrors) Console.WriteLine("ERR " + e);
        }
    }
}
