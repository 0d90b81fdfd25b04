using System;
using Microsoft.Xna.Framework;
using Xunit;

namespace LevelPipelineContent.Tests
{
    /// <summary>
    /// Without gamer services nobody is signed in, so no screen offers to sell the game.
    /// </summary>
    public class GamerServicesTests
    {
        [Fact]
        public void NobodyCanBuyTheGame()
        {
            Assert.False(PurchaseScreen.CanPlayerBuyGame(PlayerIndex.One));
            Assert.False(SalesPitchScreen.CanPlayerBuyGame(PlayerIndex.One));
            Assert.False(EndTrialScreen.CanPlayerBuyGame(PlayerIndex.One));
        }
    }
}
