using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using KaleidoscopeShared;
using Xunit;
using static LevelPipelineContent.Tests.GameHarness;

namespace LevelPipelineContent.Tests
{
    /// <summary>
    /// Levels opened from the map and finished by their own rules: the end screen, the save, the
    /// way back to the map, the credits, the end of the trial and the awards.
    /// </summary>
    public class EndingTests
    {
        /// <summary>
        /// Lost colours each map entry needs (4-2 and 4-3 also need the previous level completed).
        /// </summary>
        static readonly int[] unlocks = { 0, 2, 4, 7, 10, 12, 15, 18, 20, 21, 21, 21 };

        [Theory]
        [MemberData(nameof(GameHarness.Levels), MemberType = typeof(GameHarness))]
        public void EveryLevelOpensFromTheMapAndCanBeFinished(int world, int level)
        {
            int entry = world * 3 + level - 4;
            string folder = GameHarness.NewFolder();

            // The other levels hold just the recovered colours (false flags) that unlock this one.
            for (int i = 0, other = 0; i < 12; i++)
            {
                int recovered = i == entry ? 0 : Math.Clamp(unlocks[entry] - 3 * other++, 0, 3);
                SaveGame sg = new SaveGame();
                sg.Name = "Level " + i;
                sg.LostColor1 = recovered < 1;
                sg.LostColor2 = recovered < 2;
                sg.LostColor3 = recovered < 3;
                sg.LevelCompleted = i >= 9 && i < entry;
                sg.CapacityUpgrade = i == entry;
                Write(folder, LevelFile(i), sg);
            }

            GameHarness.Play(game => Finish(game, folder, entry), folder, true);
        }

        static IEnumerable<int> Finish(PlatformerGame game, string folder, int entry)
        {
            foreach (int f in Until(() => GameHarness.Top(game) is MainMenuScreen, "main menu")) yield return f;
            foreach (int f in GameHarness.Tap(game, Buttons.A)) yield return f;
            Level lvl = null;
            foreach (int f in Play(game, entry, l => lvl = l)) yield return f;

            if (entry == 11)
            {
                // The last level saves before the credits; cancel skips them to the map.
                foreach (int f in Until(() => GameHarness.Top(game) is CreditsScreen, "credits", 900)) yield return f;
                Assert.Equal("43", Read(folder, entry).Level);
                foreach (int f in GameHarness.Tap(game, Buttons.B)) yield return f;
            }
            else
            {
                foreach (int f in Until(() => GameHarness.Top(game) is EndLevelScreen, "end screen", 900)) yield return f;
                Assert.Null(Read(folder, entry).Level);
                foreach (int f in GameHarness.Tap(game, Buttons.A)) yield return f;
            }

            foreach (int f in Until(() => GameHarness.Top(game) is MapScreen, "map after the level")) yield return f;
            SaveGame saved = Read(folder, entry);
            Assert.Equal(lvl.WorldID + lvl.LevelID, saved.Level);
            Assert.False(saved.CapacityUpgrade);
            if (lvl.WorldID == "4")
                Assert.Equal(entry < 11, saved.LevelCompleted);
            else
                Assert.Contains(false, new[] { saved.LostColor1, saved.LostColor2, saved.LostColor3 });
        }

        [Fact]
        public void CreditsThatRunToTheirEndLoadTheMapOnce()
        {
            GameHarness.Play(game => CreditsEnd(game));
        }

        static IEnumerable<int> CreditsEnd(PlatformerGame game)
        {
            foreach (int f in Until(() => GameHarness.Top(game) is MainMenuScreen, "main menu")) yield return f;
            CreditsScreen credits = new CreditsScreen();
            GameHarness.Screens(game).AddScreen(credits, null);
            // Only the last slide is left, and it has finished.
            List<HUDMessage> slides = GameHarness.Field<List<HUDMessage>>(credits, "slides");
            slides.RemoveRange(0, slides.Count - 1);

            HashSet<LoadingScreen> loading = new HashSet<LoadingScreen>();
            Func<bool> map = () =>
            {
                loading.UnionWith(GameHarness.Screens(game).GetScreens().OfType<LoadingScreen>());
                return GameHarness.Top(game) is MapScreen;
            };
            foreach (int f in Until(map, "map")) yield return f;
            Assert.Single(loading);
        }

        [Fact]
        public void TrialEndsAfterALevelAndItsAwardOutlastsARestart()
        {
            string folder = GameHarness.NewFolder();
            GameHarness.Play(game => Trial(game), folder);
            GameHarness.Play(game => Restarted(game), folder);
        }

        static IEnumerable<int> Trial(PlatformerGame game)
        {
            foreach (int f in Until(() => GameHarness.Top(game) is MainMenuScreen, "main menu")) yield return f;
            foreach (int f in GameHarness.Tap(game, Buttons.A)) yield return f;
            Level lvl = null;
            foreach (int f in Play(game, 0, l => lvl = l)) yield return f;
            foreach (int f in Until(() => GameHarness.Top(game) is EndLevelScreen, "end screen", 900)) yield return f;

            // Saving no Murmurs earns an award, shown as a pop-up.
            Assert.True(GameHarness.Screens(game).SaveAwards.NoEnemiesSaved);
            Assert.NotEmpty(GameHarness.Field<List<Award>>(lvl, "awardMessages"));
            foreach (int f in GameHarness.Tap(game, Buttons.A)) yield return f;
            foreach (int f in Until(() => GameHarness.Top(game) is EndTrialScreen, "end of trial")) yield return f;

            // With nobody signed in the buy flow can do nothing, and the trial stays.
            foreach (int f in GameHarness.Tap(game, Buttons.A)) yield return f;
            yield return 30;
            Assert.IsType<EndTrialScreen>(GameHarness.Top(game));
        }

        static IEnumerable<int> Restarted(PlatformerGame game)
        {
            foreach (int f in Until(() => GameHarness.Top(game) is MainMenuScreen, "main menu")) yield return f;
            Assert.True(GameHarness.Screens(game).SaveAwards.NoEnemiesSaved);
        }

        /// <summary>
        /// From the map: moves the cursor to the entry, opens the level, takes the capacity upgrade
        /// and finishes it by its rule: three lanterns of the lost colour in world 3, four black
        /// holes closed with LB and RB in turn, else the lost colour itself. The player is moved
        /// there to skip the travel.
        /// </summary>
        static IEnumerable<int> Play(PlatformerGame game, int entry, Action<Level> opened)
        {
            foreach (int f in Until(() => GameHarness.Top(game) is MapScreen, "map")) yield return f;
            MapScreen map = (MapScreen)GameHarness.Top(game);
            for (int i = 0; i < 24 && GameHarness.Field<int>(map, "selectedEntry") != entry; i++)
            {
                Buttons move = GameHarness.Field<int>(map, "selectedEntry") < entry ? Buttons.DPadUp : Buttons.DPadDown;
                foreach (int f in Undrawn(game, GameHarness.Tap(game, move))) yield return f;
            }
            Assert.Equal(entry, GameHarness.Field<int>(map, "selectedEntry"));
            foreach (int f in GameHarness.Tap(game, Buttons.A)) yield return f;

            Level lvl = null;
            foreach (int f in Until(() => (lvl = GameHarness.Top(game) as Level) != null, "level", 900)) yield return f;
            opened(lvl);
            Player player = GameHarness.Field<Player>(lvl, "player");

            // The capacity upgrade is taken first, so the save records it as taken.
            int capacity = player.RedCapacity;
            player.PlayerBody.Position = lvl.items.OfType<PigmentUpgrade>().Single().Position;
            foreach (int f in Until(() => player.RedCapacity > capacity, "upgrade")) yield return f;
            LostColor color = lvl.items.OfType<LostColor>().FirstOrDefault();
            List<BlackHole> holes = lvl.altWorldObjects.OfType<BlackHole>().ToList();

            if (lvl.WorldID == "3")
            {
                foreach (Lantern lantern in lvl.worldObjects.OfType<Lantern>().Where(l => l.LanternType.ToString() == color.ColorType.ToString()))
                {
                    int lit = player.GreenLanterns + player.PurpleLanterns + player.OrangeLanterns;
                    player.PlayerBody.Position = lantern.Body.Position;
                    foreach (int f in Until(() => player.GreenLanterns + player.PurpleLanterns + player.OrangeLanterns > lit, "lantern")) yield return f;
                }
            }
            else if (holes.Count >= 4)
            {
                foreach (BlackHole hole in holes)
                {
                    int closed = player.BlackHoles;
                    player.PlayerBody.Position = hole.Position;
                    for (int i = 0; i < 100 && player.BlackHoles == closed; i++)
                    {
                        // One shoulder goes down as the other comes up: a press for each event pump.
                        Buttons press = i % 2 == 0 ? Buttons.LeftShoulder : Buttons.RightShoulder;
                        GameHarness.Pad(game).Press(Buttons.LeftShoulder | Buttons.RightShoulder, false);
                        GameHarness.Pad(game).Press(press, true);
                        foreach (int f in Undrawn(game, Until(() => GamePad.GetState(PlayerIndex.One).IsButtonDown(press), "shoulder", 120))) yield return f;
                    }
                    GameHarness.Pad(game).Press(Buttons.LeftShoulder | Buttons.RightShoulder, false);
                    Assert.True(player.BlackHoles > closed, "black hole closed");
                }
            }
            else
            {
                player.PlayerBody.Position = color.Position;
            }
        }

        /// <summary>
        /// Waits the frames with drawing skipped: SDL's event pump runs once a game tick, and a
        /// slow draw makes a tick run many updates, more than a black hole allows between presses.
        /// </summary>
        static IEnumerable<int> Undrawn(PlatformerGame game, IEnumerable<int> frames)
        {
            foreach (int f in frames)
            {
                game.SuppressDraw();
                yield return f;
            }
        }

        static SaveGame Read(string folder, int entry)
        {
            return Read<SaveGame>(folder, LevelFile(entry));
        }
    }
}
