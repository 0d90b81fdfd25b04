using KaleidoscopeShared;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Dynamics.Joints;

namespace LevelPipelineContent
{
    /// <summary>
    /// Represents Blueprints for the springboard object.
    /// </summary>
    public class SpringBoard : Sprite, IWorldObject
    {
        #region Initialzation

        double height = 40;
        double width = 200;
        [ContentSerializerIgnore]
        public Body Body;
        [ContentSerializerIgnore]
        public Geom Geom;
        FixedRevoluteJoint fixedRevoluteJoint;
        bool left = true;

        public SpringBoard()
        {

        }

        #endregion Initialzation

        #region Properties

        public bool Left
        {
            get { return left; }
            set { left = value; }
        }

        #endregion Properties

        #region Content

        /// <summary>
        /// Load the springboard and set its attachment and spring attributes.
        /// </summary>
        /// <param name="content"></param>
        public override void LoadContent(ContentManager content)
        {
            // The base call loads the texture before the physics body is built.
            base.LoadContent(content);

            //Set the body and geom values.
            Body = BodyFactory.Instance.CreateRectangleBody(Physics.Simulator, (float)width, (float)height, 1f);
            // The board is 200 x 40 with mass 1, and its geometry uses the same rectangle.
            Geom = GeomFactory.Instance.CreatePolygonGeom(Physics.Simulator, Body, Vertices.CreateSimpleRectangle((float)width, (float)height), 0);
            Body.Position = Position;
            Geom.FrictionCoefficient = 0.5f;
            Geom.Tag = this;

            //Set collision rules
            Geom.CollisionGroup = 10;
            Geom.CollisionCategories = CollisionCategory.Cat21;
            // The board collides with everything except categories 2, 3 and 9.
            Geom.CollidesWith = CollisionCategory.All & ~(CollisionCategory.Cat2 | CollisionCategory.Cat3 | CollisionCategory.Cat9);

            //Create the revolute joint.
            Vector2 anchor = new Vector2((float)width / 2, 0);
            if (left)
                fixedRevoluteJoint = JointFactory.Instance.CreateFixedRevoluteJoint(Physics.Simulator, Body, Position - anchor);
            else
                fixedRevoluteJoint = JointFactory.Instance.CreateFixedRevoluteJoint(Physics.Simulator, Body, Position + anchor);

            //Set spring (factory only available in farseer 2.x).
            SpringFactory.Instance.CreateFixedAngleSpring(Physics.Simulator, Body, 2500000.0f, 25000.0f);
        }

        #endregion Content

        #region Update

        /// <summary>
        /// Update
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            //Have to use this because true rotations are broken when joined to static body via revolute joint.
            if (left)
            {
                // The sprite's rotation and offset are nudged to line the art up with the body.
                // The right-hand side mirrors the signs.
                Rotation = Body.Rotation - .09f;
                Position = new Vector2(Body.Position.X + 18, Body.Position.Y - 15);
            }
            else
            {
                Rotation = Body.Rotation + .09f;
                Position = new Vector2(Body.Position.X - 18, Body.Position.Y - 15);
            }
            // Runs after Rotation and Position are set, so sway and fade build on this frame's
            // physics values.
            base.Update(gameTime);
        }

        #endregion Update

        #region Draw

        /// <summary>
        /// Draw, uses base draw. Fixed position and rotation values.
        /// </summary>
        public override void Draw(SpriteBatch spriteBatch)
        {
            base.Draw(spriteBatch);
        }

        #endregion Draw
    }
}
