/*
 * An enemy that stays on one vertical line, copies the player's jumps while the player is near,
 * and becomes friendly when stomped. LoadContent builds a body that cannot rotate, the animations
 * and sounds, and a danger zone around the stored position, so Position must be set first. The
 * collision and separation handlers only raise and clear PlayerColliding. Update runs the AI,
 * which reads that flag along with the player's position and action, and then pins the body back
 * to its starting X. Draw shows the plain texture in the editor and the animated sprite in play.
 */
using System;
using System.Linq;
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
using Microsoft.Xna.Framework.Audio;

namespace LevelPipelineContent
{
    public class Copycat : ICharacter, IEditor
    {
        [ContentSerializerIgnore]
        public Body Body;
        Geom Geom;
        [ContentSerializerIgnore]
        public AnimatedSprite Sprite;

        Animation bounce;
        Animation jump;

        Vector2 position;
        Vector2 boundry;

        int redPigments;
        int yellowPigments;
        int bluePigments;

        [ContentSerializerIgnore]
        public bool PlayerColliding;

        [ContentSerializerIgnore]
        public Rectangle DestinationRectangle;

        [ContentSerializerIgnore]
        public bool PigmentDump;

        bool isHostile = true;
        Vector2 min = Vector2.Zero;
        Vector2 max = Vector2.Zero;
        /// <summary>
        /// This holds the seconds left before the next copied jump is allowed. It starts at one, so
        /// no jump is copied during the first second.
        /// </summary>
        double jumpTimer = 1;

        SoundEffect hit;
        SoundEffect copy;

        AABB dangerZone;

        /// <summary>
        /// Negative Y points up on screen, so this impulse lifts the body.
        /// </summary>
        Vector2 jumpForce = new Vector2(0, -1000);

        Vision vision;
        CharacterType type = CharacterType.Copycat;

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
            // Negative counts are clamped, so setting -3 stores 0.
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
            get
            {
                return isHostile;
            }
            set
            {
                isHostile = value;
            }
        }

        [ContentSerializerIgnore]
        public int TotalPigments
        {
            get
            {
                return RedPigments + YellowPigments + BluePigments;
            }
        }

        [ContentSerializerIgnore]
        public CharacterType CharacterType
        {
            get
            {
                return type;
            }
        }

        [ContentSerializerIgnore]
        public bool Editor { get; set; }
        [ContentSerializerIgnore]
        public Texture2D Texture { get; set; }

        public Copycat()
        {
        }

        public void LoadContent(ContentManager content)
        {
            Body = BodyFactory.Instance.CreateRectangleBody(Physics.Simulator, 75, 100, 1);
            Geom = GeomFactory.Instance.CreatePolygonGeom(Physics.Simulator, Body, Vertices.CreateSimpleRectangle(75f, 100f), 0f);
            Body.LinearDragCoefficient = 2f;
            Geom.FrictionCoefficient = 0.5f;
            Geom.RestitutionCoefficient = 0f;
            // Infinite inertia keeps the body from rotating when it is pushed or lands.
            Body.MomentOfInertia = float.PositiveInfinity;
            Geom.CollisionCategories = CollisionCategory.Cat2;
            // Removing these flags from All keeps the copycat from colliding with Cat2 (its own
            // category), Cat3 (the category it moves to once befriended), Cat4, Cat21 and Cat22.
            Geom.CollidesWith = CollisionCategory.All ^ CollisionCategory.Cat2 ^ CollisionCategory.Cat3 ^ CollisionCategory.Cat4 ^ CollisionCategory.Cat21 ^ CollisionCategory.Cat22;
            Geom.Tag = this;

            Sprite = new AnimatedSprite(content.Load<Texture2D>("Textures/global_enemies_sly"));

            // Bounce loops at eight frames per second and is the resting animation; Jump plays
            // once at six.
            bounce = new Animation(AnimationType.Looping, 6, 150, 150, 0, 300);
            Sprite.Animations.Add("Bounce", bounce);
            bounce.FramesPerSecond = 8;

            jump = new Animation(AnimationType.Once, 4, 150, 150, 0, 0);
            Sprite.Animations.Add("Jump", jump);
            jump.FramesPerSecond = 6;

            Sprite.CurrentAnimationName = "Bounce";

            // The danger zone is an 800 by 200 box centred on the spawn point. A spawn at (2000,
            // 500) gives corners (1600, 400) and (2400, 600). The box is fixed here and does not
            // follow the body.
            min = Vector2.Subtract(position, new Vector2(400, 100));
            max = Vector2.Add(position, new Vector2(400, 100));

            dangerZone = new AABB(min, max);

            Geom.OnCollision += new CollisionEventHandler(OnCollision);
            Geom.OnSeparation += new SeparationEventHandler(OnSeparation);

            Body.Position = position;
            // The sprite's top-left sits 75 left of and 85 above the body centre, which centres a
            // 150-wide frame horizontally.
            Sprite.Position = new Vector2(Body.Position.X - 75, Body.Position.Y - 85);
            Sprite.Enemy = true;
            vision = Vision.LookingLeft;

            hit = content.Load<SoundEffect>("Audio/sfxCopycatHit");
            copy = content.Load<SoundEffect>("Audio/sfxCopycatJump");
        }

        public void Update(GameTime gameTime, Player player, ContentManager content)
        {
            AI(gameTime, player, content);
            // Resetting X to the spawn X after the AI runs means impulses can move the copycat
            // only vertically.
            Body.Position = new Vector2(position.X, Body.Position.Y);
            Sprite.Position = new Vector2(Body.Position.X - 75, Body.Position.Y - 85);
            Sprite.Update(gameTime);
        }

        private void AI(GameTime gameTime, Player player, ContentManager content)
        {
            if (jump.AnimCompleted)
            {
                Sprite.CurrentAnimationName = "Bounce";
            }

            // The sheet faces left, so only looking right flips it.
            if (vision == Vision.LookingLeft)
                Sprite.Effects = SpriteEffects.None;
            else
                Sprite.Effects = SpriteEffects.FlipHorizontally;

            // Facing and jump copying happen only while the player's body centre is inside the
            // spawn box.
            if (dangerZone.Contains(player.PlayerBody.Position))
            {
                if (player.PlayerBody.Position.X > Body.Position.X)
                {
                    vision = Vision.LookingRight;
                }
                else
                {
                    vision = Vision.LookingLeft;
                }

                // A copied jump needs the player to be jumping and the one-second cooldown to have
                // run out. It then restarts the cooldown and plays Jump from the start.
                if (player.PlayerAction == PlayerAction.Jump && jumpTimer <= 0)
                {
                    copy.Play(0.5f, 0.0f, 0.0f);
                    Body.ApplyImpulse(ref jumpForce);
                    jumpTimer = 1;
                    jump.RunOnce = true;
                    Sprite.CurrentAnimationName = "Jump";
                }

            }

            // The cooldown runs down on every update, whether or not the player is in the zone, so
            // it can fall well below zero while the player is away.
            jumpTimer -= gameTime.ElapsedGameTime.TotalSeconds;
            if (PlayerColliding)
            {
                //check to see if the player landed on the enemy's head
                //if so the enemy becomes friendly
                if (player.Feet < Body.Position.Y - 35)
                {
                    // Befriending happens once. It counts the enemy for the player, starts the
                    // fade, and moves the geom to Cat3 with a narrow mask, so the side-hit branch
                    // below no longer applies.
                    if (isHostile)
                    {
                        hit.Play(0.5f, 0.0f, 0.0f);
                        player.Enemies++;
                        isHostile = false;
                        PlayerColliding = false;
                        Sprite.FadeInActive = true;
                        Geom.CollisionCategories = CollisionCategory.Cat3;
                        Geom.CollidesWith = CollisionCategory.Cat31 ^ CollisionCategory.Cat3 ^ CollisionCategory.Cat21;
                    }
                    // The player bounces up whether this stomp befriended the copycat or it was
                    // already friendly.
                    player.PlayerBody.ApplyImpulse(new Vector2(0, -600));


                }
                else
                {
                    if (isHostile)
                    {
                        // A side hit while hostile kills the player and knocks them against the
                        // way they face: 200 right when looking left, 200 left otherwise, plus 100
                        // upward.
                        if (player.PlayerVision == PlayerVision.LookingLeft)
                        {
                            player.Alive = false;
                            player.PlayerBody.ApplyImpulse(new Vector2(200, -100));
                        }
                        else
                        {
                            player.Alive = false;
                            player.PlayerBody.ApplyImpulse(new Vector2(-200, -100));
                        }
                    }
                }
            }
        }

        public bool OnCollision(Geom geom1, Geom geom2, ContactList list)
        {
            // Only contact with a geom tagged as Player sets the flag, and the AI reads it on the
            // next update.
            if (geom2.Tag is Player || geom1.Tag is Player)
            {
                PlayerColliding = true;
            }


            return true;
        }

        public void OnSeparation(Geom geom1, Geom geom2)
        {
            if (geom2.Tag is Player || geom1.Tag is Player)
            {
                PlayerColliding = false;
            }
        }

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
