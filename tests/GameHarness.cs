using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using LevelPipelineContent.Stubs;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LevelPipelineContent.Tests
{
    /// <summary>
    /// Runs the real game (under Xvfb, with OpenAL's null output) and drives it frame by frame
    /// from scripts: each number a script yields is a count of frames to wait. MonoGame cannot
    /// open a second game in one process, so one game runs on a thread of its own for all the
    /// tests, and each script after the first starts from a fresh start of the game's screens,
    /// with the map cursor and the music volumes as at a boot.
    /// </summary>
    internal static class GameHarness
    {
        static readonly object gate = new object();
        static PlatformerGame game;
        static Func<PlatformerGame, IEnumerable<int>> pending;
        static Exception failure, crash;
        static readonly AutoResetEvent ready = new AutoResetEvent(false);
        static readonly AutoResetEvent done = new AutoResetEvent(false);

        /// <summary>
        /// Plays the script over the given save folder (a new empty one if null), in the full
        /// version when asked (tests alone may set it), and rethrows its failure.
        /// </summary>
        public static void Play(Func<PlatformerGame, IEnumerable<int>> script,
            string saveFolder = null, bool fullVersion = false)
        {
            lock (gate)
            {
                Environment.SetEnvironmentVariable("ALSOFT_DRIVERS", "null");
                Environment.SetEnvironmentVariable(PlatformerGame.SaveFolderVariable,
                    saveFolder ?? NewFolder());
                Guide.IsTrialMode = !fullVersion;
                Assert.Null(crash);
                failure = null;
                pending = script;

                if (game == null)
                {
                    Thread thread = new Thread(Run);
                    thread.IsBackground = true;
                    thread.Start();
                }
                else
                {
                    ready.Set();
                }

                Assert.True(done.WaitOne(TimeSpan.FromMinutes(5)), "the game did not finish the script");
                if (failure != null)
                    ExceptionDispatchInfo.Capture(failure).Throw();
            }
        }

        /// <summary>
        /// Runs the game; between scripts it waits for the next one and starts the game's
        /// screens afresh.
        /// </summary>
        static void Run()
        {
            game = new PlatformerGame();
            IEnumerator<int> steps = null;
            int wait = 0;
            game.Components.Add(new Step(game, () =>
            {
                try
                {
                    if (wait-- > 0)
                        return;
                    if (steps == null)
                        steps = pending(game).GetEnumerator();
                    if (steps.MoveNext())
                    {
                        wait = steps.Current - 1;
                        return;
                    }
                }
                catch (Exception e)
                {
                    failure = e;
                }

                steps = null;
                done.Set();
                ready.WaitOne();
                ScreenManager screens = Screens(game);
                foreach (GameScreen screen in screens.GetScreens())
                    screens.RemoveScreen(screen);
                screens.CurrentEntry = 0;
                screens.FadeMusicInActive = screens.FadeMusicOutActive = false;
                screens.MainThemeVol = 1;
                screens.MapLayer1Vol = screens.MapLayer2Vol = screens.MapLayer3Vol = screens.MapLayer4Vol = 0;
                foreach (string category in new[] { "Theme", "World 1", "World 2", "World 3", "World 4" })
                    screens.AudioEngine.GetCategory(category).SetVolume(category == "Theme" ? 1 : 0);
                game.Start();
            }));
            try
            {
                game.Run();
            }
            catch (Exception e)
            {
                crash = failure = e;
                done.Set();
            }
        }

        /// <summary>
        /// A new empty folder for saves.
        /// </summary>
        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "platformer-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// The game's screen manager.
        /// </summary>
        public static ScreenManager Screens(Game game)
        {
            return game.Components.OfType<ScreenManager>().Single();
        }

        /// <summary>
        /// The screen on top of the stack.
        /// </summary>
        public static GameScreen Top(Game game)
        {
            return Screens(game).GetScreens().Last();
        }

        /// <summary>
        /// The gamepad stand-in the game added.
        /// </summary>
        public static VirtualGamePad Pad(Game game)
        {
            return game.Components.OfType<VirtualGamePad>().Single();
        }

        /// <summary>
        /// Presses a button of the gamepad stand-in until the game sees it down, then lets it go
        /// until the game sees it up (SDL passes the change on at its next event pump, which may
        /// come several updates later).
        /// </summary>
        public static IEnumerable<int> Tap(Game game, Buttons button)
        {
            foreach (bool down in new[] { true, false })
            {
                Pad(game).Press(button, down);
                for (int i = 0; i < 120 && GamePad.GetState(PlayerIndex.One).IsButtonDown(button) != down; i++)
                    yield return 1;
                yield return 1;
            }
        }

        /// <summary>
        /// The text of a menu's entries.
        /// </summary>
        public static string[] Entries(MenuScreen menu)
        {
            PropertyInfo entries = typeof(MenuScreen).GetProperty("MenuEntries",
                BindingFlags.Instance | BindingFlags.NonPublic);
            return ((IList<MenuEntry>)entries.GetValue(menu)).Select(e => e.Text).ToArray();
        }

        /// <summary>
        /// The twelve levels, as world and level numbers.
        /// </summary>
        public static IEnumerable<object[]> Levels
        {
            get
            {
                for (int world = 1; world <= 4; world++)
                    for (int level = 1; level <= 3; level++)
                        yield return new object[] { world, level };
            }
        }

        /// <summary>
        /// Waits a frame at a time until the condition holds, failing after the given frames.
        /// </summary>
        public static IEnumerable<int> Until(Func<bool> condition, string what = "the condition", int frames = 600)
        {
            for (int i = 0; i < frames && !condition(); i++)
                yield return 1;
            Assert.True(condition(), "waited for " + what);
        }

        /// <summary>
        /// The save file of the level at a map entry (0 = level11.xml, 11 = level43.xml).
        /// </summary>
        public static string LevelFile(int entry)
        {
            return "level" + (entry / 3 + 1) + (entry % 3 + 1) + ".xml";
        }

        /// <summary>
        /// Writes a save file as the game does, as XML.
        /// </summary>
        public static void Write<T>(string folder, string name, T value)
        {
            using (FileStream stream = File.Create(Path.Combine(folder, name)))
                new XmlSerializer(typeof(T)).Serialize(stream, value);
        }

        /// <summary>
        /// Reads a save file the game wrote.
        /// </summary>
        public static T Read<T>(string folder, string name)
        {
            using (FileStream stream = File.OpenRead(Path.Combine(folder, name)))
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
        }

        /// <summary>
        /// A field of an object, private ones included (the screens keep their state private).
        /// </summary>
        public static T Field<T>(object target, string name)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public |
                    BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (field != null)
                    return (T)field.GetValue(target);
            }
            throw new MissingFieldException(target.GetType().Name, name);
        }

        /// <summary>
        /// Calls back on every game update, after the game's own components.
        /// </summary>
        class Step : GameComponent
        {
            readonly Action action;

            public Step(Game game, Action action)
                : base(game)
            {
                this.action = action;
                UpdateOrder = int.MaxValue;
            }

            public override void Update(GameTime gameTime)
            {
                action();
            }
        }
    }
}
