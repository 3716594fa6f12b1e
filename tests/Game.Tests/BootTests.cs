/*
 * Boots a new game and runs ten frames, then checks the starting state: no game errors, 300 coins,
 * 10 honor, one hero, one building, save slot zero, and a top-bar coin counter reading "0".
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class BootTests
    {
        [Fact]
        public void NewGameStartsInSlotZeroWithTheStartingKit()
        {
            using var game = new Game().Start();
            game.Frames(10);
            Assert.Empty(game.GameErrors);
            var town = TownMng.Instance;
            Assert.Equal(300, town.CoinCount);
            Assert.Equal(10, town.HonorCount);
            Assert.Single(town.heros);
            Assert.Single(town.buildings);
            Assert.Equal(0, MainController.Instance.saveManager.currentSlot);
            // Start ran to its end: its last lines start the top bar's coin-per-minute counter.
            Assert.Equal("0", UIController.Instance.uISceneTop.GetComponent<UISceneTop>().text_day_coin.text);
        }
    }
}
