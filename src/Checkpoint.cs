/*
 * Marks a region that reports whether the player is inside it. LoadContent builds a tall 150 by
 * 800 sensor body in the shared physics simulator at the stored position. The collision and
 * separation handlers set and clear Activated while a geom tagged as Player overlaps it, and Draw
 * centres the assigned texture on the body. Position must be set before LoadContent, and Texture
 * must be assigned before the first Draw, because LoadContent does not load it.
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
    public class Checkpoint : IEditor
    {
        [ContentSerializerIgnore]
        public Body Body;
        [ContentSerializerIgnore]
        public Geom Geom;

        Vector2 position;
        Texture2D texture;
        string textureName;

        /// <summary>
        /// Other code reads this to tell whether the player currently overlaps the sensor. It is
        /// not serialized, so each load starts with it false.
        /// </summary>
        [ContentSerializerIgnore]
        public bool Activated = false;

        [ContentSerializerIgnore]
        public Rectangle DestinationRectangle;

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
            get { return textureName; }
            set { textureName = value; }
        }

        [ContentSerializerIgnore]
        public Texture2D Texture
        {
            get { return texture; }
            set { texture = value; }
        }

        public Checkpoint()
        {
        }

        public void LoadContent(ContentManager content)
        {
            // Position reaches the physics body only here, so changing Position after LoadContent
            // leaves the body where it was.
            Body = BodyFactory.Instance.CreateRectangleBody(Physics.Simulator, 150, 800, 1);
            Geom = GeomFactory.Instance.CreatePolygonGeom(Physics.Simulator, Body, Vertices.CreateSimpleRectangle(150, 800), 0f);
            Body.Position = position;
            Body.IgnoreGravity = true;
            // With collision response off, the player passes through, but the collision and
            // separation events still fire, and those events drive Activated.
            Geom.CollisionResponseEnabled = false;
            Geom.CollisionEnabled = true;
            Geom.RestitutionCoefficient = 1f;
            Body.LinearDragCoefficient = 2f;
            Geom.FrictionCoefficient = 0.5f;
            Geom.Tag = this;
            Geom.OnCollision += new CollisionEventHandler(OnCollision);
            Geom.OnSeparation += new SeparationEventHandler(OnSeparation);
        }

        public bool OnCollision(Geom geom1, Geom geom2, ContactList list)
        {
            // The player may be either geom of the pair, so both tags are checked.
            if (geom2.Tag is Player || geom1.Tag is Player)
            {
                Activated = true;
            }

            return true;
        }

        public void OnSeparation(Geom geom1, Geom geom2)
        {
            if (geom2.Tag is Player || geom1.Tag is Player)
            {
                Activated = false;
            }
        }

        public void Draw(SpriteBatch spriteBatch)
        {

            int width = texture.Width;
            int height = texture.Height;

            // This stores the unrotated on-screen bounds. For example, a 150 by 800 texture on a
            // body at (1000, 400) gives (925, 0, 150, 800).
            DestinationRectangle = new Rectangle((int)Body.Position.X - width / 2, (int)Body.Position.Y - height / 2, width, height);

            // Adding the half size back and using the texture centre as origin puts the image
            // centre on the body, so the image rotates about that point.
            spriteBatch.Draw(texture, new Rectangle(DestinationRectangle.X + width / 2, DestinationRectangle.Y + height / 2, width, height), null, Color.White, Body.Rotation, new Vector2(texture.Width / 2, texture.Height / 2), SpriteEffects.None, 1f);
        }
    }
}
