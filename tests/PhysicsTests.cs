/*
 * Checks the Farseer Physics behaviour the game relies on, in its units of pixels with Y down.
 * Each test gets a simulator with gravity 1500 toward positive Y. Box adds a rectangular body and
 * a matching polygon geom to it, and Run advances it in fixed 0.02 steps. The tests build a few
 * boxes, set static flags, collision response, categories, groups, events or a joint, run some
 * steps and assert positions, rotation or the order of events.
 */
using System;
using System.Collections.Generic;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;
using Microsoft.Xna.Framework;
using Xunit;

namespace LevelPipelineContent.Tests
{
    /// <summary>
    /// The physics rules the game rests on, in its units: pixels, Y down, gravity 1500, 0.02 s steps.
    /// </summary>
    public class PhysicsTests
    {
        #region Helpers

        /// <summary>
        /// xUnit creates a new instance of the class for each test, so no bodies carry over between
        /// tests.
        /// </summary>
        readonly PhysicsSimulator simulator = new PhysicsSimulator(new Vector2(0, 1500));

        Body Box(float width, float height, Vector2 position, bool isStatic, out Geom geom)
        {
            // The body gets mass 1; the geom is built on the same width and height, so it covers
            // the body exactly.
            Body body = BodyFactory.Instance.CreateRectangleBody(simulator, width, height, 1);
            geom = GeomFactory.Instance.CreatePolygonGeom(simulator, body, Vertices.CreateSimpleRectangle(width, height), 0);
            // Position and the static flag are set after the geom is attached.
            body.Position = position;
            body.IsStatic = isStatic;
            return body;
        }

        void Run(int steps)
        {
            for (int i = 0; i < steps; i++)
            {
                simulator.Update(.02f);
            }
        }

        #endregion

        [Fact]
        public void PlayerLandsAndRestsOnStaticTerrain()
        {
            Geom geom;
            // The ground spans y 500..608 (554 ± 54); a player 100 tall rests with its centre at
            // 500 − 50 = 450, which is what the assertion expects within half a pixel.
            Box(1280, 108, new Vector2(640, 554), true, out geom);
            Body player = Box(40, 100, new Vector2(640, 300), false, out geom);
            // Infinite inertia keeps the player from turning, and drag damps any bounce.
            player.MomentOfInertia = float.PositiveInfinity;
            player.LinearDragCoefficient = 2;

            // 100 steps give 2 s to fall and settle; 50 more check that it stays put with no
            // vertical speed.
            Run(100);
            float restingY = player.Position.Y;
            Run(50);

            Assert.InRange(restingY, 449.5f, 450.5f);
            Assert.Equal(restingY, player.Position.Y, 2);
            Assert.Equal(0, player.LinearVelocity.Y, 1);
        }

        [Fact]
        public void SensorReportsContactsButPushesNothing()
        {
            Geom terrain, sensor;
            Box(1280, 108, new Vector2(640, 554), true, out terrain);
            Body body = Box(40, 100, new Vector2(640, 400), false, out sensor);
            // With response off, the geom still reports contacts but is not pushed, so collisions
            // are counted on more than one step while the body falls on through the ground.
            sensor.CollisionResponseEnabled = false;
            int collisions = 0;
            sensor.OnCollision += (geom, other, contacts) =>
            {
                collisions++;
                return true;
            };

            Run(40);

            Assert.True(collisions > 1);
            Assert.True(body.Position.Y > 600, "the sensor body falls through the terrain");
        }

        /// <summary>
        /// Row 1 collides because B accepts A's Cat1; in row 2 neither accepts the other's
        /// category; rows 3 and 4 accept all categories, and only the equal non-zero group 10 stops
        /// the pair.
        /// </summary>
        [Theory]
        [InlineData(CollisionCategory.Cat1, CollisionCategory.None, CollisionCategory.Cat2, CollisionCategory.Cat1, 0, 0, true)]
        [InlineData(CollisionCategory.Cat1, CollisionCategory.Cat3, CollisionCategory.Cat2, CollisionCategory.Cat3, 0, 0, false)]
        [InlineData(CollisionCategory.All, CollisionCategory.All, CollisionCategory.All, CollisionCategory.All, 10, 10, false)]
        [InlineData(CollisionCategory.All, CollisionCategory.All, CollisionCategory.All, CollisionCategory.All, 10, 4, true)]
        public void PairCollidesWhenEitherAcceptsTheOtherAndGroupsDiffer(CollisionCategory categoriesA, CollisionCategory collidesWithA,
            CollisionCategory categoriesB, CollisionCategory collidesWithB, int groupA, int groupB, bool collides)
        {
            Geom a, b;
            // The boxes span x -50..50 and 0..100 and overlap, and they ignore gravity, so one
            // step shows whether the pair collides.
            Box(100, 100, Vector2.Zero, false, out a).IgnoreGravity = true;
            Box(100, 100, new Vector2(50, 0), false, out b).IgnoreGravity = true;
            a.CollisionCategories = categoriesA;
            a.CollidesWith = collidesWithA;
            a.CollisionGroup = groupA;
            b.CollisionCategories = categoriesB;
            b.CollidesWith = collidesWithB;
            b.CollisionGroup = groupB;
            bool collided = false;
            // The assignment's value, true, is what the handler returns.
            a.OnCollision += (geom, other, contacts) => collided = true;

            Run(1);

            Assert.Equal(collides, collided);
        }

        [Fact]
        public void SeparationIsRaisedOnceAfterTheStepsCollisions()
        {
            Geom wall, first, second;
            // The wall spans -50..50; first spans 45..65 and overlaps it on the first step, while
            // second starts far off.
            Box(100, 100, Vector2.Zero, true, out wall);
            Body firstBody = Box(20, 20, new Vector2(55, 0), false, out first);
            Body secondBody = Box(20, 20, new Vector2(500, 0), false, out second);
            firstBody.IgnoreGravity = secondBody.IgnoreGravity = true;
            first.CollisionResponseEnabled = second.CollisionResponseEnabled = false;
            List<string> events = new List<string>();
            first.OnSeparation += (geom, other) => events.Add("first separates");
            second.OnCollision += (geom, other, contacts) =>
            {
                events.Add("second collides");
                return true;
            };

            Run(1);
            // First moves clear and second now spans -65..-45 against the wall's left side, so the
            // next step has one new contact and one ended contact.
            firstBody.Position = new Vector2(500, 0);
            secondBody.Position = new Vector2(-55, 0);
            Run(5);

            // Within that step, second's collision must be raised before first's separation, and
            // the separation only once over five steps.
            Assert.Equal(new[] { "second collides", "first separates" }, events.GetRange(0, 2));
            Assert.Single(events, "first separates");
        }

        [Fact]
        public void MovedStaticBodyCarriesItsGeomAndPushesBodiesOut()
        {
            Geom bar, box;
            Body barBody = Box(200, 40, Vector2.Zero, true, out bar);
            // The box spans x 495..515 and y 60..80, outside the bar as it starts.
            Body boxBody = Box(20, 20, new Vector2(505, 70), false, out box);
            boxBody.IgnoreGravity = true;

            // After the move and a quarter turn, the bar spans x 480..520 and y -100..100 and
            // covers the box.
            barBody.Position = new Vector2(500, 0);
            barBody.Rotation = MathHelper.PiOver2;
            Run(30);

            // Pushed out past x 529, near the bar's right edge 520 plus the box's half width 10,
            // with Y kept at 70.
            Assert.True(boxBody.Position.X > 529, "pushed out of the bar, which now stands upright at x 480..520");
            Assert.Equal(70, boxBody.Position.Y, 0);
        }

        [Fact]
        public void PinnedBodyOnlyTurnsAboutItsAnchor()
        {
            Geom geom;
            Body plank = Box(200, 40, Vector2.Zero, false, out geom);
            // The joint pins the plank's left end, at (-100, 0), to that point in the world.
            JointFactory.Instance.CreateFixedRevoluteJoint(simulator, plank, new Vector2(-100, 0));

            Run(20);

            // The left end is the centre minus half the length (100) along the plank's rotation.
            Vector2 end = plank.Position - 100 * new Vector2((float)Math.Cos(plank.Rotation), (float)Math.Sin(plank.Rotation));
            Assert.True(Vector2.Distance(end, new Vector2(-100, 0)) < 1, "the pinned end stays on the anchor");
            // Gravity swings the free end down, so after 0.4 s the rotation must be between 0.5
            // and π.
            Assert.InRange(plank.Rotation, 0.5f, MathHelper.Pi);
        }
    }
}
