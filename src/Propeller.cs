/*
 * A static 200 by 40 bar pinned at its centre, which the code turns directly rather than through
 * forces. Update first counts down DelayTime. After that, Automatic adds a slow constant spin, and
 * Interval makes half turns separated by four-second pauses. Each frame, the body's rotation and
 * position are copied into the Sprite base so the inherited Draw shows them.
 */
using KaleidoscopeShared;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Dynamics.Joints;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics;

namespace LevelPipelineContent
{
    public class Propeller : Sprite, IWorldObject
    {
        double height = 40;
        double width = 200;
        double rotationDelay = 4;
        double defaultRotationDelay = 4;
        bool halfTurn = false;
        /// <summary>
        /// This holds the seconds before any rotation starts. It is counted down on each update and
        /// never reset, so the start delay happens once.
        /// </summary>
        double delayTime;

        [ContentSerializerIgnore]
        public Body Body;
        [ContentSerializerIgnore]
        public Geom Geom;
        FixedRevoluteJoint fixedRevoluteJoint;

        private bool interval = false;
        private bool automatic = false;
        private double intervalDelay;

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
        
        public Propeller()
        {
        }

        public override void LoadContent(ContentManager content)
        {
            base.LoadContent(content);

            Body = BodyFactory.Instance.CreateRectangleBody(Physics.Simulator, (float)width, (float)height, 1);
            Geom = GeomFactory.Instance.CreatePolygonGeom(Physics.Simulator, Body, Vertices.CreateSimpleRectangle((float)width, (float)height), 0);
            Body.Position = Position;
            Geom.FrictionCoefficient = 0.5f;
            Geom.Tag = this;
            // As a static body it is not moved by collisions, so its rotation changes only through
            // Update.
            Body.IsStatic = true;
            Geom.CollisionCategories = CollisionCategory.Cat21;
            // Removing Cat2 and Cat3 keeps copycats, hostile or befriended, from colliding with
            // the bar.
            Geom.CollidesWith = CollisionCategory.All ^ CollisionCategory.Cat2 ^ CollisionCategory.Cat3 ^ CollisionCategory.Cat9;
            fixedRevoluteJoint = JointFactory.Instance.CreateFixedRevoluteJoint(Physics.Simulator, Body, Position);
        }

        public override void Update(GameTime gameTime)
        {
            delayTime -= gameTime.ElapsedGameTime.TotalSeconds;

            if (delayTime <= 0)
            {
                if (Automatic)
                {
                    // This adds 0.01 radians per update. With Interval also on, both increments
                    // add up.
                    Body.Rotation += 0.01f;
                }

                if (Interval)
                {
                    intervalDelay -= gameTime.ElapsedGameTime.TotalSeconds;

                    // With intervalDelay at its default of zero, this gate is open from the first
                    // update that reaches it.
                    if (intervalDelay <= 0)
                    {
                        rotationDelay -= gameTime.ElapsedGameTime.TotalSeconds;

                        // Each half turn waits rotationDelay seconds and then turns 0.1 radians
                        // per update. From 0, it takes 32 updates to reach 3.2 radians, about 183
                        // degrees, which snaps to exactly 180.
                        if (rotationDelay <= 0)
                        {
                            Body.Rotation += 0.1f;
                            float degrees = MathHelper.ToDegrees(Body.Rotation);

                            if (!halfTurn)
                            {
                                if (degrees >= 180)
                                {
                                    Body.Rotation = MathHelper.ToRadians(180f);
                                    rotationDelay = defaultRotationDelay;
                                    halfTurn = true;
                                }
                            }
                            else
                            {
                                // The second half stops at 350 rather than 360. From 180 degrees
                                // it takes 30 updates to reach about 352, which snaps back to 0 so
                                // the cycle restarts there.
                                if (degrees >= 350)
                                {
                                    Body.Rotation = MathHelper.ToRadians(0);
                                    rotationDelay = defaultRotationDelay;
                                    halfTurn = false;
                                }
                            }
                        }
                    }
                }
            }

            // Copying after the rotation changes keeps the drawn sprite in step with the body.
            Rotation = Body.Rotation;
            Position = Body.Position;
            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            base.Draw(spriteBatch);
        }
    }
}
