/*
 * Runs a simple patrolling enemy over a Farseer body and an animated sprite, with no charge.
 * LoadContent must be called once to build the body, shape, walk animation and hit sound and to
 * hook the collision events. Each frame, Update calls AI, which turns the walker at limits
 * measured from its spawn position, pushes it with a capped force and nudges it when it stays
 * still. Collision events only raise or lower PlayerColliding; AI then decides between a stomp,
 * which defeats the walker and raises PigmentDump for one update, and a side hit that kills the
 * player.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics;
using KaleidoscopeShared;
using Microsoft.Xna.Framework.Audio;

namespace LevelPipelineContent
{
    /// <summary>
    /// Built with the parameterless constructor and filled through the public properties; outside
    /// the editor, Update and Draw rely on fields that only LoadContent creates.
    /// </summary>
    public class Walker : ICharacter, IEditor
    {
        #region Variables

        /// <summary>
        /// The components of the walker
        /// </summary>
        [ContentSerializerIgnore]
        public Body Body;
        /// <summary>
        /// Private shape attached to Body; its category and mask are replaced on defeat.
        /// </summary>
        Geom Geom;

        /// <summary>
        /// The texture of the walker
        /// </summary>
        [ContentSerializerIgnore]
        public AnimatedSprite Sprite;

        /// <summary>
        /// The sprites animations
        /// </summary>
        Animation walk;

        /// <summary>
        /// If the walker is hostile
        /// </summary>
        private bool isHostile = true;

        /// <summary>
        /// The walkers max speed
        /// </summary>
        private float maxSpeed = 200.0f;

        /// <summary>
        /// The walkers speed
        /// </summary>
        Vector2 speed = new Vector2(1000, 0);


        /// <summary>
        /// The walkers type
        /// </summary>
        CharacterType type = CharacterType.Walker;

        /// <summary>
        /// The walkers red pigments
        /// </summary>
        private int redPigments;

        /// <summary>
        /// The walkers yellow pigments
        /// </summary>
        private int yellowPigments;

        /// <summary>
        /// The walkers blue pigments
        /// </summary>
        private int bluePigments;

        /// <summary>
        /// The sound effects on hit
        /// </summary>
        SoundEffect hit;

        /// <summary>
        /// The walkers stuck time
        /// </summary>
        double stuckTimer = 1.0;
        /// <summary>
        /// Value stuckTimer returns to after each nudge, so one nudge needs one second of
        /// zero-velocity frames.
        /// </summary>
        double resetStuckTimer = 1.0;

        #region Accessors

        /// <summary>
        /// The AI of the walker
        /// </summary>
        Vision vision;

        /// <summary>
        /// Position of the walker
        /// </summary>
        Vector2 position;
        /// <summary>
        /// Spawn point and patrol center: LoadContent copies it into Body, and AI measures the
        /// limits from it, not from the body.
        /// </summary>
        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        public Rectangle Rectangle { get; set; }

        /// <summary>
        /// Texture of the walker
        /// </summary>
        public string TextureName { get; set; }

        /// <summary>
        /// The walkers boundry
        /// </summary>
        Vector2 boundry;
        /// <summary>
        /// Only X is read, as the half width of the patrol.
        /// </summary>
        public Vector2 Boundry
        {
            get { return boundry; }
            set { boundry = value; }
        }

        /// <summary>
        /// The walkers red pigments
        /// </summary>
        public int RedPigments
        {
            get { return redPigments; }
            // The float result of MathHelper.Max is cast back; -3 becomes 0, as in the setters
            // below.
            set { redPigments = (int)MathHelper.Max(value, 0); }
        }

        /// <summary>
        /// The walkers yellow pigments
        /// </summary>
        public int YellowPigments
        {
            get { return yellowPigments; }
            set { yellowPigments = (int)MathHelper.Max(value, 0); }
        }

        /// <summary>
        /// The walkers blue pigments
        /// </summary>
        public int BluePigments
        {
            get { return bluePigments; }
            set { bluePigments = (int)MathHelper.Max(value, 0); }
        }

        /// <summary>
        /// If the walker is hostile
        /// </summary>
        [ContentSerializerIgnore]
        public bool IsHostile
        {
            get { return isHostile; }
            set { isHostile = value; }
        }

        /// <summary>
        /// How many pigments the walker has
        /// </summary>
        [ContentSerializerIgnore]
        public int TotalPigments { get { return RedPigments + YellowPigments + BluePigments; } }

        [ContentSerializerIgnore]
        public CharacterType CharacterType { get { return type; } }

        /// <summary>
        /// Raised by OnCollision, lowered by OnSeparation and by a stomp; read once per frame in
        /// AI.
        /// </summary>
        [ContentSerializerIgnore]
        public bool PlayerColliding;

        [ContentSerializerIgnore]
        public Rectangle DestinationRectangle;

        /// <summary>
        /// Raised by a stomp and cleared at the start of the next AI call, so it stays true only
        /// between two updates.
        /// </summary>
        [ContentSerializerIgnore]
        public bool PigmentDump;

        /// <summary>
        /// When true, Draw shows the plain Texture and the physics objects are not used.
        /// </summary>
        [ContentSerializerIgnore]
        public bool Editor { get; set; }

        [ContentSerializerIgnore]
        public Texture2D Texture { get; set; }
        #endregion

        #endregion

        public Walker()
        {

        }

        /// <summary>
        /// Load the content of the walker
        /// </summary>
        /// <param name="content"></param>
        public void LoadContent(ContentManager content)
        {
            // A 110 by 110 body with mass 1, and a shape of the same size.
            Body = BodyFactory.Instance.CreateRectangleBody(Physics.Simulator, 110, 110, 1.0f);
            Geom = GeomFactory.Instance.CreatePolygonGeom(Physics.Simulator, Body, Vertices.CreateSimpleRectangle(110, 110), 0);

            Body.LinearDragCoefficient = 2.0f;

            Geom.FrictionCoefficient = 0.5f;
            Geom.RestitutionCoefficient = 0.0f;

            // Living walkers ignore categories 2, 3, 4, 21 and 22, which include other hostile
            // enemies (2), defeated ones (3) and items (4).
            Geom.CollisionCategories = CollisionCategory.Cat2;
            Geom.CollidesWith = CollisionCategory.All & ~CollisionCategory.Cat2 & ~CollisionCategory.Cat3 & ~CollisionCategory.Cat4 & ~CollisionCategory.Cat21 & ~CollisionCategory.Cat22;
            Geom.Tag = this;

            // Lets the engine idle the body once it moves slower than 50.
            Body.IsAutoIdle = true;
            Body.MinimumVelocity = 50f;

            Sprite = new AnimatedSprite(content.Load<Texture2D>(@"Textures/global_enemies_squirt"));
            walk = new Animation(AnimationType.Once, 8, 150, 150, 0,0);
            Sprite.Animations.Add("walk", walk);
            Sprite.CurrentAnimationName = "walk";
            Sprite.Scale = 0.9f;
            Sprite.Origin = new Vector2(0, -5);

            Geom.OnCollision += new CollisionEventHandler(OnCollision);
            Geom.OnSeparation += new SeparationEventHandler(OnSeparation);

            Body.Position = position;
            // Uses the same offset as Update, half the Rectangle back from the body center plus 5
            // in Y, so the first frame matches later ones.
            Sprite.Position = new Vector2(Body.Position.X - Rectangle.Width / 2, Body.Position.Y - Rectangle.Height / 2 + 5);
            Sprite.Effects = SpriteEffects.FlipHorizontally;
            vision = Vision.LookingRight;


            hit = content.Load<SoundEffect>("Audio/sfxWalkerHit");
        }

        /// <summary>
        /// Body Y from the previous Update, used to skip small vertical changes.
        /// </summary>
        float yPrevious = 0;
        /// <summary>
        /// Update the walkers AI and picture
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="player"></param>
        /// <param name="content"></param>
        public void Update(GameTime gameTime, Player player, ContentManager content)
        {
            AI(gameTime, player, content);

            // X follows the body every frame.
            Sprite.Position.X = Body.Position.X - Rectangle.Width / 2;
            // Y follows only on a change of more than 5: from 300 to 303 the sprite stays, from
            // 300 to 306 it moves; drift below 5 per frame is never followed.
            if (Body.Position.Y > yPrevious + 5 || Body.Position.Y < yPrevious - 5)
            {
                Sprite.Position.Y = Body.Position.Y - Rectangle.Height / 2 + 5;
            }

            Sprite.Update(gameTime);
            // Stored after the comparison, so each frame is measured against the frame before it.
            yPrevious = Body.Position.Y;
        }

        /// <summary>
        /// The walkers AI
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="player"></param>
        /// <param name="content"></param>
        private void AI(GameTime gameTime, Player player, ContentManager content)
        {
            // Clearing here, before any stomp below, keeps the flag up for exactly one update
            // after the stomp that raised it.
            if (PigmentDump)
            {
                PigmentDump = false;
            }

            //Keep the walker within its boundries.
            if (vision == Vision.LookingRight)
            {
                // With position.X 1000 and boundry.X 300 the walker turns left at 1300 and back
                // right at 700; unlike the pusher, its velocity is not zeroed at the turn.
                if (Body.Position.X >= position.X + boundry.X)
                {
                    vision = Vision.LookingLeft;
                }
            }
            else if (vision == Vision.LookingLeft)
            {
                if (Body.Position.X <= position.X - boundry.X)
                {
                    vision = Vision.LookingRight;
                }
            }


            // If vision to the left
            if (vision == Vision.LookingLeft)
            {
                Sprite.Effects = SpriteEffects.None;
                // Applies the 1000 walking force, then caps X velocity at 200 in either direction.
                Body.ApplyForce(-speed);
                if (Body.LinearVelocity.X < (maxSpeed * -1))
                {
                    Body.LinearVelocity.X = (maxSpeed * -1);
                }
                // Only an X velocity of exactly zero counts; the timer is not refilled when the
                // body moves, so short stops add up before the 10-unit nudge.
                if (Body.LinearVelocity.X == 0)
                {
                    stuckTimer -= gameTime.ElapsedGameTime.TotalSeconds;
                    if (stuckTimer <= 0)
                    {
                        stuckTimer = resetStuckTimer;
                        Body.Position -= new Vector2(10, 0);
                    }
                }
            }
            // If vision to the right
            else
            {
                Sprite.Effects = SpriteEffects.FlipHorizontally;
                Body.ApplyForce(speed);
                if (Body.LinearVelocity.X > maxSpeed)
                {
                    Body.LinearVelocity.X = maxSpeed;
                }
                if (Body.LinearVelocity.X == 0)
                {
                    stuckTimer -= gameTime.ElapsedGameTime.TotalSeconds;
                    if (stuckTimer <= 0)
                    {
                        stuckTimer = resetStuckTimer;
                        Body.Position += new Vector2(10, 0);
                    }
                }
            }

            // The flag may be set by a contact since the last frame, so the response runs here
            // rather than in the callback.
            if (PlayerColliding)
            {
                if (player.Feet < (Body.Position.Y - 40))
                {
                    if (isHostile)
                    {
                        hit.Play(0.2f, 0, 0);
                        player.Enemies += 1;
                        isHostile = false;
                        PlayerColliding = false;
                        PigmentDump = true;
                        Sprite.FadeInActive = true;
                        // Category 3 with the wider mask keeps the defeated walker out of the
                        // collision events with the player and enemies that set PlayerColliding.
                        Geom.CollisionCategories = CollisionCategory.Cat3;
                        Geom.CollidesWith = CollisionCategory.All & ~CollisionCategory.Cat1 & ~CollisionCategory.Cat2 & ~CollisionCategory.Cat3 & ~CollisionCategory.Cat4 & ~CollisionCategory.Cat9 & ~CollisionCategory.Cat21 & ~CollisionCategory.Cat22;
                    }
                    // The player bounces on every stomp, even after the walker is no longer
                    // hostile.
                    player.PlayerBody.ApplyImpulse(new Vector2(0, -600));
                }
                else
                {
                    if (isHostile)
                    {
                        // The push direction follows the player's facing rather than the walker's,
                        // and the walker then turns to face the same way as the player.
                        if (player.PlayerVision == PlayerVision.LookingLeft)
                        {
                            player.PlayerBody.ApplyImpulse(new Vector2(200, -100));
                            player.Alive = false;
                            if (vision != Vision.LookingLeft)
                            {
                                vision = Vision.LookingLeft;
                            }
                        }
                        else
                        {
                            player.PlayerBody.ApplyImpulse(new Vector2(-200, -100));
                            player.Alive = false;
                            if (vision != Vision.LookingRight)
                            {
                                vision = Vision.LookingRight;
                            }
                        }
                    }

                }

            }
        }

        /// <summary>
        /// Returning true lets the engine resolve the contact as usual; only player contacts change
        /// state.
        /// </summary>
        public bool OnCollision(Geom geom1, Geom geom2, ContactList list)
        {
            if ((geom2.Tag is Player) || (geom1.Tag is Player))
            {
                PlayerColliding = true;
            }
            return true;
        }
        /// <summary>
        /// Lowers the flag once the player shape stops touching.
        /// </summary>
        public void OnSeparation(Geom geom1, Geom geom2)
        {
            if ((geom2.Tag is Player) || (geom1.Tag is Player))
            {
                PlayerColliding = false;
            }
        }

        /// <summary>
        /// Draw the sprite if you havent collected it yet
        /// </summary>
        /// <param name="spriteBatch"></param>
        public void Draw(SpriteBatch spriteBatch)
        {
            // The editor draws Texture with its top-left corner at Position; in play the animated
            // sprite is drawn instead.
            if (Editor)
            {
                spriteBatch.Draw(Texture, Position, Color.White);
            }
            else
            {
                Sprite.Draw(spriteBatch);
            }
        }
    }
}
