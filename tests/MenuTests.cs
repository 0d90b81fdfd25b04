/*
 * Starts the game with no save folder and drives the main menu with gamepad taps, checking which
 * screen ends up on top. Each scenario is an iterator handed to GameHarness.Play that yields
 * counts back to the harness between taps. Without fullVersion the menu must list Purchase Now!
 * and exit through the sales pitch; with it, Exit asks through a message box.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace LevelPipelineContent.Tests
{
    /// <summary>
    /// The start and the main menu, driven through the gamepad stand-in.
    /// </summary>
    public class MenuTests
    {
        [Fact]
        public void StartOpensTheTrialMainMenuWithTheTheme()
        {
            GameHarness.Play(game => Start(game));
        }

        static IEnumerable<int> Start(PlatformerGame game)
        {
            yield return 10;
            ScreenManager screens = GameHarness.Screens(game);
            // The background screen must sit at the bottom of the list with the menu on top.
            Assert.IsType<BackgroundScreen>(screens.GetScreens()[0]);
            MainMenuScreen menu = Assert.IsType<MainMenuScreen>(GameHarness.Top(game));
            Assert.Equal(new[] { "New Game", "Controls", "Awards", "Purchase Now!", "Exit" },
                GameHarness.Entries(menu));
        }

        [Fact]
        public void EachPressMovesOneEntryAndControlsOpensAndCloses()
        {
            GameHarness.Play(game => Controls(game));
        }

        static IEnumerable<int> Controls(PlatformerGame game)
        {
            yield return 10;
            // One press down from New Game selects Controls, and A opens the help tips.
            foreach (int frames in GameHarness.Tap(game, Buttons.DPadDown)) yield return frames;
            foreach (int frames in GameHarness.Tap(game, Buttons.A)) yield return frames;
            Assert.IsType<HelpTipsScreen>(GameHarness.Top(game));
            foreach (int frames in GameHarness.Tap(game, Buttons.B)) yield return frames;
            // After B, the test yields 40 more before checking that the menu is back on top.
            yield return 40;
            Assert.IsType<MainMenuScreen>(GameHarness.Top(game));
        }

        [Fact]
        public void PurchaseWithNobodySignedInKeepsTheTrial()
        {
            GameHarness.Play(game => Purchase(game));
        }

        static IEnumerable<int> Purchase(PlatformerGame game)
        {
            yield return 10;
            // Three presses down from New Game reach Purchase Now!.
            for (int i = 0; i < 3; i++)
                foreach (int frames in GameHarness.Tap(game, Buttons.DPadDown)) yield return frames;
            foreach (int frames in GameHarness.Tap(game, Buttons.A)) yield return frames;
            Assert.IsType<PurchaseScreen>(GameHarness.Top(game));
            // A on the purchase screen must leave it on top 40 later.
            foreach (int frames in GameHarness.Tap(game, Buttons.A)) yield return frames;
            yield return 40;
            Assert.IsType<PurchaseScreen>(GameHarness.Top(game));
        }

        [Theory]
        [InlineData(false, typeof(SalesPitchScreen))]
        [InlineData(true, typeof(MessageBoxScreen))]
        public void ExitShowsTheSalesPitchOnlyInTheTrial(bool fullVersion, System.Type shown)
        {
            // Without fullVersion, B on the main menu must open the sales pitch; with it, a
            // message box.
            GameHarness.Play(game => Exit(game, shown), fullVersion: fullVersion);
        }

        static IEnumerable<int> Exit(PlatformerGame game, System.Type shown)
        {
            yield return 10;
            foreach (int frames in GameHarness.Tap(game, Buttons.B)) yield return frames;
            Assert.IsType(shown, GameHarness.Top(game));
        }
    }
}
