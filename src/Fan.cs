/*
 * A static physics platform that pushes the player upward while the player's body center is inside
 * a column above it. LoadContent builds the body and the wind box from Position and FanHeight, so
 * both must be set before it runs. Update applies the force and keeps the drawn sprite on the
 * body.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using KaleidoscopeShared;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Factories;

namespace LevelPipelineContent
{
    public class Fan : Sprite, IAltWorldObject
    {
        [ContentSerializerIgnore]
        public Body Body;
        [ContentSerializerIgnore]
        public Geom Geom;
        private double height = 40;
        private double width = 200;
        private double fanHeight;
        private AABB windRange;
        private Vector2 windForce = new Vector2(0, -2200);

        public double FanHeight
        {
            get {return fanHeight;}
            set{fanHeight = value;}
        }

        public Fan()
        { }

        public override void LoadContent(ContentManager content)
        {
            Body = BodyFactory.Instance.CreateRectangleBody(Physics.Simulator, (float)width, (float)height, 1f);
            Geom = GeomFactory.Instance.CreatePolygonGeom(Physics.Simulator, Body, Vertices.CreateSimpleRectangle((float)width, (float)height), 0);
            Body.Position = Position;
            Geom.FrictionCoefficient = 0.5f;
            Geom.Tag = this;
            Body.IsStatic = true;
            Geom.CollisionGroup = 10;
            Geom.CollisionCategories = CollisionCategory.Cat21;
            Geom.CollidesWith = CollisionCategory.All & ~CollisionCategory.Cat2 & ~CollisionCategory.Cat3 & ~CollisionCategory.Cat9;

            // The wind box spans the 200-wide fan horizontally, from FanHeight above its center to
            // 40 below it. For example, Position (500, 300) with FanHeight 400 gives (400, -100)
            // to (600, 340). The box is fixed here and does not follow later moves.
            Vector2 downRightCorner = Vector2.Add(Position, new Vector2(100, 40));
            Vector2 upperLeftCorner = Vector2.Subtract(Position, new Vector2(100, (float)fanHeight));

            windRange = new AABB(upperLeftCorner,downRightCorner);

            base.LoadContent(content);
        }
        public void Update(GameTime gameTime, Player player)
        {
            // Only the body's center point is tested, and the upward force (negative Y) is applied
            // again on each Update while the player stays inside.
            if (windRange.Contains(player.PlayerBody.Position))
                player.PlayerBody.ApplyForce(ref windForce);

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
