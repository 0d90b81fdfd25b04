/*
 * A hazard that lives as a small physics body with gravity and linear drag turned off, so it keeps
 * whatever motion it is given. It has two states. While alive it draws a static texture, and a
 * ten-second timer removes it quietly if nothing is hit. On any collision it kills a touching
 * player, turns its own collisions off, queues a break sound and switches to a one-shot explosion
 * animation. Update plays that sound once and raises RemoveSeed when the animation completes, and
 * Reset restores the timer, flags and collisions for reuse.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Dynamics;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Factories;
using KaleidoscopeShared;

namespace LevelPipelineContent
{
    public class Seed
    {
        public Body SeedBody;
        public Geom SeedGeom;

        Texture2D seedTexture;
        AnimatedSprite seedSprite;
        Animation explosion;
        SoundEffect seedBreak;
        /// <summary>
        /// Set by OnCollision and consumed by Update, so the sound is handled on the next Update
        /// rather than inside the physics callback.
        /// </summary>
        bool playSound;
        /// <summary>
        /// Keeps the break sound to one play per life; only Reset clears it.
        /// </summary>
        bool soundPlayed;
        /// <summary>
        /// Raised either when the timer runs out or when the explosion animation completes.
        /// </summary>
        public bool RemoveSeed;
        float scale = 0.25f;
        /// <summary>
        /// Seconds the seed survives without hitting anything.
        /// </summary>
        double timer = 10;
        bool seedAlive = true;

        public Seed()
        {

        }

        /// <summary>
        /// _world picks the art set; for example, world 2 loads "Textures/global_seed_2" and
        /// "Textures/global_seed_explosion_2".
        /// </summary>
        public Seed(Vector2 _position, float _rotation, int _world, ContentManager _content)
        {
            SeedBody = BodyFactory.Instance.CreateRectangleBody(Physics.Simulator, 20, 40, 1);
            SeedGeom = GeomFactory.Instance.CreatePolygonGeom(Physics.Simulator, SeedBody, Vertices.CreateSimpleRectangle(20, 40), 0);

            SeedBody.Position = _position;
            SeedBody.Rotation = _rotation;

            SeedGeom.CollisionCategories = CollisionCategory.Cat2;
            // Excludes Cat2, the seed's own category, so seeds do not collide with each other, and
            // also excludes Cat3 and Cat4.
            SeedGeom.CollidesWith = CollisionCategory.All & ~(CollisionCategory.Cat2 | CollisionCategory.Cat3 | CollisionCategory.Cat4);
            SeedGeom.OnCollision += OnCollision;

            SeedBody.IgnoreGravity = true;
            SeedBody.LinearDragCoefficient = 0;

            seedTexture = _content.Load<Texture2D>("Textures/global_seed_" + _world);
            seedSprite = new AnimatedSprite(_content.Load<Texture2D>("Textures/global_seed_explosion_" + _world));
            // Created as looping, but OnCollision sets RunOnce so it plays through once and
            // AnimCompleted can become true.
            explosion = new Animation(AnimationType.Looping, 4, 150, 150, 0, 150);
            seedSprite.Animations.Add("Explode", explosion);
            explosion.FramesPerSecond = 16;
            seedSprite.CurrentAnimationName = "Explode";
            seedSprite.Position = SeedBody.Position;
            seedSprite.Scale = scale;
            seedSprite.Rotation = SeedBody.Rotation;
            // Same origin as the static texture in Draw, so both states pivot on the same point.
            seedSprite.Origin = new Vector2(60, 60);
            seedSprite.Enemy = true;

            seedBreak = _content.Load<SoundEffect>("Audio/sfxSeedBreak");

        }

        public void Update(GameTime gameTime, Player player)
        {
            if (seedAlive)
            {
                // Tracks the body only while alive, so the explosion stays where the collision
                // happened.
                seedSprite.Position = SeedBody.Position;

                timer -= gameTime.ElapsedGameTime.TotalSeconds; //timer to kill seed if no player contact
                // A timeout removes the seed at once, with no explosion and no sound.
                if (timer < 0)
                {
                    SeedBody.Enabled = false;
                    RemoveSeed = true;
                    seedAlive = false;
                    SeedGeom.CollisionEnabled = false;
                    SeedGeom.CollisionResponseEnabled = false;
                }
            }
            else
            {
                // After a collision, removal waits for the one-shot explosion to finish.
                if (explosion.AnimCompleted)
                {
                    SeedBody.Enabled = false;
                    RemoveSeed = true;
                }
            }
            if (playSound && !soundPlayed)
            {
                // Plays only within 1200 units horizontally and 600 vertically of the player; out
                // of range, the sound is still marked as played and never plays.
                if (MathHelper.Distance(player.PlayerBody.Position.X, SeedBody.Position.X) <= 1200 && MathHelper.Distance(player.PlayerBody.Position.Y, SeedBody.Position.Y) <= 600)
                {
                    seedBreak.Play(0.4f, 0.0f, 0.0f);
                }
                playSound = false;
                soundPlayed = true;
            }
            seedSprite.Update(gameTime);
        }

        public void Reset()
        {
            timer = 10;
            seedAlive = true;
            soundPlayed = false;
            playSound = false;
            SeedGeom.CollisionEnabled = true;
            SeedGeom.CollisionResponseEnabled = true;
            RemoveSeed = false;
        }

        /// <summary>
        /// Either geom may be the player, so both tags are checked. Any contact, with a player or
        /// anything else the filter allows, detonates the seed. Returns true so the contact is
        /// kept.
        /// </summary>
        public bool OnCollision(Geom geom1, Geom geom2, ContactList list)
        {
            if (geom1.Tag is Player)
            {
                Player player = geom1.Tag as Player;
                player.Alive = false;
            }
            else if (geom2.Tag is Player)
            {
                Player player = geom2.Tag as Player;
                player.Alive = false;
            }
            playSound = true;
            explosion.RunOnce = true;
            seedAlive = false;
            SeedGeom.CollisionEnabled = false;
            SeedGeom.CollisionResponseEnabled = false;
            
             return true;
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            if (seedAlive)
            {
                spriteBatch.Draw(seedTexture, SeedBody.Position, new Rectangle(0, 0, 150, 150), Color.White, SeedBody.Rotation, new Vector2(60, 60), scale, SpriteEffects.None, 0f);

            }
            else
            {
                seedSprite.Draw(spriteBatch);
            }
        }
    }
}
