/*
 * Drives the game through the screens between the main menu and the world map, and checks the
 * screen on top, the save files and the music volumes that result. Saves fills a new folder with
 * twelve level files and an awards file. GameHarness.Play runs the game on that folder. Each
 * scenario is an iterator that yields numbers back to the harness between steps, then asserts on
 * the top screen, on private fields read with GameHarness.Field, on files read back with Read, or
 * on ScreenManager volumes. ToMap is the shared step of resuming from the menu, and Until is
 * iterated before a condition is asserted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;
using static LevelPipelineContent.Tests.GameHarness;

namespace LevelPipelineContent.Tests
{
    /// <summary>
    /// The screens between the main menu and a level: resume, new game, awards, the sales pitch,
    /// the world map with its help and music, and the loading screen between them.
    /// </summary>
    public class MapTests
    {
        #region Resume and New Game

        [Fact]
        public void ResumeComesFirstWithASaveAndOpensTheMapWithItsLostColorTotal()
        {
            // Level 1-3 has no file: it adds no colours, where 1-2's two would count again.
            string folder = Saves(5);
            // Saves(5) leaves every colour of index 2 lost (5 <= 6), so deleting that file removes
            // no recovered colour from the total.
            File.Delete(Path.Combine(folder, LevelFile(2)));
            GameHarness.Play(game => Resume(game), folder);
        }

        static IEnumerable<int> Resume(PlatformerGame game)
        {
            yield return 10;
            // With saves present, Resume Game must be the first menu entry.
            Assert.Equal("Resume Game", GameHarness.Entries((MenuScreen)GameHarness.Top(game))[0]);
            foreach (int f in ToMap(game)) yield return f;
            // The map's private totalLostColors must be 5, the number of flags Saves left false:
            // three in level 0 and two in level 1.
            Assert.Equal(5, GameHarness.Field<int>(GameHarness.Top(game), "totalLostColors"));
            // The map is already on top when this is checked, and the main menu may still be
            // listed below it, so the test waits until no MainMenuScreen remains.
            Func<bool> menuGone = () => !GameHarness.Screens(game).GetScreens().OfType<MainMenuScreen>().Any();
            foreach (int f in Until(menuGone)) yield return f;
            Assert.True(menuGone());
        }

        [Fact]
        public void NewGameOnFirstPlayWritesEveryLevelAndTheAwardsThenOpensTheMap()
        {
            // An empty folder means the game finds no save.
            string folder = GameHarness.NewFolder();
            GameHarness.Play(game => FirstNewGame(game, folder), folder);
        }

        static IEnumerable<int> FirstNewGame(PlatformerGame game, string folder)
        {
            yield return 10;
            // Without a save the first entry is New Game, so A starts it without a confirmation
            // box.
            foreach (int f in GameHarness.Tap(game, Buttons.A)) yield return f;
            Assert.IsType<MapScreen>(GameHarness.Top(game));
            // All twelve LevelFile names plus the awards file must exist once the map is up.
            Assert.All(Enumerable.Range(0, 12).Select(LevelFile).Append("awards_save.xml"),
                name => Assert.True(File.Exists(Path.Combine(folder, name)), name));
            // level43.xml is checked for its level name and for all three colours still lost.
            SaveGame last = Read<SaveGame>(folder, "level43.xml");
            Assert.Equal("Memory Lane", last.Name);
            Assert.True(last.LostColor1 && last.LostColor2 && last.LostColor3);
        }

        [Theory]
        [InlineData(Buttons.A)]
        [InlineData(Buttons.B)]
        public void NewGameOverASaveErasesItOnlyWhenTheConfirmationIsAccepted(Buttons answer)
        {
            // Three colours are recovered (all of level 0) and one award is set, so an erase shows
            // in both files.
            string folder = Saves(3, new SaveAwards { NoPowersUsed = true });
            GameHarness.Play(game => NewGameOverSave(game, folder, answer), folder);
        }

        static IEnumerable<int> NewGameOverSave(PlatformerGame game, string folder, Buttons answer)
        {
            yield return 10;
            // Down moves from Resume Game to New Game; A on it over a save opens a confirmation
            // box instead of starting.
            foreach (int f in GameHarness.Tap(game, Buttons.DPadDown)) yield return f;
            foreach (int f in GameHarness.Tap(game, Buttons.A)) yield return f;
            MessageBoxScreen box = Assert.IsType<MessageBoxScreen>(GameHarness.Top(game));
            Assert.StartsWith("This will erase", GameHarness.Field<string>(box, "message"));
            foreach (int f in GameHarness.Tap(game, answer)) yield return f;
            // Waits until the box has left the manager's list before checking where the game went.
            foreach (int f in Until(() => !GameHarness.Screens(game).GetScreens().Contains(box))) yield return f;

            // A accepts and B declines. Accepting opens the map, rewrites level11.xml with its
            // first colour lost, and clears the award on disk and in ScreenManager.SaveAwards.
            // Declining returns to the menu and leaves the file and the award as they were.
            bool accepted = answer == Buttons.A;
            Assert.IsType(accepted ? typeof(MapScreen) : typeof(MainMenuScreen), GameHarness.Top(game));
            Assert.Equal(accepted, Read<SaveGame>(folder, "level11.xml").LostColor1);
            Assert.Equal(!accepted, Read<SaveAwards>(folder, "awards_save.xml").NoPowersUsed);
            Assert.Equal(!accepted, GameHarness.Screens(game).SaveAwards.NoPowersUsed);
        }

        #endregion

        #region Awards and the sales pitch

        [Fact]
        public void AwardsShowTheSavedAwardsAndMoveOneCellAPressWithWrap()
        {
            // Only NoPowersUsed is set, so the screen must show that award and not Pigments100.
            GameHarness.Play(game => Awards(game), Saves(0, new SaveAwards { NoPowersUsed = true }));
        }

        static IEnumerable<int> Awards(PlatformerGame game)
        {
            yield return 10;
            // With a save, three presses down from Resume Game reach Awards.
            for (int i = 0; i < 3; i++)
                foreach (int f in GameHarness.Tap(game, Buttons.DPadDown)) yield return f;
            foreach (int f in GameHarness.Tap(game, Buttons.A)) yield return f;
            AwardsScreen awards = Assert.IsType<AwardsScreen>(GameHarness.Top(game));
            // The awards read from the folder must be the ones held by the ScreenManager.
            Assert.True(awards.ScreenManager.SaveAwards.NoPowersUsed);
            Assert.False(awards.ScreenManager.SaveAwards.Pigments100);

            // From the first cell: right, up (wraps to the bottom row), left, down (wraps to the top).
            Buttons[] moves = { Buttons.DPadRight, Buttons.DPadUp, Buttons.DPadLeft, Buttons.DPadDown };
            // These cells fit a grid two wide and four deep, numbered row by row: right 0→1, up
            // from the top wraps 1→7, left 7→6, down from the bottom wraps 6→0.
            int[] cells = { 1, 7, 6, 0 };
            for (int i = 0; i < moves.Length; i++)
            {
                foreach (int f in GameHarness.Tap(game, moves[i])) yield return f;
                Assert.Equal(cells[i], GameHarness.Field<int>(awards, "selectedEntry"));
            }
            // B leaves the awards; the menu's return is awaited before it is asserted.
            foreach (int f in GameHarness.Tap(game, Buttons.B)) yield return f;
            foreach (int f in Until(() => GameHarness.Top(game) is MainMenuScreen)) yield return f;
            Assert.IsType<MainMenuScreen>(GameHarness.Top(game));
        }

        [Fact]
        public void SalesPitchBuyWithNobodySignedInStaysOnThePitch()
        {
            // No folder is given, so there are no saves, and the game runs without fullVersion.
            GameHarness.Play(game => SalesPitch(game));
        }

        static IEnumerable<int> SalesPitch(PlatformerGame game)
        {
            yield return 10;
            // Without fullVersion, B on the main menu opens the sales pitch.
            foreach (int f in GameHarness.Tap(game, Buttons.B)) yield return f;
            SalesPitchScreen pitch = Assert.IsType<SalesPitchScreen>(GameHarness.Top(game));
            // A on the pitch is followed by 40 more before checking that the same pitch is still
            // on top and not exiting.
            foreach (int f in GameHarness.Tap(game, Buttons.A)) yield return f;
            yield return 40;
            Assert.Same(pitch, GameHarness.Top(game));
            Assert.False(pitch.IsExiting);
        }

        #endregion

        #region World map

        [Fact]
        public void MapUpMovesOnlyToUnlockedLevelsDownMovesBackAndTheWorldMusicFollows()
        {
            // fullVersion is set so the cursor may move; TrialMap checks the same move without it.
            GameHarness.Play(game => MapMoves(game), Saves(7), fullVersion: true);
        }

        static IEnumerable<int> MapMoves(PlatformerGame game)
        {
            yield return 10;
            foreach (int f in ToMap(game)) yield return f;
            ScreenManager screens = GameHarness.Screens(game);
            // Once map layer 1 is at full volume, the main theme must be almost silent.
            foreach (int f in Until(() => screens.MapLayer1Vol >= 1)) yield return f;
            Assert.True(screens.MainThemeVol < 0.05f);

            // Seven colours open 1-2, 1-3 and 2-1 (cost 7) but not 2-2 (cost 10).
            int[] cells = { 1, 2, 3, 3 };
            // Each Up moves one cell while the next level's cost is met; the fourth Up stays on 3
            // because 2-2 is not open.
            foreach (int cell in cells)
            {
                foreach (int f in GameHarness.Tap(game, Buttons.DPadUp)) yield return f;
                Assert.Equal(cell, GameHarness.Field<int>(GameHarness.Top(game), "selectedEntry"));
            }
            // Cell 3 is in the second world, so its music layer comes up and layer 1 fades below
            // 0.05.
            foreach (int f in Until(() => screens.MapLayer2Vol >= 1)) yield return f;
            Assert.True(screens.MapLayer2Vol >= 1 && screens.MapLayer1Vol < 0.05f);

            // Down moves back one cell, to 2.
            foreach (int f in GameHarness.Tap(game, Buttons.DPadDown)) yield return f;
            Assert.Equal(2, GameHarness.Field<int>(GameHarness.Top(game), "selectedEntry"));
        }

        [Fact]
        public void TrialMapHoldsTheCursorAndYTogglesTheHelp()
        {
            // Saves(36) recovers all three colours of all twelve levels, so only the trial rule
            // can hold the cursor.
            GameHarness.Play(game => TrialMap(game), Saves(36));
        }

        static IEnumerable<int> TrialMap(PlatformerGame game)
        {
            yield return 10;
            foreach (int f in ToMap(game)) yield return f;
            GameScreen map = GameHarness.Top(game);
            // Up leaves the cursor on 0 even with every colour recovered.
            foreach (int f in GameHarness.Tap(game, Buttons.DPadUp)) yield return f;
            Assert.Equal(0, GameHarness.Field<int>(map, "selectedEntry"));

            // The first Y shows the help and the second hides it again.
            foreach (bool shown in new[] { true, false })
            {
                foreach (int f in GameHarness.Tap(game, Buttons.Y)) yield return f;
                Assert.Equal(shown, GameHarness.Field<bool>(map, "showHelp"));
            }
        }

        [Fact]
        public void MapCancelLoadsTheMenuInPlaceOfTheMapAndBringsBackTheTheme()
        {
            GameHarness.Play(game => MapCancel(game), Saves(1));
        }

        static IEnumerable<int> MapCancel(PlatformerGame game)
        {
            yield return 10;
            foreach (int f in ToMap(game)) yield return f;
            ScreenManager screens = GameHarness.Screens(game);
            foreach (int f in Until(() => screens.MapLayer1Vol >= 1)) yield return f;
            // B on the map pushes a LoadingScreen rather than the menu itself.
            foreach (int f in GameHarness.Tap(game, Buttons.B)) yield return f;
            LoadingScreen loading = Assert.IsType<LoadingScreen>(GameHarness.Top(game));

            // Once the menu is on top, only the background and the menu may remain, the loading
            // screen must have disposed its background texture, and the main theme must be back at
            // full volume.
            foreach (int f in Until(() => GameHarness.Top(game) is MainMenuScreen)) yield return f;
            Assert.Equal(new[] { typeof(BackgroundScreen), typeof(MainMenuScreen) },
                screens.GetScreens().Select(s => s.GetType()));
            Assert.True(GameHarness.Field<Texture2D>(loading, "backgroundTexture").IsDisposed);
            Assert.True(screens.MainThemeVol >= 1 && screens.MapLayer1Vol < 0.05f);
        }

        #endregion

        #region Helpers

        /// <summary>
        /// A new save folder with all twelve level files (named, as New Game writes them), the
        /// first levels' colours recovered up to the given count, and the given awards.
        /// </summary>
        static string Saves(int recovered, SaveAwards awards = default(SaveAwards))
        {
            // Each level i has colours 3i, 3i+1 and 3i+2; a colour is recovered (flag false) when
            // its number is below recovered. Saves(7) recovers all of levels 0 and 1 plus colour 1
            // of level 2 (7 <= 6 is false, 7 <= 7 is true).
            string folder = GameHarness.NewFolder();
            for (int i = 0; i < 12; i++)
            {
                SaveGame save = new SaveGame();
                save.Name = "Level " + i;
                save.LostColor1 = recovered <= 3 * i;
                save.LostColor2 = recovered <= 3 * i + 1;
                save.LostColor3 = recovered <= 3 * i + 2;
                Write(folder, LevelFile(i), save);
            }
            // The awards are written as given, the default value when none is passed.
            Write(folder, "awards_save.xml", awards);
            return folder;
        }

        /// <summary>
        /// Resumes from the main menu (Resume Game is its first entry) and waits for the map.
        /// </summary>
        static IEnumerable<int> ToMap(PlatformerGame game)
        {
            // The map is asserted straight after the tap, so it must already be on top when Tap
            // has finished.
            foreach (int f in GameHarness.Tap(game, Buttons.A)) yield return f;
            Assert.IsType<MapScreen>(GameHarness.Top(game));
        }

        #endregion
    }
}
