// Part of a small replacement for the ProjectMercury particle API used by the game.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using ProjectMercury.Modifiers;

namespace ProjectMercury.Emitters
{
    /// <summary>
    /// Releases particles at trigger points and ages, moves and modifies them until their term ends.
    /// Subclasses decide where around the trigger point a particle starts and which way it moves.
    /// </summary>
    public abstract class Emitter
    {
        #region Fields

        protected static readonly Random Random = new Random();

        /// <summary>Most particles alive at once.</summary>
        public int Budget;
        /// <summary>Lifetime of a particle in seconds.</summary>
        public float Term;
        public int ReleaseQuantity;
        /// <summary>Particle size in pixels.</summary>
        public VariableFloat ReleaseScale;
        /// <summary>Pixels per second.</summary>
        public VariableFloat ReleaseSpeed;
        public VariableFloat ReleaseOpacity;
        /// <summary>Colour given to particles released from now on.</summary>
        public Vector3 ReleaseColour;
        public string ParticleTextureAssetName;
        public readonly List<Modifier> Modifiers = new List<Modifier>();

        internal Particle[] Particles;
        internal int ActiveParticlesCount;
        internal Texture2D ParticleTexture;

        #endregion

        #region Initialization

        /// <summary>
        /// Makes room for Budget particles and drops any live ones.
        /// </summary>
        public void Initialize()
        {
            Particles = new Particle[Budget];
            ActiveParticlesCount = 0;
        }

        /// <summary>
        /// Loads the particle texture named by ParticleTextureAssetName from the content root.
        /// </summary>
        public void LoadContent(ContentManager content)
        {
            ParticleTexture = content.Load<Texture2D>(ParticleTextureAssetName);
        }

        #endregion

        #region Update

        /// <summary>
        /// Releases ReleaseQuantity particles around the position, as far as the budget allows.
        /// </summary>
        public void Trigger(Vector2 position)
        {
            for (int i = 0; i < ReleaseQuantity && ActiveParticlesCount < Budget; i++)
            {
                Vector2 offset, direction;
                GenerateOffsetAndDirection(out offset, out direction);

                Particles[ActiveParticlesCount++] = new Particle
                {
                    Position = position + offset,
                    Velocity = direction * ReleaseSpeed.Sample(Random),
                    Colour = ReleaseColour,
                    Scale = ReleaseScale.Sample(Random),
                    Opacity = ReleaseOpacity.Sample(Random),
                };
            }
        }

        /// <summary>
        /// Ages the particles, drops those past their term, then applies the modifiers and moves the rest.
        /// </summary>
        public void Update(float totalSeconds, float elapsedSeconds)
        {
            int i = 0;
            while (i < ActiveParticlesCount)
            {
                Particles[i].Age += elapsedSeconds / Term;
                if (Particles[i].Age >= 1)
                {
                    // The last live particle takes the dead one's place.
                    Particles[i] = Particles[--ActiveParticlesCount];
                    continue;
                }

                for (int m = 0; m < Modifiers.Count; m++)
                    Modifiers[m].Process(elapsedSeconds, ref Particles[i]);

                Particles[i].Position += Particles[i].Velocity * elapsedSeconds;
                i++;
            }
        }

        /// <summary>
        /// The start offset from the trigger point and the unit direction of a new particle.
        /// </summary>
        protected abstract void GenerateOffsetAndDirection(out Vector2 offset, out Vector2 direction);

        /// <summary>
        /// A unit vector at a random angle.
        /// </summary>
        protected static Vector2 RandomDirection()
        {
            float angle = (float)(Random.NextDouble() * MathHelper.TwoPi);
            return new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
        }

        #endregion
    }
}
