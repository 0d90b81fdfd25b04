/*
 * Runs a fixed turret enemy that, after a start delay, plays a shooting animation at intervals and
 * launches a recycled seed projectile partway through each run. LoadContent builds a static body
 * that collides with nothing, loads the animation and sound, and preallocates eight seeds into a
 * pool. AI then moves seeds between the pool and the active list, updating each active one and
 * returning it when it asks to be removed. Draw renders the active seeds and then the turret
 * sprite, or the plain editor texture in editor mode.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using KaleidoscopeShared;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Dynamics.Joints;
using FarseerGames.FarseerPhysics.Factories;

namespace LevelPipelineContent
{
    public class Shooter : ICharacter, IEditor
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
        Animation shoot;
        #endregion

        #region Audio
        SoundEffect spit;
        #endregion
        #endregion

        #region Private Fields
        int redPigments;
        int yellowPigments;
        int bluePigments;

        Vector2 position;
        double rotation;
        /// <summary>
        /// Seconds before the turret starts its cycle; it keeps counting down below zero
        /// afterwards, which leaves the cycle running.
        /// </summary>
        double delayTime;
        /// <summary>
        /// Countdown between shots, restored from defaultAnimTime after each completed animation
        /// run.
        /// </summary>
        double animTime = 2.5;
        double defaultAnimTime = 2.5;
        #endregion

        #region States
        bool animating;
        /// <summary>
        /// Set once the seed for the current run has fired, so frame 6 showing across several
        /// updates still fires only one seed.
        /// </summary>
        bool shot;
        #endregion

        #region Seed Pool
        /// <summary>
        /// Impulse applied to each seed at launch, so the seed's direction and strength come from
        /// this value, not from Rotation.
        /// </summary>
        Vector2 seedVelocity;

        List<Seed> seeds = new List<Seed>(8);
        /// <summary>
        /// Eight seeds are made up front in LoadContent; firing fetches from this pool, and removed
        /// seeds are reset and put back.
        /// </summary>
        Pool<Seed> seedPool = new Pool<Seed>(8);
        #endregion

        #region Collision
        [ContentSerializerIgnore]
        public bool PlayerColliding;
        [ContentSerializerIgnore]
        public Rectangle DestinationRectangle;
        #endregion

        #region Character
        CharacterType type = CharacterType.Shooter;

        [ContentSerializerIgnore]
        public bool PigmentDump;

        [ContentSerializerIgnore]
        public string WorldCode = "w1";
        #endregion

        #region Public Accessors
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
        public double Rotation
        {
            get { return rotation; }
            set { rotation = value; }
        }
        public int RedPigments
        {
            get { return redPigments; }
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
        public Vector2 SeedVelocity
        {
            get { return seedVelocity; }
            set { seedVelocity = value; }
        }
        public double DelayTime
        {
            get { return delayTime; }
            set { delayTime = value; }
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

        public Shooter()
        {

        }

        public void LoadContent(ContentManager content)
        {
            Body = BodyFactory.Instance.CreateRectangleBody(Physics.Simulator, 100, 100, 1);
            Geom = GeomFactory.Instance.CreatePolygonGeom(Physics.Simulator, Body, Vertices.CreateSimpleRectangle(100, 100), 0);
            Body.Position = position;
            Body.Rotation = (float)rotation;
            Body.LinearDragCoefficient = 2;
            Geom.FrictionCoefficient = 0.5f;
            Geom.RestitutionCoefficient = 0.0f;
            Geom.CollisionCategories = CollisionCategory.Cat3;
            // The turret geometry collides with nothing and the body is static, so the turret
            // neither blocks anything nor gets moved.
            Geom.CollidesWith = CollisionCategory.None;
            Geom.Tag = this;
            Body.IsStatic = true;

            #region Animation Init
            // The texture path is built from WorldCode, so each world value needs a matching
            // texture asset.
            Sprite = new AnimatedSprite(content.Load<Texture2D>("Textures/global_enemies_" + WorldCode + "_shooter"));
            
            //Animation Init
            shoot = new Animation(AnimationType.TWO_STATE, 8, 150, 150, 0, 0);
            shoot.FramesPerSecond = 12;

            //Assign Animations To Sprite
            Sprite.Animations.Add("Shoot", shoot);
            Sprite.Enemy = true;
            Sprite.CurrentAnimationName = "Shoot";
            Sprite.Scale = 0.75f;
            Sprite.Origin = new Vector2(75, 75);
            Sprite.Position = Body.Position;
            Sprite.Rotation = Body.Rotation;
            #endregion

            #region Audio Init
            spit = content.Load<SoundEffect>("Audio/sfxShooterSpit");
            #endregion

            #region SeedCache
            for (int i = 0; i < 8; i++)
            {
                // Seeds start at the turret's load-time position and angle; firing repositions
                // them anyway.
                Seed seed = new Seed(Body.Position, Body.Rotation, 1, content);
                seedPool.Insert(seed);
            }
            #endregion


        }

        public void Update(GameTime gameTime, Player player, ContentManager content)
        {
            AI(gameTime, player, content);
            Sprite.Update(gameTime);
        }

        void AI(GameTime gameTime, Player player, ContentManager content)
        {
            

            delayTime -= gameTime.ElapsedGameTime.TotalSeconds;

            #region Seeding

            // Nothing happens until the start delay has run out, including updates to seeds
            // already in flight.
            if (delayTime <= 0)
            {
                #region Animating
                animTime -= gameTime.ElapsedGameTime.TotalSeconds;

                // When the countdown expires, the animation is told to run once, and animating
                // stays set until the animation reports completion.
                if (animTime <= 0 && !animating)
                {
                    animating = true;
                    shoot.RunOnce = true;
                }

                if (animating)
                {
                    if (Sprite.CurrentAnimation.CurrentFrame == 6 && !shot)
                    {
                        // The sound plays only when the player is within 1200 units horizontally
                        // and 600 vertically; a player 1000 to the right and 700 below gets no
                        // sound, but the seed still fires.
                        if (MathHelper.Distance(player.PlayerBody.Position.X, Body.Position.X) <= 1200 && MathHelper.Distance(player.PlayerBody.Position.Y, Body.Position.Y) <= 600)
                        {
                            spit.Play(0.2f, 0, 0);
                        }
                        Seed seed = seedPool.Fetch();
                        // ResetDynamics clears motion left from the seed's previous flight before
                        // the seed is moved to the turret, enabled and pushed by seedVelocity.
                        seed.SeedBody.ResetDynamics();
                        seed.SeedBody.Position = Body.Position;
                        seed.SeedBody.Rotation = Body.Rotation;
                        seed.SeedBody.Enabled = true;
                        seeds.Add(seed);
                        seed.SeedBody.ApplyImpulse(ref seedVelocity);
                        shot = true;
                    }

                    if (Sprite.CurrentAnimation.AnimCompleted)
                    {
                        // Completion re-arms the countdown and the one-shot flag for the next run.
                        animTime = defaultAnimTime;
                        animating = false;
                        shot = false;
                    }
                }

                #endregion

                if (seeds != null)
                {
                    // Removing seed i shifts the next seed down into slot i, so i steps back to
                    // update it this frame too.
                    for (int i = 0; i < seeds.Count; i++)
                    {
                        Seed seed = seeds[i];
                        seed.Update(gameTime, player);
                        if (seed.RemoveSeed)
                        {
                            // The seed is reset and returned to the pool for reuse by a later
                            // Fetch.
                            seeds.Remove(seed);
                            seed.Reset();
                            seedPool.Insert(seed);
                            i--;
                        }
                    }
                }

                // Once the player holds 3 or more pigments, this sets the sprite's FadeInActive
                // flag; the firing logic carries on unchanged.
                if (player.TotalPigmentsCollected >= 3)
                {
                    Sprite.FadeInActive = true;
                }
            }
            #endregion
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            if (Editor)
            {
                spriteBatch.Draw(Texture, Position, Color.White);
            }
            else
            {
                // Seeds are drawn before the turret sprite within the same batch.
                if (seeds != null)
                {
                    for (int i = 0; i < seeds.Count; i++)
                    {
                        Seed seed = seeds[i];
                        seed.Draw(spriteBatch);
                    }
                }

                Sprite.Draw(spriteBatch);
            }
        }
    }
}
