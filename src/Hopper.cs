/*
 * Drives a hopping enemy that bounces in place, turns to face the other way at the ends of a
 * patrol range around its spawn point, kills the player on side contact and is knocked out when
 * stomped. LoadContent creates the physics circle, the walk animation and the collision handlers.
 * The OnCollision and OnSeparation handlers only set PlayerColliding, and Update reads that flag
 * in AI before moving the sprite onto the body. The position field holds the spawn point and is
 * not overwritten after loading, so the patrol bounds stay fixed while Body.Position moves.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

using KaleidoscopeShared;

using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Factories;

namespace LevelPipelineContent
{
    public class Hopper : ICharacter, IEditor
    {
        #region Objects
        #region Physical
        [ContentSerializerIgnore]
        public Body Body;
        Geom Geom;
        #endregion

        #region Animation
        [ContentSerializerIgnore]
        public AnimatedSprite Sprite;
        Animation walk;
        #endregion
        #endregion

        #region Private Fields
        int redPigments;
        int yellowPigments;
        int bluePigments;
        Vector2 position;
        /// <summary>
        /// Half-width of the patrol range; only its X part is read, measured both ways from the
        /// spawn position.
        /// </summary>
        Vector2 boundry;
        #endregion

        #region Hostility
        bool isHostile = true;
        #endregion

        #region Physics
        /// <summary>
        /// Seconds until the next hop; the first hop waits this full second, and later hops wait
        /// 0.5 s.
        /// </summary>
        double hopTimer = 1;
        /// <summary>
        /// Upward impulse with no sideways part, so hopping alone never moves the body
        /// horizontally.
        /// </summary>
        Vector2 hopForce = new Vector2(0, -700);
        #endregion

        #region Collisions
        [ContentSerializerIgnore]
        public bool PlayerColliding;
        [ContentSerializerIgnore]
        public Rectangle DestinationRectangle;
        #endregion

        #region Vision
        Vision vision;
        #endregion

        #region Character
        CharacterType type = CharacterType.Hopper;

        [ContentSerializerIgnore]
        public bool PigmentDump;
        #endregion

        #region Public Fields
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

        public Vector2 Boundry
        {
            get { return boundry; }
            set { boundry = value; }
        }
        public int RedPigments
        {
            get { return redPigments; }
            // Negative counts clamp to zero, so setting -3 stores 0.
            set { redPigments = (int)MathHelper.Max(value, 0); }
        }
        public int YellowPigments
        {
            get { return yellowPigments; }
            set { yellowPigments = (int)MathHelper.Max(value, 0); }
        }
        public int BluePigments
        {
            get { return bluePigments; }
            set { bluePigments = (int)MathHelper.Max(value, 0); }
        }
        [ContentSerializerIgnore]
        public bool IsHostile
        {
            get { return isHostile; }
            set { isHostile = value; }
        }
        [ContentSerializerIgnore]
        public int TotalPigments
        {
            get { return RedPigments + YellowPigments + BluePigments; }
        }
        [ContentSerializerIgnore]
        public CharacterType CharacterType
        {
            get { return type; }
        }
        [ContentSerializerIgnore]
        public bool Editor { get; set; }
        [ContentSerializerIgnore]
        public Texture2D Texture { get; set; }
        #endregion

        public Hopper()
        {
        }
        public void LoadContent(ContentManager content)
        {
            Body = BodyFactory.Instance.CreateCircleBody(Physics.Simulator, 50, 1);
            Geom = GeomFactory.Instance.CreateCircleGeom(Physics.Simulator, Body, 50, 25);
            Body.LinearDragCoefficient = 2;
            Geom.FrictionCoefficient = 0.5f;
            Geom.RestitutionCoefficient = 0f;
            Geom.CollisionCategories = CollisionCategory.Cat2;
            // Excludes categories 2, 3, 4, 21 and 22, which include its own category and those
            // used by the orb, propeller and swing, so hoppers pass through one another and
            // through those objects.
            Geom.CollidesWith = CollisionCategory.All & ~(CollisionCategory.Cat2 | CollisionCategory.Cat3 | CollisionCategory.Cat4 | CollisionCategory.Cat21 | CollisionCategory.Cat22);
            Geom.Tag = this;

            #region Animation Init
            Sprite = new AnimatedSprite(content.Load<Texture2D>("Textures/global_enemies_squirt"));

            //Animation Init
            walk = new Animation(AnimationType.LOOP, 8, 150, 150, 0, 0);

            //Assign Animations To Sprite
            Sprite.Animations.Add("walk", walk);
            Sprite.CurrentAnimationName = "walk";
            Sprite.Scale = 0.9f;
            Sprite.Origin = new Vector2(0, -5);
            #endregion

            // These handlers set and clear PlayerColliding, which AI reads on the next Update.
            Geom.OnCollision += new CollisionEventHandler(OnCollision);
            Geom.OnSeparation += new SeparationEventHandler(OnSeparation);

            Body.Position = position;
            Sprite.Position = position;

            Sprite.Effects = SpriteEffects.FlipHorizontally;
            vision = Vision.LookingRight;
        }
        public void Update(GameTime gameTime, Player player, ContentManager content)
        {
            AI(gameTime, player, content);

            // Centres the sprite on the body by subtracting half the Rectangle size, so Rectangle
            // must be set before Update.
            Sprite.Position = new Vector2( Body.Position.X - (Rectangle.Width / 2) , Body.Position.Y - (Rectangle.Height / 2));
            Sprite.Update(gameTime);
        }

        void AI(GameTime gameTime, Player player, ContentManager content)
        {
            // PigmentDump stays true from the stomp until the start of the next AI call, so
            // readers between the two frames see it once.
            if (PigmentDump)
            {
                PigmentDump = false;
            }

            // Turns around at the patrol ends: with a spawn X of 500 and a boundry.X of 200, it
            // turns left at X 700 or more and right at X 300 or less. Here the vision value only
            // chooses the sprite flip and the side-hit turn.
            if (vision == Vision.LookingRight && Body.Position.X >= position.X + boundry.X)
            {
                vision = Vision.LookingLeft;
            }
            else if (vision == Vision.LookingLeft && Body.Position.X <= position.X - boundry.X)
            {
                vision = Vision.LookingRight;
            }

            if (vision == Vision.LookingLeft)
            {
                Sprite.Effects = SpriteEffects.None;
            }
            else
            {
                Sprite.Effects = SpriteEffects.FlipHorizontally;
            }

            // The timer is checked before it is decremented, so a hop fires on the first frame it
            // reaches zero or below, and the reset to 0.5 s then loses that frame's elapsed time.
            if (hopTimer <= 0)
            {
                Body.ApplyImpulse(ref hopForce);
                hopTimer = .5;
            }
            hopTimer -= gameTime.ElapsedGameTime.TotalSeconds;

            if (PlayerColliding)
            {
                // Feet above the body centre, by the negative-Y-up convention the hop force uses,
                // count as a stomp.
                if (player.Feet < Body.Position.Y)
                {
                    if (isHostile)
                    {
                        isHostile = false;
                        // Knocks the hopper out once: isHostile guards re-entry, and the geometry
                        // moves to category 3 with a mask that now also excludes categories 1 and
                        // 9.
                        PlayerColliding = false;
                        PigmentDump = true;

                        Sprite.FadeInActive = true;

                        Geom.CollisionCategories = CollisionCategory.Cat3;
                        Geom.CollidesWith = CollisionCategory.All & ~(CollisionCategory.Cat1 | CollisionCategory.Cat2 | CollisionCategory.Cat3 | CollisionCategory.Cat4 | CollisionCategory.Cat9 | CollisionCategory.Cat21 | CollisionCategory.Cat22);
                    }

                    // The bounce applies on every stomp contact, whether the hopper is hostile or
                    // not.
                    player.PlayerBody.ApplyImpulse(new Vector2(0, -600));
                }
                else
                {
                    if (isHostile)
                    {
                        // On a side hit the player is pushed 200 units against the way it faces
                        // and killed; for example, a player looking left is pushed toward +X, and
                        // a hopper looking right turns left.
                        if (player.PlayerVision == PlayerVision.LookingLeft)
                        {
                            player.PlayerBody.ApplyImpulse(new Vector2(200, -100));
                            player.Alive = false;

                            if (vision == Vision.LookingRight)
                            {
                                vision = Vision.LookingLeft;
                            }
                        }
                        else
                        {
                            player.PlayerBody.ApplyImpulse(new Vector2(-200, -100));
                            player.Alive = false;

                            if (vision == Vision.LookingLeft)
                            {
                                vision = Vision.LookingRight;
                            }
                        }
                    }
                }
            }
        }

        #region Collisions
        public bool OnCollision(Geom geom1, Geom geom2, ContactList list)
        {
            if(geom2.Tag is Player || geom1.Tag is Player)
            {
                PlayerColliding = true;
            }
            // Returning true lets the physics contact go ahead; the flag only records that the
            // player is touching.
            return true;
        }
        public void OnSeparation(Geom geom1, Geom geom2)
        {
            if (geom2.Tag is Player || geom1.Tag is Player)
            {
                PlayerColliding = false;
            }
        } 
        #endregion

        /// <summary>
        /// In editor mode the static texture is drawn at the spawn position instead of the
        /// animation.
        /// </summary>
        public void Draw(SpriteBatch spriteBatch)
        {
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
