/*
 * Runs a patrolling enemy that charges the player, over a Farseer body and an animated sprite.
 * LoadContent must be called once first: it builds the body and shape, the walk and run
 * animations, the fixed danger box and the sounds, and hooks the collision events. Each frame,
 * Update calls AI, which turns the pusher at its patrol limits, starts a charge when the player is
 * inside the danger box and in front of it, and pushes the body. Collision events only raise or
 * lower PlayerColliding, and AI reads that flag to decide whether the player stomped the pusher or
 * was knocked back and killed.
 */
using System;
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
    public class Pusher : ICharacter, IEditor
    {
        #region Variables

        /// <summary>
        /// The components of the pusher
        /// </summary>
        [ContentSerializerIgnore]
        public Body Body;
        /// <summary>
        /// Private shape attached to Body; its category and mask are replaced when the pusher is
        /// stomped, so later collisions differ from the ones set at load.
        /// </summary>
        Geom Geom;

        /// <summary>
        /// The texture of the pusher
        /// </summary>
        [ContentSerializerIgnore]
        public AnimatedSprite Sprite;

        /// <summary>
        /// The sprites animations
        /// </summary>
        Animation walk;
        /// <summary>
        /// The "Run" animation replaces "Walk" for as long as a charge lasts.
        /// </summary>
        Animation run;

        /// <summary>
        /// The AI of the pusher
        /// </summary>
        Vector2 min = Vector2.Zero, max = Vector2.Zero;
        /// <summary>
        /// True during a charge; AI sets it when the player is inside dangerZone and in front of
        /// the pusher, and clears it only when a patrol limit is reached.
        /// </summary>
        bool charge = false;
        /// <summary>
        /// Facing direction; AI uses it to pick the limit to test, the force sign, the sprite flip
        /// and the knockback direction.
        /// </summary>
        Vision vision;

        /// <summary>
        /// If the pusher is hostile
        /// </summary>
        private bool isHostile = true;

        /// <summary>
        /// The pushers max speed
        /// </summary>
        private float maxSpeed = 200.0f;

        /// <summary>
        /// The pushers speed
        /// </summary>
        Vector2 speed = new Vector2(1500, 0);


        /// <summary>
        /// The pushers type
        /// </summary>
        CharacterType type = CharacterType.Pusher;

        /// <summary>
        /// The pushers red pigments
        /// </summary>
        private int redPigments;

        /// <summary>
        /// The pushers yellow pigments
        /// </summary>
        private int yellowPigments;

        /// <summary>
        /// The pushers blue pigments
        /// </summary>
        private int bluePigments;

        /// <summary>
        /// The sound effects on hit
        /// </summary>
        SoundEffect hit;
        SoundEffect roar;

        /// <summary>
        /// The pushers stuck time
        /// </summary>
        double stuckTimer = 1.0;
        /// <summary>
        /// Value stuckTimer goes back to after each nudge, so one nudge needs one second of frames
        /// with zero X velocity.
        /// </summary>
        double resetStuckTimer = 1.0;

        /// <summary>
        /// Built once in LoadContent around the spawn position; it does not move with the body, so
        /// the charge trigger stays tied to the patrol area.
        /// </summary>
        AABB dangerZone;

        #region Accessors

        /// <summary>
        /// Position of the pusher
        /// </summary>
        Vector2 position;
        /// <summary>
        /// Spawn point and patrol center: LoadContent copies it into Body, and AI measures both
        /// limits from this value rather than from the moving body.
        /// </summary>
        public Vector2 Position
        {
            get { return position; }
            set { position = value; }
        }

        public Rectangle Rectangle { get; set; }

        /// <summary>
        /// Texture of the pusher
        /// </summary>
        public string TextureName { get; set; }

        /// <summary>
        /// The pushers boundry
        /// </summary>
        Vector2 boundry;
        /// <summary>
        /// Only X is read: it is the half width of the patrol and of dangerZone.
        /// </summary>
        public Vector2 Boundry
        {
            get { return boundry; }
            set { boundry = value; }
        }
        
        /// <summary>
        /// The pushers red pigments
        /// </summary>
        public int RedPigments
        {
            get { return redPigments; }
            // MathHelper.Max works on floats, so the value is cast back; a negative count such as
            // -3 is stored as 0, as in the two setters below.
            set { redPigments = (int)MathHelper.Max(value, 0); }
        }

        /// <summary>
        /// The pushers yellow pigments
        /// </summary>
        public int YellowPigments
        {
            get { return yellowPigments; }
            set { yellowPigments = (int)MathHelper.Max(value, 0); }
        }

        /// <summary>
        /// The pushers blue pigments
        /// </summary>
        public int BluePigments
        {
            get { return bluePigments; }
            set { bluePigments = (int)MathHelper.Max(value, 0); }
        }

        /// <summary>
        /// If the pusher is hostile
        /// </summary>
        [ContentSerializerIgnore]
        public bool IsHostile
        {
            get { return isHostile; }
            set { isHostile = value; }
        }

        /// <summary>
        /// How many pigments the pusher has
        /// </summary>
        [ContentSerializerIgnore]
        public int TotalPigments { get { return RedPigments + YellowPigments + BluePigments; } }

        [ContentSerializerIgnore]
        public CharacterType CharacterType { get { return type; } }

        /// <summary>
        /// Raised by OnCollision, lowered by OnSeparation and by a stomp; AI reads it once per
        /// frame.
        /// </summary>
        [ContentSerializerIgnore]
        public bool PlayerColliding;

        [ContentSerializerIgnore]
        public Rectangle DestinationRectangle;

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

        public Pusher()
        {

        }

        /// <summary>
        /// Load the content of the pusher
        /// </summary>
        /// <param name="content"></param>
        public void LoadContent(ContentManager content)
        {
            // The body is 100 by 250 with mass 1, and the shape uses the same rectangle so the
            // drawn and simulated bounds agree.
            Body = BodyFactory.Instance.CreateRectangleBody(Physics.Simulator, 100, 250, 1.0f);
            Geom = GeomFactory.Instance.CreatePolygonGeom(Physics.Simulator, Body, Vertices.CreateSimpleRectangle(100, 250), 0);

            // Infinite inertia stops contacts and forces from rotating the body, so it stays
            // upright while walking and charging.
            Body.MomentOfInertia = float.PositiveInfinity;
            Body.LinearDragCoefficient = 2.0f;

            Geom.FrictionCoefficient = 0.5f;
            Geom.RestitutionCoefficient = 0.0f;
            Geom.Tag = this;

            // Lets the engine idle the body once it moves slower than the minimum velocity of 50.
            Body.IsAutoIdle = true;
            Body.MinimumVelocity = 50f;

            // Farseer skips collisions between shapes that share a nonzero group, so shapes given
            // group 4 do not collide with one another.
            Geom.CollisionGroup = 4;
            Geom.CollisionCategories = CollisionCategory.Cat2;
            // Living pushers ignore categories 2, 3, 4, 21 and 22, which include other hostile
            // enemies (2), defeated ones (3) and items (4).
            Geom.CollidesWith = CollisionCategory.All & ~CollisionCategory.Cat2 & ~CollisionCategory.Cat3 & ~CollisionCategory.Cat4 & ~CollisionCategory.Cat21 & ~CollisionCategory.Cat22;

            Sprite = new AnimatedSprite(content.Load<Texture2D>(@"Textures/global_enemies_gronk"));

            walk = new Animation(AnimationType.Once, 9, 150, 150, 0, 0);
            walk.FramesPerSecond = 9;
            Sprite.Animations.Add("Walk", walk);

            run = new Animation(AnimationType.Once, 11, 150, 150, 0,300);
            run.FramesPerSecond = 11;
            Sprite.Animations.Add("Run", run);

            Sprite.CurrentAnimationName = "Walk";
            Sprite.Scale = 2f;
            Sprite.Origin = new Vector2(50, 40);

            // For position (1000, 500) and boundry.X 300 the box spans (700, 100) to (1300, 700):
            // 400 units toward smaller Y and 200 toward larger Y.
            min = Vector2.Subtract(position, new Vector2(boundry.X, 400));
            max = Vector2.Add(position, new Vector2(boundry.X, 200));
            dangerZone = new AABB(min, max);


            Geom.OnCollision += new CollisionEventHandler(OnCollision);
            Geom.OnSeparation += new SeparationEventHandler(OnSeparation);

            Body.Position = position;
            Sprite.Position = position;
            // Starts facing right, shown with the same horizontal flip that AI applies whenever it
            // moves right.
            Sprite.Effects = SpriteEffects.FlipHorizontally;
            vision = Vision.LookingRight;


            hit = content.Load<SoundEffect>("Audio/sfxPusherHit");
            roar = content.Load<SoundEffect>("Audio/sfxPusherCharge");
        }

        /// <summary>
        /// Update the pushers AI and picture
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="player"></param>
        /// <param name="content"></param>
        public void Update(GameTime gameTime, Player player, ContentManager content)
        {
            AI(gameTime, player, content);
            // The sprite is placed half the Rectangle size back from the body center; with an
            // unset Rectangle it sits at the body center itself.
            Sprite.Position = new Vector2(Body.Position.X - Rectangle.Width / 2, Body.Position.Y - Rectangle.Height / 2);
            Sprite.Update(gameTime);
        }

        /// <summary>
        /// The pushers AI
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="player"></param>
        /// <param name="content"></param>
        private void AI(GameTime gameTime, Player player, ContentManager content)
        {
            //Keep the pusher within its boundries.
            if (vision == Vision.LookingRight)
            {
                // With position.X 1000 and boundry.X 300 the pusher turns left once Body.X reaches
                // 1300 and back right at 700.
                if (Body.Position.X >= position.X + boundry.X)
                {
                    // Dropping X velocity at the turn lets the opposite force act from rest; the
                    // zero also makes the stuck check below count this frame.
                    Body.LinearVelocity.X = 0;
                    vision = Vision.LookingLeft;
                    if (charge)
                    {
                        charge = false;
                        // Ending a charge undoes the +200 maxSpeed and returns speed to the
                        // starting 1500.
                        maxSpeed -= 200;
                        speed.X = 1500;
                        Sprite.CurrentAnimationName = "Walk";
                    }
                }
            }
            else if (vision == Vision.LookingLeft)
            {
                // Mirror of the right-hand limit, including ending a charge.
                if (Body.Position.X <= position.X - boundry.X)
                {
                    Body.LinearVelocity.X = 0;
                    vision = Vision.LookingRight;
                    if (charge)
                    {
                        charge = false;
                        maxSpeed -= 200;
                        speed.X = 1500;
                        Sprite.CurrentAnimationName = "Walk";
                    }
                }
            }

            // If the player is in the danger zone
            if (isHostile && dangerZone.Contains(player.PlayerBody.Position))
            {
                // A charge starts only if none is running and the pusher already faces the player;
                // a player behind it inside the box does not trigger one.
                if (!charge && (player.PlayerBody.Position.X > Body.Position.X && vision == Vision.LookingRight))
                {
                    charge = true;
                    maxSpeed += 200;
                    speed.X = 2000;
                    Sprite.CurrentAnimationName = "Run";
                    roar.Play(0.5f, 0, 0);
                }
                else if (!charge && (player.PlayerBody.Position.X < Body.Position.X && vision == Vision.LookingLeft))
                {
                    charge = true;
                    maxSpeed += 200;
                    speed.X = 2000;
                    Sprite.CurrentAnimationName = "Run";
                    roar.Play(0.5f, 0, 0);
                }
            }

            // If vision to the left
            if (vision == Vision.LookingLeft)
            {
                Sprite.Effects = SpriteEffects.None;
                // The walking force is 1500; during a charge it is 2000 plus the extra 900 below,
                // 2900 in all.
                Body.ApplyForce(-speed);
                if (charge)
                {
                    Body.ApplyForce(new Vector2(-900, 0));
                }
                // Velocity is capped after the force is applied, at 200 when walking and 400
                // during a charge.
                if (Body.LinearVelocity.X < (maxSpeed * -1))
                {
                    Body.LinearVelocity.X = (maxSpeed * -1);
                }
                // Only an X velocity of exactly zero counts; the timer is not refilled when the
                // body moves again, so short stops add up.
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
                if (charge)
                {
                    Body.ApplyForce(new Vector2(900, 0));
                }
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

            // The flag may be set by a contact since the last frame, so the response runs in AI,
            // not in the collision callback.
            if (PlayerColliding)
            {
                if (player.Feet < (Body.Position.Y - 110))
                {
                    if (isHostile)
                    {
                        hit.Play(0.5f, 0, 0);
                        player.Enemies += 1;
                        isHostile = false;
                        PlayerColliding = false;
                        Sprite.FadeInActive = true;
                        // Moving to category 3 with a wider mask keeps the defeated pusher out of
                        // the collision events with the player and enemies that set
                        // PlayerColliding.
                        Geom.CollisionCategories = CollisionCategory.Cat3;
                        Geom.CollidesWith = CollisionCategory.All & ~CollisionCategory.Cat1 & ~CollisionCategory.Cat2 & ~CollisionCategory.Cat3 & ~CollisionCategory.Cat4 & ~CollisionCategory.Cat9 & ~CollisionCategory.Cat21 & ~CollisionCategory.Cat22;
                    }
                    // The player bounces on every stomp, even after the pusher is no longer
                    // hostile.
                    player.PlayerBody.ApplyImpulse(new Vector2(0, -600));
                }
                else
                {
                    if (isHostile)
                    {
                        // Side contact while hostile pushes the player away from the facing
                        // direction and marks them dead.
                        if (vision == Vision.LookingLeft)
                        {
                            player.PlayerBody.ApplyForce(new Vector2(200, -100));
                            player.Alive = false;
                        }
                        else if (vision == Vision.LookingRight)
                        {
                            player.PlayerBody.ApplyForce(new Vector2(-200, -100));
                            player.Alive = false;
                            if (vision != Vision.LookingLeft)
                            {
                                // After knocking the player to the left, the pusher turns to face
                                // left.
                                vision = Vision.LookingLeft;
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
        /// Lowers the flag once the player shape stops touching, so AI no longer treats it as
        /// contact.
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
