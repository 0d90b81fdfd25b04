/*
 * A static rectangular block of level terrain with a Farseer body and geom; a Hazard block marks
 * any Player touching it as not alive. LoadContent must run before collisions work, and it reads
 * Width and Height, so these must be set first. Draw only blits Texture at Position, so Texture
 * must be assigned elsewhere because LoadContent does not load it.
 */
using System;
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
    public class Terrain : IEditor
    {
        FarseerGames.FarseerPhysics.Dynamics.Body body;
        FarseerGames.FarseerPhysics.Collisions.Geom geom;
        Vector2 position;
        TerrainType terrainType;

        /// <summary>
        /// These sizes are read only in LoadContent to build the body and geom; they are not saved
        /// with the level.
        /// </summary>
        [ContentSerializerIgnore]
        public float Width = 128, Height = 108;
        [ContentSerializerIgnore]
        public bool PlayerColliding;

        public Terrain()
        {

        }

        public void LoadContent(ContentManager Content)
        {
            body = BodyFactory.Instance.CreateRectangleBody(Physics.Simulator, Width, Height, 1);
            // The body sits at Position plus (64, 74), a fixed offset that does not follow Width
            // or Height.
            body.Position = new Vector2(position.X + 64, position.Y + 74);
            body.IsStatic = true;
            body.IsAutoIdle = true;
            // Body settings for a block that never moves.
            body.MinimumVelocity = 50;

            // Zero restitution means nothing bounces off the block, and the low friction lets the
            // player slide along it.
            geom = GeomFactory.Instance.CreatePolygonGeom(Physics.Simulator, body, Vertices.CreateSimpleRectangle(Width, Height), 0);
            geom.RestitutionCoefficient = 0.0f;
            geom.FrictionCoefficient = 0.1f;
            geom.Tag = this;
            // Farseer does not test geoms that share a non-zero collision group, so terrain blocks
            // never collide with one another.
            geom.CollisionGroup = 10;

            geom.OnCollision += new CollisionEventHandler(OnCollision);
        }

        public bool OnCollision(Geom geom1, Geom geom2, ContactList list)
        {
            // Only Hazard terrain acts on a Player; the player's geom may come in as either
            // argument.
            if (terrainType == TerrainType.Hazard)
            {
                if (geom1.Tag is Player)
                {
                    ((Player)geom1.Tag).Alive = false;
                }
                else if (geom2.Tag is Player)
                {
                    ((Player)geom2.Tag).Alive = false;
                }
            }
            // True lets the contact go ahead, so a hazard still blocks the player as solid ground
            // even as it kills.
            return true;
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            spriteBatch.Draw(Texture, position, Color.White);
        }

        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        #region editor params
        public Rectangle Rectangle { get; set; }

        public string TextureName { get; set; }

        public TerrainType Type
        {
            get { return terrainType; }
            set { terrainType = value; }
        }

        [ContentSerializerIgnore]
        public FarseerGames.FarseerPhysics.Dynamics.Body TerrainBody
        {
            get { return body; }
            set { body = value; }
        }

        [ContentSerializerIgnore]
        public FarseerGames.FarseerPhysics.Collisions.Geom TerrainGeom
        {
            get { return geom; }
            set { geom = value; }
        }

        [ContentSerializerIgnore]
        public Texture2D Texture { get; set; }
        #endregion
    }
}
