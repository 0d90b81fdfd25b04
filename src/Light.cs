/*
 * A decorative sprite placed in the level editor, loaded by asset name from the Textures folder
 * and drawn centred on its position with its own rotation, scale, flip effects and transparency.
 * Draw recomputes DestinationRectangle from the texture size and scale each time, so the stored
 * bounds follow the last drawn size.
 */
using System.Linq;
using KaleidoscopeShared;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Dynamics.Joints;
using System.Xml.Serialization;

namespace LevelPipelineContent
{
    public class Light : IEditor
    {
        string assetName;
        Vector2 position;
        double rotation;
        /// <summary>
        /// Scale and alpha default to 1, so a light built with the empty constructor draws at
        /// texture size and fully opaque.
        /// </summary>
        double scale = 1.0f;
        double alpha = 1.0f;
        /// <summary>
        /// Holds the unrotated bounds from the most recent Draw; it stays empty until the first
        /// Draw.
        /// </summary>
        Rectangle destinationRect;
        Vector2 origin;

        SpriteEffects spriteEffects;
        [ContentSerializerIgnore]
        public bool Moving;

        // Contructors
        public Light()
        { }

        /// <summary>
        /// The texture is not loaded here; LoadContent must run before Draw.
        /// </summary>
        public Light(string assetName, Vector2 position, double rotation, double scale, SpriteEffects spriteEffects, double alpha)
        {
            this.assetName = assetName;
            this.position = position;
            this.rotation = rotation;
            this.scale = scale;
            this.spriteEffects = spriteEffects;
            this.alpha = alpha;
        }

        // Properties
        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        // Gives the editor access to be able to drag a light around.
        #region editor params
        public Rectangle Rectangle { get; set; }

        public string TextureName
        {
            get { return assetName; }
            set { assetName = value; }
        }

        public double Rotation
        {
            get { return rotation; }
            set { rotation = value; }
        }

        public double Scale
        {
            get { return scale; }
            set { scale = value; }
        }

        public SpriteEffects Effects
        {
            get { return spriteEffects; }
            set { spriteEffects = value; }
        }

        public double Alpha
        {
            get { return alpha; }
            set { alpha = value; }
        }

        [ContentSerializerIgnore]
        public Rectangle DestinationRectangle
        {
            get { return destinationRect; }
            set { destinationRect = value; }
        }

        [ContentSerializerIgnore]
        public Texture2D Texture { get; set; }
        #endregion

        // Methods
        public void LoadContent(ContentManager Content)
        {
            // The asset name is relative to the Textures folder, so it must not include that
            // prefix.
            Texture = Content.Load<Texture2D>("Textures/" + assetName);
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            // Resizes image while keeping it from moving as you make it larger.
            int width = (int)(Texture.Width * scale);
            // For a 200 by 100 texture at scale 0.5 this gives 100 by 50; at position (400, 300)
            // the bounds become (350, 275, 100, 50).
            int height = (int)(Texture.Height * scale);

            this.destinationRect =
                new Rectangle((int)position.X - (width / 2), (int)position.Y - (height / 2), width, height);

            // The destination-rectangle overload takes the origin in texture pixels.
            this.origin = new Vector2(Texture.Width / 2, Texture.Height / 2);

            // Shifting back by half the size puts the rectangle's corner at the position itself,
            // (400, 300) in the example, which is where the texture-centre origin lands, so the
            // sprite stays centred there as it rotates or grows.
            Rectangle drawRectangle = new Rectangle(
                destinationRect.X + (width / 2),
                destinationRect.Y + (height / 2),
                width, height);

            // Multiplying by alpha clamps it to 0..1.
            spriteBatch.Draw(Texture, drawRectangle, null, Color.White * (float)alpha, (float)rotation, origin, spriteEffects, 1);
        }
    }
}
