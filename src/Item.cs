using System;
using KaleidoscopeShared;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Factories;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace LevelPipelineContent
{
    /// <summary>
    /// An item that the player can pick up.
    /// </summary>
    public class Item : IEditor
    {
        #region Variables

        /// <summary>
        /// The bodies
        /// </summary>
        [ContentSerializerIgnore]
        public Body itemBody;

        /// <summary>
        /// The geoms
        /// </summary>
        [ContentSerializerIgnore]
        public Geom itemGeom;

        /// <summary>
        /// The position of the item
        /// </summary>
        private Vector2 position;

        private double rotation;

        /// <summary>
        /// The rectangle of the item
        /// </summary>
        public Rectangle Rectangle { get; set; }

        private Texture2D texture;

        /// <summary>
        /// The name of the texture
        /// </summary>
        public String TextureName { get; set; }

        [ContentSerializerIgnore]
        public bool Collected;

        [ContentSerializerIgnore]
        public Rectangle DestinationRectangle;

        [ContentSerializerIgnore]
        public ItemType ItemType;

        /// <summary>
        /// Position of the item
        /// </summary>
        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        /// <summary>
        /// Rotation of the item
        /// </summary>
        public double Rotation
        {
            get { return rotation; }
            set { rotation = value; }
        }

        private double scale = 1;

        /// <summary>
        /// Scale of the item
        /// </summary>
        public double Scale
        {
            get { return scale; }
            set { scale = value; }
        }

        /// <summary>
        /// If the item is selected in the editor
        /// </summary>
        [ContentSerializerIgnore]
        public bool Editor { get; set; }

        /// <summary>
        /// The texture of the item
        /// </summary>
        [ContentSerializerIgnore]
        public Texture2D Texture
        {
            get { return texture; }
            set { texture = value; }
        }

        #endregion

        /// <summary>
        /// Basic constructor
        /// </summary>
        public Item()
        {
        }

        /// <summary>
        /// Item constructor
        /// </summary>
        /// <param name="_position"></param>
        /// <param name="_rotation"></param>
        /// <param name="_scale"></param>
        public Item(Vector2 _position, double _rotation, double _scale)
        {
            position = _position;
            rotation = _rotation;
            scale = _scale;
        }

        /// <summary>
        /// Load the content of the items body and texture
        /// </summary>
        /// <param name="content"></param>
        public virtual void LoadContent(ContentManager content)
        {
            // The physics shape is always a 30 by 30 box regardless of Scale or the texture size,
            // so the pickup area does not grow with a scaled sprite.
            itemBody = BodyFactory.Instance.CreateRectangleBody(Physics.Simulator, 30, 30, 0.5f);
            itemGeom = GeomFactory.Instance.CreatePolygonGeom(Physics.Simulator, itemBody, Vertices.CreateSimpleRectangle(30,30), 0);

            itemBody.Position = position;
            itemBody.Rotation = (float)rotation;
            itemBody.IgnoreGravity = true;
            // Response is off so the player passes through the item; collision stays on so
            // OnCollision still fires and can set Collected.
            itemGeom.CollisionResponseEnabled = false;
            itemGeom.CollisionEnabled = true;

            itemGeom.CollisionCategories = CollisionCategory.Cat4;
            // Category 4 is excluded by the walker and pusher masks, and this mask excludes their
            // categories 2 and 3, so enemies never touch items.
            itemGeom.CollidesWith = CollisionCategory.All & ~CollisionCategory.Cat2 & ~CollisionCategory.Cat3;

            itemGeom.RestitutionCoefficient = 1.0f;
            itemBody.LinearDragCoefficient = 2.0f;
            itemGeom.FrictionCoefficient = 0.5f;

            // The tag lets other collision handlers recognise this geom as an Item.
            itemGeom.Tag = this;
            itemGeom.OnCollision += new CollisionEventHandler(OnCollision);

            // TextureName must be set before loading; the path is "Textures/" plus the name, with
            // no extension.
            texture = content.Load<Texture2D>(@"Textures/" + TextureName);
        }

        /// <summary>
        /// Updates the items if required. Object dependent. Overide to add functionality
        /// </summary>
        /// <param name="gameTime"></param>
        public virtual void Update(GameTime gameTime) { }

        /// <summary>
        /// If the player collides with the item
        /// </summary>
        /// <param name="geom1"></param>
        /// <param name="geom2"></param>
        /// <param name="list"></param>
        /// <returns></returns>
        public bool OnCollision(Geom geom1, Geom geom2, ContactList list)
        {
            // Either geom may be the player depending on which side reported the contact, so both
            // tags are checked.
            if ((geom2.Tag is Player) || (geom1.Tag is Player))
            {
                // This only flags the item; the owner is expected to see Collected and call
                // PickedUp. Returning true keeps the contact, though response is off.
                Collected = true;
            }
            return true;
        }

        /// <summary>
        /// When the player picks up the item. Overide to add unique functionality.
        /// </summary>
        /// <param name="player"></param>
        public virtual void PickedUp(Player player) 
        {
            // After this call itemBody is disposed and texture is null, so Draw outside the editor
            // skips the item; calling PickedUp twice disposes the body again.
            itemBody.Dispose();
            texture = null;
        }

        /// <summary>
        /// Draw the item
        /// </summary>
        /// <param name="spriteBatch"></param>
        public void Draw(SpriteBatch spriteBatch)
        {
            // In the editor the item draws from its stored position and rotation because no body
            // exists until LoadContent runs.
            if (Editor)
            {
                int width = (int)(texture.Width * scale);
                int height = (int)(texture.Height * scale);

                // DestinationRectangle is centred on the position, for example a 64 by 32 texture
                // at scale 1 and position (100,50) gives (68,34,64,32).
                DestinationRectangle = new Rectangle((int)(position.X) - width / 2, (int)(position.Y) - height / 2,
                    width, height);

                // Adding back half the size puts the draw point at the centre again, and the
                // origin of half the texture size makes rotation pivot about the centre.
                spriteBatch.Draw(texture, new Rectangle(DestinationRectangle.X + width / 2, DestinationRectangle.Y + height / 2,
                    width, height), null, Color.White, (float)rotation,
                    new Vector2(texture.Width / 2, texture.Height / 2),
                    SpriteEffects.None, 1f);
            }
            else if (texture != null)
            {
                int width = (int)(texture.Width * scale);
                int height = (int)(texture.Height * scale);

                // In play the body position and rotation drive the sprite, so any physics movement
                // shows on screen.
                DestinationRectangle = new Rectangle((int)(itemBody.Position.X) - width / 2, (int)(itemBody.Position.Y) - height / 2,
                    width, height);

                spriteBatch.Draw(texture, new Rectangle(DestinationRectangle.X + width / 2, DestinationRectangle.Y + height / 2,
                    width, height), null, Color.White, itemBody.Rotation,
                    new Vector2(texture.Width / 2, texture.Height / 2),
                    SpriteEffects.None, 1f);
            }
        }
    }
}
