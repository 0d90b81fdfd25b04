/*
 * A disc of radius 50 pinned at its centre by a fixed revolute joint and turned directly by code.
 * Automatic adds a slow constant spin on each update. Interval makes half turns with four-second
 * pauses between them, with no start delay. Each frame, the body's rotation and position are
 * copied into the Sprite base so the inherited Draw shows the turned wheel.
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
    public class Wheel : Sprite, IWorldObject
    {
        private double radius = 50;
        private double rotationDelay = 4;
        private double defaultRotationDelay = 4;
        private bool halfTurn = false;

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
        
        public Wheel()
        {
        }

        public override void LoadContent(ContentManager content)
        {
            base.LoadContent(content);

            Body = BodyFactory.Instance.CreateCircleBody(Physics.Simulator, (float)radius, 1);            
            // The circle geom is approximated with 20 edges.
            Geom = GeomFactory.Instance.CreateCircleGeom(Physics.Simulator, Body, (float)radius, 20);
            Body.Position = Position;
            Geom.FrictionCoefficient = 0.5f;
            Geom.Tag = this;
            Geom.CollisionCategories = CollisionCategory.Cat21;
            Geom.CollidesWith = CollisionCategory.All ^ CollisionCategory.Cat2 ^ CollisionCategory.Cat3 ^ CollisionCategory.Cat9;
            // The joint holds the centre at the placed position and leaves only rotation free.
            fixedRevoluteJoint = JointFactory.Instance.CreateFixedRevoluteJoint(Physics.Simulator, Body, Position);                      
        }

        public override void Update(GameTime gameTime)
        {
            if (Automatic)
            {
                // This adds 0.01 radians per update, so a full turn takes about 629 updates.
                Body.Rotation += 0.01f;
            }

            if (Interval)
            {
                // Because intervalDelay starts at zero, the gate opens on the first update.
                intervalDelay -= gameTime.ElapsedGameTime.TotalSeconds;

                if (intervalDelay <= 0)
                {
                    // Each half turn waits four seconds and then advances 0.1 radians per update.
                    // After 32 updates the angle reaches 3.2 radians, about 183 degrees, which
                    // snaps to exactly 180 and restarts the wait.
                    rotationDelay -= gameTime.ElapsedGameTime.TotalSeconds;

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
                            // From 180, the second half needs 30 updates to pass 350, reaching
                            // about 352 degrees. It then snaps to 0, so the next cycle starts from
                            // there.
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

            // Copying into the Sprite base after rotating keeps the drawn image in step with the
            // body.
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
