/*
 * A platform that moves vertically between its starting Y minus Range and plus Range, pausing at
 * each end before it reverses. The body is static and is moved by setting its position directly
 * each update. Collision response is on only while the player's feet are above the platform's
 * centre, so the player can pass up through it and land on top. An idle player who is touching it
 * is carried along with it. LoadContent creates the body and fixes the bounds, so Range must be
 * set before it runs and Update must not run before it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics.Collisions;
using KaleidoscopeShared;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Factories;

namespace LevelPipelineContent
{
    public class VerticalMoving : Sprite, IAltWorldObject
    {
        /// <summary>
        /// Built in LoadContent rather than loaded from content.
        /// </summary>
        [ContentSerializerIgnore]
        public Body Body;
        [ContentSerializerIgnore]
        public Geom Geom;

        /// <summary>
        /// Size of the physics rectangle.
        /// </summary>
        double height = 40, width = 200;
        /// <summary>
        /// Speed is units per update. waitTime counts down the current pause and is refilled from
        /// resetWaitTime.
        /// </summary>
        double speed = 3.2, waitTime = 1.5, resetWaitTime = 1.5;
        float minBoundry;
        float maxBoundry;
        double range;
        /// <summary>
        /// Counts updates. TicksCollision records the tick of the last player contact so that
        /// OnSeparation can ignore a separation in the same tick.
        /// </summary>
        private ulong Ticks;
        private ulong TicksCollision;

        [ContentSerializerIgnore]
        public bool PlayerColliding;
        bool waiting;

        /// <summary>
        /// Distance from the starting Y to each turning point; only read in LoadContent.
        /// </summary>
        public double Range
        {
            get { return range; }
            set { range = value; }
        }

        /// <summary>
        /// Only its sign survives LoadContent, which sets the size to 3.2.
        /// </summary>
        public double Speed
        {
            get { return speed; }
            set { speed = value; }
        }
        public VerticalMoving()
        {

        }

        public override void LoadContent(ContentManager content)
        {
            base.LoadContent(content);

            Body = BodyFactory.Instance.CreateRectangleBody(Physics.Simulator, (float)width, (float)height, 1);
            Geom = GeomFactory.Instance.CreatePolygonGeom(Physics.Simulator, Body, Vertices.CreateSimpleRectangle((float)width, (float)height), 0f);

            Body.Position = Position;
            Geom.FrictionCoefficient = 0.5f;
            Geom.Tag = this;
            Body.IsStatic = true;
            Geom.CollisionResponseEnabled = false;
            Geom.CollisionCategories = CollisionCategory.Cat21;
            Geom.CollidesWith = CollisionCategory.All & ~(CollisionCategory.Cat2 | CollisionCategory.Cat3 | CollisionCategory.Cat9);
            // Example: a start Y of 500 with a range of 100 gives bounds of 400 and 600.
            minBoundry = Position.Y - (float)range;
            maxBoundry = Position.Y + (float)range;

            

            Geom.OnCollision += OnCollision;
            Geom.OnSeparation += OnSeparation;
            // A negative Speed starts the platform moving toward smaller Y.
            if (speed < 0)
            {
                speed = -3.2;
            }
            else
            {
                speed = 3.2;
            }
        }

        public void Update(GameTime gameTime, Player player)
        {
                Ticks++;
                // The 6-unit nudge back inside is larger than one 3.2 step, so once the pause ends
                // the next boundary test fails. Otherwise the platform would pause again and flip
                // back. Example: at 601 it moves to 595, waits, reverses, then moves to 591.8.
                if (Body.Position.Y >= maxBoundry && !waiting)
                {

                    waiting = true;
                    Body.Position -= new Vector2(0, 6f);

                }
                else if (Body.Position.Y <= minBoundry && !waiting)
                {

                    waiting = true;
                    Body.Position += new Vector2(0, 6f);

                }
                // The platform moves this update only if it is not pausing, also on the update a
                // pause ends.
                bool moving = !waiting;
                if (waiting)
                {
                    // Counts the 1.5-second pause down in game time; the reversal happens on the
                    // update where it reaches zero.
                    waitTime -= gameTime.ElapsedGameTime.TotalSeconds;
                    if (waitTime <= 0)
                    {
                        waiting = false;
                        waitTime = resetWaitTime;
                        speed *= -1;
                    }
                }
                else
                {
                    Body.Position += new Vector2(0, (float)speed);
                }
                // Smaller Y than the centre counts as above, and only then is the platform solid.
                if (player.Feet < Body.Position.Y)
                {
                    Geom.CollisionResponseEnabled = true;
                    // Moves the player by the same step as the platform, but only on updates where
                    // the platform itself moved.
                    if (PlayerColliding == true && player.PlayerAction == PlayerAction.Idle && moving)
                    {
                        player.PlayerBody.Position += new Vector2(0, (float)speed);
                    }
                }
                else
                {
                    Geom.CollisionResponseEnabled = false;

                }




            

            // Copies the body back to the sprite so drawing follows the physics position.
            Rotation = Body.Rotation;
            Position = Body.Position;
            base.Update(gameTime);
        }


        bool OnCollision(Geom geom1, Geom geom2, ContactList list)
        {
            if (geom2.Tag is Player || geom1.Tag is Player)
            {
                TicksCollision = Ticks;
                PlayerColliding = true;
            }
            return true;
        }
        void OnSeparation(Geom geom1, Geom geom2)
        {
            if (geom2.Tag is Player || geom1.Tag is Player)
            {
                // Because Ticks only advances in Update, a contact and a separation reported in
                // the same tick leave PlayerColliding true.
                if (TicksCollision < Ticks)
                {
                    PlayerColliding = false;
                }
            }
        }
        public override void Draw(SpriteBatch spriteBatch)
        {

            base.Draw(spriteBatch);

        }
    }
}
