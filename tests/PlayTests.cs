using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using FarseerGames.FarseerPhysics.Dynamics;
using KaleidoscopeShared;
using LevelPipelineContent.Stubs;
using Xunit;

namespace LevelPipelineContent.Tests
{
    /// <summary>
    /// Level 1-1, reached through the menus and the map and played through the gamepad stand-in.
    /// The player is moved by hand only to skip the walk to the object a test meets.
    /// </summary>
    public class PlayTests
    {
        static Level level;
        static Player player;
        static Body body;
        static VirtualGamePad pad;
        static int frame;

        #region Helpers

        /// <summary>
        /// Plays until done holds, failing after limit frames. Under Xvfb's software renderer a
        /// level frame takes a few hundred milliseconds to draw, and a game that falls behind runs
        /// up to 30 updates between input polls, so in the level only the frames that end the
        /// intro (which needs a draw once the title card is gone) are drawn.
        /// </summary>
        static IEnumerable<int> Until(PlatformerGame game, Func<bool> done, int limit = 300)
        {
            for (int i = 0; i < limit && !done(); i++)
            {
                frame++;
                Level shown = GameHarness.Top(game) as Level;
                if (shown != null && (!player.Waiting || GameHarness.Field<List<HUDMessage>>(shown, "hudMessages")[0].MessageActive))
                    game.SuppressDraw();
                yield return 1;
            }
            Assert.True(done(), "player at " + body?.Position + ", " + player?.PlayerState + ", " + player?.PlayerAction);
        }

        /// <summary>
        /// Presses or releases a button of the gamepad stand-in until the game sees it.
        /// </summary>
        static IEnumerable<int> Press(PlatformerGame game, Buttons button, bool down)
        {
            pad.Press(button, down);
            foreach (int f in Until(game, () => GamePad.GetState(PlayerIndex.One).IsButtonDown(button) == down, 120)) yield return f;
        }

        static IEnumerable<int> Tap(PlatformerGame game, Buttons button)
        {
            foreach (int f in Press(game, button, true)) yield return f;
            foreach (int f in Press(game, button, false)) yield return f;
        }

        static IEnumerable<int> Frames(PlatformerGame game, int count)
        {
            int end = frame + count;
            return Until(game, () => frame >= end, count);
        }

        /// <summary>
        /// New Game, then 1-1 on the map; when intro is true, also waits for the title card to end.
        /// </summary>
        static IEnumerable<int> Enter(PlatformerGame game, bool intro = true)
        {
            pad = GameHarness.Pad(game);
            yield return 10;
            foreach (int f in Tap(game, Buttons.A)) yield return f;
            foreach (int f in Until(game, () => GameHarness.Top(game) is MapScreen)) yield return f;
            foreach (int f in Tap(game, Buttons.A)) yield return f;
            foreach (int f in Until(game, () => GameHarness.Top(game) is Level, 600)) yield return f;
            level = (Level)GameHarness.Top(game);
            player = GameHarness.Field<Player>(level, "player");
            body = player.PlayerBody;
            if (intro)
                foreach (int f in Until(game, () => !player.Waiting, 600)) yield return f;
        }

        /// <summary>
        /// The first object of a type among the level's characters and objects.
        /// </summary>
        static T Get<T>()
        {
            return level.characters.Concat<object>(level.worldObjects).Concat(level.altWorldObjects).Concat(level.items).OfType<T>().First();
        }

        static Body BodyOf(object o)
        {
            return GameHarness.Field<Body>(o, "Body");
        }

        /// <summary>
        /// Moves the player, at rest, to the point (offset from the object's body, if given).
        /// </summary>
        static void Put(float x, float y, object near = null)
        {
            Vector2 origin = near == null ? Vector2.Zero : near is Item ? ((Item)near).Position : BodyOf(near).Position;
            body.Position = origin + new Vector2(x, y);
            body.LinearVelocity = Vector2.Zero;
        }

        #endregion

        [Fact]
        public void RunJumpDoubleJumpFloatAndSprint()
        {
            GameHarness.Play(game => Moves(game));
        }

        static IEnumerable<int> Moves(PlatformerGame game)
        {
            foreach (int f in Enter(game)) yield return f;

            // G02: A on the ground jumps.
            float ground = body.Position.Y;
            foreach (int f in Tap(game, Buttons.A)) yield return f;
            foreach (int f in Until(game, () => body.Position.Y < ground - 40)) yield return f;
            Assert.Equal(PlayerState.InAir, player.PlayerState);

            // G03: A again in the air jumps once more.
            foreach (int f in Press(game, Buttons.A, true)) yield return f;
            Assert.Equal(PlayerAction.DoubleJump, player.PlayerAction);
            Assert.True(body.LinearVelocity.Y < -500);
            foreach (int f in Press(game, Buttons.A, false)) yield return f;

            // G04: Y held in the air floats, slowing the fall and spending yellow.
            pad.Press(Buttons.Y, true);
            foreach (int f in Until(game, () => player.YellowMana < 8, 60)) yield return f;
            Assert.Equal(PlayerAction.Float, player.PlayerAction);
            foreach (int f in Frames(game, 20)) yield return f;
            Assert.InRange(body.LinearVelocity.Y, 0, 250);
            pad.Press(Buttons.Y, false);
            foreach (int f in Until(game, () => player.PlayerState == PlayerState.OnGround)) yield return f;

            // G01: the stick runs, up to 400 units a second, here into a black hole, which notices
            // him without stopping him.
            pad.SetLeftStick(Vector2.UnitX);
            foreach (int f in Until(game, () => body.Position.X > 300)) yield return f;
            Assert.Equal(PlayerAction.Run, player.PlayerAction);
            Assert.InRange(body.LinearVelocity.X, 300, 410);
            Assert.True(GameHarness.Field<bool>(Get<BlackHole>(), "closingMode"));

            // G05: X held sprints faster, spending blue.
            pad.SetLeftStick(-Vector2.UnitX);
            pad.Press(Buttons.X, true);
            foreach (int f in Until(game, () => body.LinearVelocity.X < -450, 60)) yield return f;
            Assert.Equal(PlayerVision.LookingLeft, player.PlayerVision);
            foreach (int f in Until(game, () => player.BlueMana < 8, 60)) yield return f;
            pad.Press(Buttons.X, false);
            pad.SetLeftStick(Vector2.Zero);
        }

        [Fact]
        public void ShieldHoldsOffEnemiesAndSeedsThatKillWithoutIt()
        {
            GameHarness.Play(game => Shield(game));
        }

        static IEnumerable<int> Shield(PlatformerGame game)
        {
            foreach (int f in Enter(game)) yield return f;

            // G14: a walker walking into him kills him.
            Walker walker = Get<Walker>();
            Body walkerBody = BodyOf(walker);
            IEnumerable<int> Meet()
            {
                foreach (int f in Until(game, () => player.Alive && Math.Abs(walkerBody.Position.X - walker.Position.X) < 30)) yield return f;
                Put(Math.Sign(walkerBody.LinearVelocity.X) * 140, 5, walker);
            }
            foreach (int f in Meet()) yield return f;
            foreach (int f in Until(game, () => !player.Alive, 45)) yield return f;
            foreach (int f in Until(game, () => player.Alive, 60)) yield return f;
            Assert.True(walker.IsHostile);

            // G06: with B held the shield holds it off, and red drains.
            foreach (int f in Press(game, Buttons.B, true)) yield return f;
            foreach (int f in Meet()) yield return f;
            foreach (int f in Frames(game, 45)) yield return f;
            Assert.True(player.Alive);
            Assert.InRange(Math.Abs(walkerBody.Position.X - body.Position.X), 110, 140);
            Assert.True(player.RedMana < 8);

            // G06 and G14: a shooter's seed bursts on the shield, the next one kills.
            Shooter shooter = Get<Shooter>();
            List<Seed> seeds = GameHarness.Field<List<Seed>>(shooter, "seeds");
            Put(-250, 0, shooter);
            foreach (int f in Until(game, () => seeds.Any(s => !GameHarness.Field<bool>(s, "seedAlive") && s.SeedBody.Position.X - body.Position.X < 120), 400)) yield return f;
            Assert.True(player.Alive);

            // G06: the shield lasts only while red mana does.
            foreach (int f in Until(game, () => player.RedMana < 1, 600)) yield return f;
            foreach (int f in Frames(game, 2)) yield return f;
            Assert.False(GameHarness.Field<bool>(player, "sheildActive"));
            pad.Press(Buttons.B, false);
            foreach (int f in Until(game, () => !player.Alive, 400)) yield return f;
        }

        [Fact]
        public void StompsSaveEnemiesAndDeathRespawnsAtTheLastCheckpoint()
        {
            GameHarness.Play(game => Stomps(game));
        }

        static IEnumerable<int> Stomps(PlatformerGame game)
        {
            foreach (int f in Enter(game)) yield return f;

            // G14: landing on a walker, pusher or copycat saves it; a hopper is only defused.
            foreach ((object enemy, float top) in new[] { ((object)Get<Walker>(), 55f), (Get<Pusher>(), 125f), (Get<Copycat>(), 50f), (Get<Hopper>(), 80f) })
            {
                Put(0, -top - 70, enemy);
                body.LinearVelocity.X = BodyOf(enemy).LinearVelocity.X;
                foreach (int f in Until(game, () => !GameHarness.Field<bool>(enemy, "isHostile"), 90)) yield return f;
                Assert.True(body.LinearVelocity.Y < 0);
            }
            Assert.Equal(3, player.Enemies);
            Assert.True(player.Alive);

            // G16: walking through a checkpoint makes it the respawn point.
            Checkpoint checkpoint = level.checkpoints[1];
            Put(-150, 70, checkpoint);
            pad.SetLeftStick(Vector2.UnitX);
            foreach (int f in Until(game, () => GameHarness.Field<Checkpoint>(level, "lastCheckPoint") == checkpoint)) yield return f;
            pad.SetLeftStick(Vector2.Zero);

            // G15: the hazard pit kills, and half a second later he is back at the checkpoint.
            Put(4864, 300);
            foreach (int f in Until(game, () => !player.Alive, 60)) yield return f;
            foreach (int f in Until(game, () => player.Alive, 60)) yield return f;
            Assert.InRange(body.Position.X, checkpoint.Position.X - 5, checkpoint.Position.X + 5);
        }

        [Fact]
        public void OrbCrumblesItsGolemAndPropsCarryLiftBounceTurnAndKill()
        {
            GameHarness.Play(game => Props(game));
        }

        static IEnumerable<int> Props(PlatformerGame game)
        {
            foreach (int f in Enter(game)) yield return f;

            // G13: the orb pushed into the golem of its colour crumbles it, which then lets
            // everything through.
            ColorDoor door = Get<ColorDoor>();
            Put(-60, -10, Get<ColorOrb>());
            pad.SetLeftStick(Vector2.UnitX);
            foreach (int f in Until(game, () => door.DoorState == DoorState.Down, 120)) yield return f;
            foreach (int f in Until(game, () => !door.Geom.CollisionEnabled, 120)) yield return f;
            pad.SetLeftStick(Vector2.Zero);

            // G17: a propeller turns on its own.
            Body propeller = BodyOf(Get<Propeller>());
            float turn = propeller.Rotation;

            // A springboard dropped on throws him back up.
            Body board = BodyOf(Get<SpringBoard>());
            Put(50, -200, Get<SpringBoard>());
            foreach (int f in Until(game, () => board.Rotation > .2f, 60)) yield return f;
            foreach (int f in Until(game, () => body.LinearVelocity.Y < -120, 60)) yield return f;

            // A tilt tips under him, a swing swings and a wheel turns.
            foreach ((object prop, float x, float angle) in new[] { ((object)Get<Tilt>(), 80f, .15f), (Get<Swing>(), 80f, .05f), (Get<Wheel>(), 30f, .3f) })
            {
                Put(x, -110, prop);
                foreach (int f in Until(game, () => Math.Abs(MathHelper.WrapAngle(BodyOf(prop).Rotation)) > angle, 90)) yield return f;
            }
            Assert.NotEqual(turn, propeller.Rotation);

            // A fan lifts him.
            Put(0, -70, Get<Fan>());
            foreach (int f in Until(game, () => body.Position.Y < 200, 90)) yield return f;

            // Moving platforms let him through from below and carry him along on top.
            Put(0, 120, Get<HorizontalMoving>());
            foreach (int f in Frames(game, 2)) yield return f;
            Assert.False(Get<HorizontalMoving>().Geom.CollisionResponseEnabled);
            foreach (Sprite platform in new Sprite[] { Get<HorizontalMoving>(), Get<VerticalMoving>() })
            {
                Body platformBody = BodyOf(platform);
                Put(0, -70, platform);
                foreach (int f in Frames(game, 2)) yield return f;
                foreach (int f in Until(game, () => player.PlayerState == PlayerState.OnGround && player.PlayerAction == PlayerAction.Idle, 60)) yield return f;
                Vector2 start = platformBody.Position, offset = body.Position - start;
                foreach (int f in Until(game, () => Vector2.Distance(platformBody.Position, start) > 60, 200)) yield return f;
                Assert.True(Vector2.Distance(body.Position - platformBody.Position, offset) < 12);
            }

            // The spike propeller's strip kills.
            Put(0, 170, Get<SpikePropeller>());
            foreach (int f in Tap(game, Buttons.A)) yield return f;
            foreach (int f in Until(game, () => !player.Alive, 60)) yield return f;
        }

        [Fact]
        public void PigmentsFillPowersColourTheWorldAndRaiseCapacity()
        {
            GameHarness.Play(game => Pigments(game));
        }

        static IEnumerable<int> Pigments(PlatformerGame game)
        {
            foreach (int f in Enter(game)) yield return f;

            // G07: spending red lowers its meter.
            pad.Press(Buttons.B, true);
            foreach (int f in Until(game, () => player.RedMana == 6, 90)) yield return f;
            pad.Press(Buttons.B, false);
            yield return 1;
            Assert.True(GameHarness.Field<double>(level, "currentRedHeight") < 90);

            // G08 and G18: three pigments refill red, speed up its refill, colour in the sky, the
            // dirt and some objects, and bring in two music layers.
            Put(450, 370);
            pad.SetLeftStick(Vector2.UnitX);
            foreach (int f in Until(game, () => player.TotalPigmentsCollected == 3, 120)) yield return f;
            pad.SetLeftStick(Vector2.Zero);
            Assert.Equal(7, player.RedMana);
            Assert.Equal(.5, player.RedMultiplier);
            Assert.Equal(3, GameHarness.Field<int>(level, "musicLayer"));
            Assert.All(GameHarness.Field<List<Sprite>>(level, "threshold1Sprites"), s => Assert.True(s.Colored));
            Assert.Contains(level.worldObjects.Concat<object>(level.altWorldObjects).OfType<Sprite>(), s => s.Colored);

            // G07: the pool refills a point within 2 s and, once full, drops its multiplier.
            foreach (int f in Until(game, () => player.RedMana == 8, 130)) yield return f;
            foreach (int f in Frames(game, 2)) yield return f;
            Assert.Equal(0, player.RedMultiplier);

            // G09: the upgrade adds two to every pool's capacity.
            Put(0, 10, Get<PigmentUpgrade>());
            foreach (int f in Until(game, () => player.RedCapacity == 10, 30)) yield return f;
            Assert.Equal(10, player.YellowCapacity);
            Assert.Equal(10, player.BlueCapacity);
        }

        [Fact]
        public void IntroHoldsThePlayerCameraFollowsAndPauseExitsToTheMap()
        {
            GameHarness.Play(game => IntroCameraPause(game));
        }

        static IEnumerable<int> IntroCameraPause(PlatformerGame game)
        {
            foreach (int f in Enter(game, false)) yield return f;

            // G20: the stick does nothing until the title card is gone.
            pad.SetLeftStick(Vector2.UnitX);
            float spawn = body.Position.X;
            foreach (int f in Until(game, () => !player.Waiting, 600)) yield return f;
            Assert.InRange(body.Position.X, spawn - 1, spawn + 1);

            // The camera stays inside the level, then leads him as he runs.
            Camera camera = GameHarness.Field<Camera>(level, "camera");
            Assert.True(camera.Position.X > body.Position.X + 300);
            foreach (int f in Until(game, () => body.Position.X > 750)) yield return f;
            Assert.InRange(camera.Position.X - body.Position.X, 50, 250);
            Assert.True(camera.Layer1Matrix.Translation.X > camera.CameraMatrix.Translation.X);

            // Looking back for a second turns it round.
            pad.SetLeftStick(-Vector2.UnitX);
            foreach (int f in Until(game, () => camera.CameraState == CameraState.MovingLeft, 90)) yield return f;
            Assert.True(camera._cameraOffset.X > 0);
            pad.SetLeftStick(Vector2.Zero);

            // J16: Start pauses the level, then Exit to Map and OK lead to the map.
            foreach (int f in Tap(game, Buttons.Start)) yield return f;
            Assert.IsType<PauseMenuScreen>(GameHarness.Top(game));
            Vector2 paused = body.Position;
            foreach (int f in Tap(game, Buttons.DPadDown)) yield return f;
            foreach (int f in Tap(game, Buttons.A)) yield return f;
            Assert.IsType<MessageBoxScreen>(GameHarness.Top(game));
            Assert.Equal(paused, body.Position);
            foreach (int f in Tap(game, Buttons.A)) yield return f;
            foreach (int f in Until(game, () => GameHarness.Top(game) is MapScreen, 600)) yield return f;
        }
    }
}
