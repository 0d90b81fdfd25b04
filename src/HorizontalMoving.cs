/*
 * A static physics rectangle that slides along X between two bounds set around its starting
 * position, pausing at each end and then reversing. LoadContent must run before Update, because it
 * creates Body and Geom and fixes the bounds from Position and Range. Each Update turns the pause
 * on at a bound, counts it down or moves the body, enables solid contact only while the player's
 * feet are above the body's Y, and pushes an idle touching player by the same step. The collision
 * and separation callbacks keep PlayerColliding up to date, using the Update tick counter to order
 * the events.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics;
using KaleidoscopeShared;

namespace LevelPipelineContent
{
    public class HorizontalMoving : Sprite, IAltWorldObject
    {
        [ContentSerializerIgnoreAttribute]
        public Body Body;

        [ContentSerializerIgnoreAttribute]
        public Geom Geom;

        /// <summary>
        /// Computed once in LoadContent from Position.X and range; changing Position or Range later
        /// does not move these bounds.
        /// </summary>
        private float minBoundry;
        private float maxBoundry;
        private double range;

        /// <summary>
        /// Ticks counts Update calls. TicksCollision stores the tick of the latest player contact,
        /// so a separation reported in that same tick does not clear PlayerColliding.
        /// </summary>
        private ulong Ticks;
        private ulong TicksCollision;
        [ContentSerializerIgnoreAttribute]
        public bool PlayerColliding;

        /// <summary>
        /// True while the platform pauses at a bound; no movement happens during that time.
        /// </summary>
        private bool waiting;

        public double Range
        {
            get { return range; }
            set { range = value; }
        }

        public double Speed
        {
            get { return speed; }
            set { speed = value; }
        }

        #region fields

        private double height = 40;

        private double width = 200;

        private double speed = 3.2;

        /// <summary>
        /// Seconds left in the current pause, counted down in Update and restored from
        /// resetWaitTime when the pause ends.
        /// </summary>
        private double waitTime = 1.5;

        private double resetWaitTime = 1.5;

        #endregion

        #region Initialization

        public HorizontalMoving()
        {

        }

        #endregion Initialization

        #region Load and UnLoad Content

        public override void LoadContent(ContentManager content)
        {
            base.LoadContent(content);

            // Body and geometry share the same width by height rectangle, so the contact shape
            // matches the body.
            Body = BodyFactory.Instance.CreateRectangleBody(Physics.Simulator, (float)width, (float)height, 1.0f);
            Geom = GeomFactory.Instance.CreatePolygonGeom(Physics.Simulator, Body, Vertices.CreateSimpleRectangle((float)width, (float)height), 0);
            Body.Position = Position;
            Geom.FrictionCoefficient = .5f;
            Geom.Tag = this;

            // A static body is not moved by the simulator; Update moves it by setting
            // Body.Position directly.
            Body.IsStatic = true;

            // Contact response starts off; Update switches it on only while the player's feet are
            // above the platform.
            Geom.CollisionResponseEnabled = false;
            Geom.CollisionCategories = CollisionCategory.Cat21;
            // Category 21 collides with every category except Cat2, Cat3 and Cat9.
            Geom.CollidesWith = CollisionCategory.All & ~CollisionCategory.Cat2 & ~CollisionCategory.Cat3 & ~CollisionCategory.Cat9;
            // Example: Position.X 500 and range 100 give bounds of 400 and 600.
            minBoundry = Position.X - (float)range;
            maxBoundry = Position.X + (float)range;

            Geom.OnCollision += OnCollision;
            Geom.OnSeparation += OnSeparation;

            // Only the sign of a Speed set before loading is kept; the magnitude is always reset
            // to 3.2, and a speed of zero becomes +3.2.
            if (speed < 0)
            {
                speed = -3.2;
            }
            else
            {
                speed = 3.2;
            }
        }

        #endregion

        #region Update and Draw

        public void Update(GameTime gameTime, Player player)
        {
            Ticks++;
            // At a bound the pause starts and the body steps back 6 units inside. With speed 3.2
            // an overshoot is at most 3.2, so after the step it sits at least 2.8 inside and does
            // not trigger again when it starts moving away. Example: max 600, X reaches 601.6, it
            // is moved to 595.6.
            if (Body.Position.X >= maxBoundry && !waiting)
            {
                waiting = true;
                Body.Position -= new Vector2(6, 0);
            }
            else if (Body.Position.X <= minBoundry && !waiting)
            {
                waiting = true;
                Body.Position += new Vector2(6, 0);
            }
            // The platform moves this update only if it is not pausing, also on the update a pause
            // ends.
            bool moving = !waiting;
            if (waiting)
            {
                // At 60 updates per second of 1/60 s each, the 1.5 s pause lasts about 90 updates.
                waitTime -= gameTime.ElapsedGameTime.TotalSeconds;
                if (waitTime <= 0)
                {
                    waiting = false;
                    waitTime = resetWaitTime;
                    // Reversing the direction here sends the platform back toward the other bound.
                    speed *= -1;
                }
            }
            else
            {
                Body.Position += new Vector2((float)speed, 0);
            }

            // Solid contact is enabled only while player.Feet is less than the body's Y; otherwise
            // response is off, so the platform does not push the player.
            if (player.Feet < Body.Position.Y)
            {
                Geom.CollisionResponseEnabled = true;
                // The player is pushed only while touching, idle and while the platform moved this
                // update, so it moves exactly as far as the platform did.
                if (PlayerColliding && player.PlayerAction == PlayerAction.Idle && moving)
                {
                    player.PlayerBody.Position += new Vector2((float)speed, 0);
                }
            }
            else
            {
                Geom.CollisionResponseEnabled = false;
            }
            // Copying the body state into the sprite lets the base Update and Draw use the physics
            // position.
            Rotation = Body.Rotation;
            Position = Body.Position;
           
            base.Update(gameTime);
        }

        /// <summary>
        /// Returning true keeps the contact; the tick stamp lets OnSeparation skip a separation
        /// reported in the same update.
        /// </summary>
        private bool OnCollision(Geom geom1, Geom geom2, ContactList list)
        {
            if (geom2.Tag is Player || geom1.Tag is Player)
            {
                TicksCollision = Ticks;
                PlayerColliding = true;
            }

            return true;
        }

        private void OnSeparation(Geom geom1, Geom geom2)
        {
            if (geom2.Tag is Player || geom1.Tag is Player)
            {
                // When contact and separation fall in the same tick, the collision wins and the
                // player stays marked as colliding.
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


        #endregion
    }
}
