/*
 * Checks the tiered formula library in two ways. A self-check component logs exactly fourteen
 * passes, and direct calls to the decay factor and the geometric sum are compared with values
 * worked by hand.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class BlessFormulaTests
    {
        [Fact]
        public void FormulaCheckPassesForEveryTier()
        {
            using var game = new Game();
            new GameObject("check").AddComponent<BlessFormulaTest>();
            game.Frames(1);
            Assert.Empty(game.Errors);
            Assert.Equal(14, game.Logs.Count(l => l.Contains("[PASS]")));
        }

        [Fact]
        public void DecaySlowsAtEachTierAndHalvesFrom500()
        {
            // Worked steps: up to level 20 each level multiplies by 0.9. Level 21 multiplies by 1
            // - 0.1/20 and level 201 by 1 - 0.1/50. Level 500 also halves, and level 501 goes back
            // to the plain step.
            float F(int level) => TieredFormulaLibrary.TieredDecayFactor(10f, 0.1f, level);
            Assert.Equal(10f * Mathf.Pow(0.9f, 20), F(20), 4);
            Assert.Equal(F(20) * (1f - 0.1f / 20f), F(21), 4);
            Assert.Equal(F(200) * (1f - 0.1f / 50f), F(201), 4);
            Assert.Equal(F(499) * (1f - 0.1f / 50f) / 2f, F(500), 4);
            Assert.Equal(F(500) * (1f - 0.1f / 50f), F(501), 4);
        }

        [Fact]
        public void GeometricSumIsZeroForNoTermsAndLinearWithoutDecay()
        {
            Assert.Equal(0f, TieredFormulaLibrary.TieredGeometricSum(10f, 0.1f, 0));
            // With zero decay, each of the 300 terms is 10, so the sum is 3000.
            Assert.Equal(10f * 300, TieredFormulaLibrary.TieredGeometricSum(10f, 0f, 300), 2);
        }
    }
}
