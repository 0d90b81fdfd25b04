/*
 * Simulates a static bar pinned at its position that can spin steadily, swing in half turns with
 * pauses, or both, and kills the player on contact with a strip along one long side. LoadContent
 * creates the body, a solid platform geometry, a separate deadly geometry and the pivot joint.
 * Update advances the rotation after the start delay and copies the body's angle and position into
 * the base sprite before running the base update.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

using KaleidoscopeShared;

using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Dynamics.Joints;

namespace LevelPipelineContent
{
    public class SpikePropeller : Sprite, IWorldObject
    {
        [ContentSerializerIgnore]
        public Body Body;
        [ContentSerializerIgnore]
        public Geom Geom;
        /// <summary>
        /// Deadly strip 12 units shorter than the bar and 15 units tall, centred 30 units below the
        /// bar's centre in body space, just past the bar's 20-unit half-height.
        /// </summary>
        Geom deathGeom;

        FixedRevoluteJoint fixedRevoluteJoint;

        #region States
        /// <summary>
        /// When set to true, the spike will rotate to the 180 degree
        /// position and then back to the 0 degree position again.
        /// </summary>
        bool interval;

        bool automatic;

        /// <summary>
        /// Extra wait counted before the interval cycle; it starts at zero, so the cycle's own
        /// rotationDelay is the first pause.
        /// </summary>
        double intervalDelay;

        /// <summary>
        /// False while heading for 180 degrees, true while heading back round to 0.
        /// </summary>
        bool halfTurn;

        #endregion

        #region Public Properties
        public bool Automatic
        {
            get { return automatic; }
            set { automatic = value; }
        }
        public bool Interval
        {
            get { return interval; }
            set { interval = value; }
        }
        public double DelayTime
        {
            get { return delayTime; }
            set { delayTime = value; }
        }
        #endregion

        #region Private Properties

        double height = 40;
        double width = 200;
        double rotationDelay = 4;
        double defaultRotationDelay = 4;
        double delayTime = 0;

        #endregion

        public SpikePropeller()
        {
        }
        public override void LoadContent(ContentManager content)
        {
            base.LoadContent(content);

            Body = BodyFactory.Instance.CreateRectangleBody(Physics.Simulator, (float)width, (float)height, 1);
            Geom = GeomFactory.Instance.CreatePolygonGeom(Physics.Simulator, Body, Vertices.CreateSimpleRectangle((float)width, (float)height), 0);
            deathGeom = GeomFactory.Instance.CreatePolygonGeom(Physics.Simulator, Body, Vertices.CreateSimpleRectangle((float)width - 12, 15), new Vector2(0, 30), 0, 0);

            Body.Position = Position;
            Geom.FrictionCoefficient = 0.5f;
            Geom.Tag = this;
            deathGeom.Tag = this;
            Body.IsStatic = true;
            Geom.CollisionCategories = CollisionCategory.Cat21;
            Geom.CollidesWith = CollisionCategory.All & ~(CollisionCategory.Cat2 | CollisionCategory.Cat3 | CollisionCategory.Cat9);
            // Only the strip has a collision handler; the main geometry acts as a plain solid
            // surface.
            deathGeom.OnCollision += new CollisionEventHandler(OnDeathCollision);
            fixedRevoluteJoint = JointFactory.Instance.CreateFixedRevoluteJoint(Physics.Simulator, Body, Position);
        }

        public override void Update(GameTime gameTime)
        {
            delayTime -= gameTime.ElapsedGameTime.TotalSeconds;
            
            if (delayTime <= 0)
            {
                #region Rotate/Mode Switch

                // Automatic spin adds 0.01 rad per update, so its speed depends on the update
                // rate.
                if (Automatic)
                {
                    Body.Rotation += 0.01f;
                }

                if (Interval)
                {
                    intervalDelay -= gameTime.ElapsedGameTime.TotalSeconds;

                    if (intervalDelay <= 0)
                    {
                        rotationDelay -= gameTime.ElapsedGameTime.TotalSeconds;

                        // After each 4 s pause the bar turns 0.1 rad per update. From 0 it passes
                        // 180 degrees after 32 updates (about 183.3) and snaps to exactly 180,
                        // then pauses. From 180 it passes 350 degrees after 30 more updates (about
                        // 351.9) and snaps to 0.
                        if (rotationDelay <= 0)
                        {
                            Body.Rotation += 0.1f;

                            float degrees = MathHelper.ToDegrees(Body.Rotation);

                            if (!halfTurn && degrees >= 180)
                            {
                                Body.Rotation = MathHelper.ToRadians(180);
                                rotationDelay = defaultRotationDelay;
                                halfTurn = true;

                            }
                            else if (halfTurn && degrees >= 350)
                            {
                                Body.Rotation = MathHelper.ToRadians(0);
                                rotationDelay = defaultRotationDelay;
                                halfTurn = false;
                            }
                        }
                    }
                }

                #endregion
            }

            // Copies the simulated angle and position into the base sprite so it draws where the
            // body is.
            Rotation = Body.Rotation;
            Position = Body.Position;
            base.Update(gameTime);
        }

        #region Collisions
        private bool OnDeathCollision(Geom geom1, Geom geom2, ContactList list)
        {
            // Either geometry in the pair may be the player, so both tags are checked; returning
            // true keeps the contact.
            if(geom1.Tag is Player)
            {
                Player player = (Player)geom1.Tag;
                player.Alive = false;
            }
            else if (geom2.Tag is Player)
            {
                Player player = (Player)geom2.Tag;
                player.Alive = false;
            }
            return true;
        }
        #endregion

        public override void Draw(SpriteBatch spriteBatch)
        {
            base.Draw(spriteBatch);
        }
    }
}
