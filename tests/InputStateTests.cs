/*
 * Checks that InputState answers each menu question only for a key or button that went down this
 * frame, only for the player asked, and that a GameScreen moves through its transition states as
 * Update is called. Ask turns a question word into one InputState call. AssertAnswers builds two
 * fresh InputState objects per case, one for a new press and one for a held press, and compares
 * all seven questions with the expected list. The theories feed it keys, buttons and stick
 * positions. The last fact drives one screen through fading on, being covered, hiding, coming back
 * and exiting, a quarter second per frame.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace LevelPipelineContent.Tests
{
    /// <summary>
    /// The menu input rules of InputState, and the screen transitions of GameScreen.
    /// </summary>
    public class InputStateTests
    {
        #region Helpers

        /// <summary>
        /// AssertAnswers asks all seven of these, so a key that also answers a question it should
        /// not fails the case; expected answers are matched with Contains, so "cancel pause"
        /// expects both.
        /// </summary>
        static readonly string[] questions = { "select", "cancel", "pause", "up", "down", "left", "right" };

        /// <summary>
        /// A word not listed falls to the default branch and asks IsMenuRight; the player reported
        /// through who is read but not returned.
        /// </summary>
        static bool Ask(InputState input, string question, PlayerIndex? player)
        {
            PlayerIndex who;
            switch (question)
            {
                case "select": return input.IsMenuSelect(player, out who);
                case "cancel": return input.IsMenuCancel(player, out who);
                case "pause": return input.IsPauseGame(player);
                case "up": return input.IsMenuUp(player);
                case "down": return input.IsMenuDown(player);
                case "left": return input.IsMenuLeft(player);
                default: return input.IsMenuRight(player);
            }
        }

        /// <summary>
        /// Player one's keyboard and pad show the given states, pressed this frame only or held
        /// since the last one; every question is answered only on the new press.
        /// </summary>
        static void AssertAnswers(KeyboardState keys, GamePadState pad, string answers)
        {
            // On the false pass the Last states stay as a new InputState has them, so the press is
            // new; on the true pass the same state is copied into Last, so nothing changed and
            // every question must be false.
            foreach (bool held in new[] { false, true })
            {
                // A new InputState per pass keeps the held pass from seeing states left by the
                // first pass.
                InputState input = new InputState();
                input.CurrentKeyboardStates[0] = keys;
                input.CurrentGamePadStates[0] = pad;
                if (held)
                {
                    input.LastKeyboardStates[0] = keys;
                    input.LastGamePadStates[0] = pad;
                }

                // Expected is true only on the new press and only for listed questions; for Escape
                // with "cancel pause", cancel and pause must be true and the other five false.
                foreach (string question in questions)
                    Assert.True(Ask(input, question, PlayerIndex.One) == (!held && answers.Contains(question)),
                        question + (held ? " (held)" : ""));
            }
        }

        /// <summary>
        /// With both transitions at 0.5 s and the 0.25 s frames used below, each fade takes exactly
        /// two Updates.
        /// </summary>
        class TestScreen : GameScreen
        {
            public TestScreen()
            {
                TransitionOnTime = TimeSpan.FromSeconds(0.5);
                TransitionOffTime = TimeSpan.FromSeconds(0.5);
            }
        }

        #endregion

        /// <summary>
        /// W is expected to answer nothing, so keys outside the menu set must stay silent.
        /// </summary>
        [Theory]
        [InlineData(Keys.Enter, "select")]
        [InlineData(Keys.Escape, "cancel pause")]
        [InlineData(Keys.Up, "up")]
        [InlineData(Keys.Down, "down")]
        [InlineData(Keys.Left, "left")]
        [InlineData(Keys.Right, "right")]
        [InlineData(Keys.W, "")]
        public void KeyAnswersItsQuestionsOnANewPressOnly(Keys key, string answers)
        {
            AssertAnswers(new KeyboardState(key), new GamePadState(), answers);
        }

        /// <summary>
        /// (Buttons)0 marks the rows that press no button and test the left thumbstick alone: Y 0.9
        /// must read as up and X -0.9 as left.
        /// </summary>
        [Theory]
        [InlineData(Buttons.A, 0f, 0f, "select")]
        [InlineData(Buttons.B, 0f, 0f, "cancel")]
        [InlineData(Buttons.Back, 0f, 0f, "cancel pause")]
        [InlineData(Buttons.Start, 0f, 0f, "pause")]
        [InlineData(Buttons.DPadUp, 0f, 0f, "up")]
        [InlineData(Buttons.DPadRight, 0f, 0f, "right")]
        [InlineData((Buttons)0, 0f, 0.9f, "up")]
        [InlineData((Buttons)0, -0.9f, 0f, "left")]
        public void PadAnswersItsQuestionsOnANewPressOnly(Buttons button, float stickX, float stickY, string answers)
        {
            // The zero value becomes an empty button list rather than a button to press.
            Buttons[] buttons = button == 0 ? new Buttons[0] : new[] { button };
            AssertAnswers(new KeyboardState(), new GamePadState(new Vector2(stickX, stickY), Vector2.Zero, 0, 0, buttons), answers);
        }

        [Fact]
        public void ControllingPlayerIsTheOnlyOneReadAndNullReportsWhoPressed()
        {
            InputState input = new InputState();
            // Only slot 2, PlayerIndex.Three, shows B down, and its Last state is untouched, so
            // the press is new.
            input.CurrentGamePadStates[2] = new GamePadState(Vector2.Zero, Vector2.Zero, 0, 0, Buttons.B);
            PlayerIndex who;

            // Asking for player one reads only slot 0, which is idle; null asks every player and
            // reports in who the one that pressed.
            Assert.False(input.IsMenuCancel(PlayerIndex.One, out who));
            Assert.True(input.IsMenuCancel(null, out who));
            Assert.Equal(PlayerIndex.Three, who);
            Assert.True(input.IsMenuCancel(PlayerIndex.Three, out who));
        }

        [Fact]
        public void ScreenFadesOnHidesWhenCoveredAndRemovesItselfWhenItHasFadedOff()
        {
            // Both constructor arguments are null; the test only needs AddScreen and GetScreens
            // from the manager.
            ScreenManager manager = new ScreenManager(null, null);
            TestScreen screen = new TestScreen();
            manager.AddScreen(screen, null);
            // Each frame reports 0.25 s elapsed, half of the 0.5 s transitions set in TestScreen.
            GameTime frame = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(0.25));

            // One frame of a two-frame fade leaves the screen half way on, and the half-way
            // TransitionAlpha is asserted as 127.
            screen.Update(frame, false, false);
            Assert.Equal(ScreenState.TransitionOn, screen.ScreenState);
            Assert.Equal(127, screen.TransitionAlpha);
            // With the second flag set the fade still completes to Active, yet IsActive is false,
            // so that flag withholds activity without stopping the transition.
            screen.Update(frame, true, false);
            Assert.Equal(ScreenState.Active, screen.ScreenState);
            Assert.False(screen.IsActive);
            // The third flag set for two frames fades the screen off to Hidden; it stays listed,
            // unlike an exit.
            screen.Update(frame, false, true);
            screen.Update(frame, false, true);
            Assert.Equal(ScreenState.Hidden, screen.ScreenState);
            // Two frames with both flags clear fade it back on, and it is active again.
            screen.Update(frame, false, false);
            screen.Update(frame, false, false);
            Assert.True(screen.IsActive);

            // ExitScreen starts a fade off: after one frame the screen is TransitionOff and still
            // listed, and after the second frame the fade ends and the manager no longer lists it.
            screen.ExitScreen();
            screen.Update(frame, false, false);
            Assert.Equal(ScreenState.TransitionOff, screen.ScreenState);
            Assert.Single(manager.GetScreens());
            screen.Update(frame, false, false);
            Assert.Empty(manager.GetScreens());
        }
    }
}
