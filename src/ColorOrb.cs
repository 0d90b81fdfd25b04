/*
 * Places a rolling orb in the physics world: LoadContent builds a circle body and geometry at the
 * stored position and picks a texture by orb type. Update copies the simulated position back each
 * frame and turns the body by hand when it moves sideways. Draw renders the texture at that
 * position and angle. LoadContent has to run before Update or Draw, since both read the body or
 * texture it creates.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using KaleidoscopeShared;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Dynamics.Joints;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Collisions;

namespace LevelPipelineContent
{
    public class ColorOrb : IWorldObject, IEditor
    {
        #region Objects
        #region Physical
        [ContentSerializerIgnore]
        public Body Body;
        [ContentSerializerIgnore]
        public Geom Geom;
        #endregion
        #endregion

        #region Private Fields
        double rotation;

        Vector2 position;
        /// <summary>
        /// Position from the previous Update, compared with the new one to tell which way the orb
        /// moved this frame.
        /// </summary>
        Vector2 lastPosition;
        #endregion

        #region Public Accesors
        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }
        public Rectangle Rectangle
        {
            get;
            set;
        }
        public string TextureName
        {
            get;
            set;
        }

        public ColorOrbType ColorOrbType
        {
            get { return orbType; }
            set { orbType = value; }
        }
        #endregion

        #region Misc.
        [ContentSerializerIgnore]
        public Texture2D Texture { get; set; }
        ColorOrbType orbType;
        #endregion

        #region Temp
        /// <summary>
        /// Radius used for both the circle body and its geometry, so the collision shape matches
        /// the mass shape.
        /// </summary>
        float radius = 40;
        #endregion

        public ColorOrb()
        {

        }


        public void LoadContent(ContentManager content)
        {
            Body = BodyFactory.Instance.CreateCircleBody(Physics.Simulator, radius, 0.4f);
            Geom = GeomFactory.Instance.CreateCircleGeom(Physics.Simulator, Body, radius, 20);
            Body.LinearDragCoefficient = 2;
            Geom.FrictionCoefficient = 1f;
            Geom.RestitutionCoefficient = 0.1f;
            Geom.Tag = this;
            Geom.CollisionCategories = CollisionCategory.Cat22;
            // Collides with every category except 2, 3 and 9; the hopper mask excludes category
            // 22, so hoppers and orbs pass through each other.
            Geom.CollidesWith = CollisionCategory.All & ~(CollisionCategory.Cat2 | CollisionCategory.Cat3 | CollisionCategory.Cat9);
            Body.Position = position;

            // Only Purple, Orange and Green load a texture; any other value leaves Texture unset,
            // and Draw reads its size.
            switch (orbType)
            {
                case ColorOrbType.Purple:
                    Texture = content.Load<Texture2D>("Textures/global_orb_purple");
                    break;
                case ColorOrbType.Orange:
                    Texture = content.Load<Texture2D>("Textures/global_orb_orange");
                    break;
                case ColorOrbType.Green:
                    Texture = content.Load<Texture2D>("Textures/global_orb_green");
                    break;
            }
        }

        public void Update(GameTime gameTime)
        {
            lastPosition = position;
            position = Body.Position;

            // The 2-unit dead zone keeps small jitter from turning the orb: moving from X 100 to
            // 103 adds 0.08 rad, while moving from 100 to 101 adds nothing.
            if (position.X > lastPosition.X + 2)
            {
                Body.Rotation += 0.08f;
            }
            else if (position.X < lastPosition.X - 2)
            {
                Body.Rotation -= 0.08f;
            }

            rotation = Body.Rotation;
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(Texture, position, null, Color.White, (float)rotation, new Vector2(Texture.Width / 2, Texture.Height / 2), 0.5f, SpriteEffects.None, 0);
        }
    }
}
