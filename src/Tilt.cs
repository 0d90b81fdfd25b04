/*
 * A 200 by 40 plank that pivots about a point below it and is held toward a fixed angle by a stiff
 * angular spring. The body sits 45 pixels above the stored position, and Update adds the 45 back
 * when copying the body into the Sprite base for drawing.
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
    public class Tilt : Sprite, IWorldObject
    {
        double height = 40;
        double width = 200;

        [ContentSerializerIgnore]
        public Body Body;
        [ContentSerializerIgnore]
        public Geom Geom;
        FixedRevoluteJoint fixedRevoluteJoint;

        public Tilt()
        {
        }

        public override void LoadContent(ContentManager content)
        {
            base.LoadContent(content);

            Body = BodyFactory.Instance.CreateRectangleBody(Physics.Simulator, (float)width, (float)height, 1);
            Geom = GeomFactory.Instance.CreatePolygonGeom(Physics.Simulator, Body, Vertices.CreateSimpleRectangle((float)width, (float)height), 0);
            // The 45-pixel offset here is undone in Update, so Position keeps referring to the
            // same point.
            Body.Position = new Vector2(Position.X, Position.Y - 45.0f);
            Geom.FrictionCoefficient = 0.5f;
            Geom.Tag = this;
            // Geoms that share collision group 10 do not collide with one another.
            Geom.CollisionGroup = 10;
            Geom.CollisionCategories = CollisionCategory.Cat21;
            Geom.CollidesWith = CollisionCategory.All ^ CollisionCategory.Cat2 ^ CollisionCategory.Cat3 ^ CollisionCategory.Cat9;

            // The pivot is three plank heights, 120 pixels, below Position. That is 165 pixels
            // below the body centre, so the plank swings on a long arm.
            Vector2 jointOffset = new Vector2(0, ((float)height * 3.0f));
            fixedRevoluteJoint = JointFactory.Instance.CreateFixedRevoluteJoint(Physics.Simulator, Body, Position + jointOffset);


            // A stiffness of 1,000,000 and damping of 25,000 resist the body turning away from its
            // fixed angle.
            SpringFactory.Instance.CreateFixedAngleSpring(Physics.Simulator, Body, 1000000.0f, 25000.0f);
                                  
        }

        public override void Update(GameTime gameTime)
        {
            Rotation = Body.Rotation;
            Position = new Vector2(Body.Position.X, Body.Position.Y + 45.0f);

            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            base.Draw(spriteBatch);
        }
    }
}
