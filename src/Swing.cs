/*
 * Builds a free-swinging platform that hangs from a fixed pivot: the dynamic body sits 100 units
 * below the stored Position and the joint is fixed 120 units above it, giving a 220-unit arm. Each
 * Update copies the body's angle and offset position back to the base sprite.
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
    public class Swing : Sprite, IWorldObject
    {
        #region Physical
        [ContentSerializerIgnore]
        public Body Body;
        [ContentSerializerIgnore]
        public Geom Geom;

        FixedRevoluteJoint fixedRevoluteJoint;
        #endregion

        #region Private Properties
        double height = 40;
        double width = 200;
        #endregion

        public Swing()
        {
        }
        public override void LoadContent(ContentManager content)
        {
            base.LoadContent(content);

            // Mass 5 and IsStatic false let contacts and forces swing the platform.
            Body = BodyFactory.Instance.CreateRectangleBody(Physics.Simulator, (float)width, (float)height, 5);
            Geom = GeomFactory.Instance.CreatePolygonGeom(Physics.Simulator, Body, Vertices.CreateSimpleRectangle((float)width, (float)height), 0);


            Body.Position = new Vector2(Position.X, Position.Y + 100);
            Geom.FrictionCoefficient = 0.5f;
            Body.LinearDragCoefficient = 1f;
            Geom.Tag = this;
            Body.IsStatic = false;
            Geom.CollisionCategories = CollisionCategory.Cat21;
            Geom.CollidesWith = CollisionCategory.All & ~(CollisionCategory.Cat2 | CollisionCategory.Cat3 | CollisionCategory.Cat9);
            // The pivot sits 220 units above the body centre; changing either offset changes the
            // arm length.
            fixedRevoluteJoint = JointFactory.Instance.CreateFixedRevoluteJoint(Physics.Simulator, Body, Position + new Vector2(0, -120));
        }

        public override void Update(GameTime gameTime)
        {
            Rotation = Body.Rotation;
            // Subtracting 100 undoes the load-time offset, so Position tracks the swinging body
            // and stays 100 units above its centre.
            Position = new Vector2(Body.Position.X, Body.Position.Y - 100);
            base.Update(gameTime);
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            base.Draw(spriteBatch);
        }
    }
}
