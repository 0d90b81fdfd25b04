/*
 * Models a collectible lantern that hangs in the Farseer physics simulation and credits the
 * touching player once. LoadContent builds a rectangular body and geometry in the shared
 * Physics.Simulator and pins the body to a fixed pivot above the sprite, so it can swing. Each
 * Update copies the body's rotation and position back into the sprite. OnCollision raises the
 * player's counter for the lantern's colour and starts the fade-in. LoadContent must run before
 * Update, because Body stays null until then.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics.Joints;

using KaleidoscopeShared;


namespace LevelPipelineContent
{
    public class Lantern : Sprite, IWorldObject
    {
        [ContentSerializerIgnore]
        public FarseerGames.FarseerPhysics.Dynamics.Body Body;
        [ContentSerializerIgnore]
        public Geom Geom;

        /// <summary>
        /// Pins the body to a fixed world point so the lantern swings about it instead of falling.
        /// </summary>
        FixedRevoluteJoint fixedRevoluteJoint;


        /// <summary>
        /// Stays false until the first collision with a player, so each lantern is counted once.
        /// </summary>
        bool activated;
        LanternType lanternType;
        public LanternType LanternType { get { return lanternType; } set { lanternType = value; } }

        private double height = 100;
        private double width = 80;

        public Lantern()
            : base()
        {
        }

        public override void LoadContent(ContentManager content)
        {
            base.LoadContent(content);

            // Both body and geometry use the 80 by 100 size; the body is given a mass of 1.
            Body = BodyFactory.Instance.CreateRectangleBody(Physics.Simulator, (float)width, (float)height, 1);
            Geom = GeomFactory.Instance.CreatePolygonGeom(Physics.Simulator, Body, Vertices.CreateSimpleRectangle((float)width, (float)height), 0);
            // The body centre sits 15 below the sprite position, and Update subtracts the same
            // offset: a sprite at (200, 300) gets a body at (200, 315).
            Body.Position = new Vector2(Position.X, Position.Y + 15);
            Geom.FrictionCoefficient = .5f;
            Geom.Tag = this;
            Geom.OnCollision += new CollisionEventHandler(OnCollision);
            Geom.CollisionCategories = CollisionCategory.Cat21;
            // Collides with every category except Cat2, Cat3 and Cat9.
            Geom.CollidesWith = CollisionCategory.All & ~(CollisionCategory.Cat2 | CollisionCategory.Cat3 | CollisionCategory.Cat9);

            // The pivot is at (X, Y - 60), which is 75 above the body centre in the example above.
            fixedRevoluteJoint = JointFactory.Instance.CreateFixedRevoluteJoint(Physics.Simulator,
                Body, new Vector2(Position.X, Position.Y - 60));

        }

        public override void Update(GameTime gameTime)
        {
            Rotation = Body.Rotation;
            Position = new Vector2(Body.Position.X, Body.Position.Y - 15);
            base.Update(gameTime);
        }

        bool OnCollision(Geom geom1, Geom geom2, ContactList list)
        {
            if (!activated)
            {
                if (geom1.Tag is Player)
                {
                    Player player = (Player)geom1.Tag;
                    // A LanternType with no case here still activates the lantern but adds to no
                    // counter.
                    switch (lanternType)
                    {
                        case LanternType.Green: player.GreenLanterns++;
                            break;
                        case LanternType.Purple: player.PurpleLanterns++;
                            break;
                        case LanternType.Orange: player.OrangeLanterns++;
                            break;
                    }
                    FadeInActive = true;
                    activated = true;
                }
                else if (geom2.Tag is Player)
                {
                    Player player = (Player)geom2.Tag;
                    switch (lanternType)
                    {
                        case LanternType.Green: player.GreenLanterns++;
                            break;
                        case LanternType.Purple: player.PurpleLanterns++;
                            break;
                        case LanternType.Orange: player.OrangeLanterns++;
                            break;
                    }
                    FadeInActive = true;
                    activated = true;
                }
            }

            // Returns true for every contact, activated or not, so the collision is never
            // cancelled.
            return true;
        }

        public override void Draw(SpriteBatch spriteBatch)
        {
            base.Draw(spriteBatch);
        }

    }
}
