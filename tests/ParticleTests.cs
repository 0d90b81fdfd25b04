/*
 * Tests the ProjectMercury emitters used for effects: how many particles Trigger releases under a
 * budget, how Update moves and ages them, where circle and line emitters place them, and how
 * gravity and opacity modifiers change them over their life. Circle builds one CircleEmitter with
 * budget 5, term 2, two particles per release, radius 30, scale 20±5, speed 10 and full opacity.
 * It adds any modifiers before Initialize, which runs before any Trigger.
 */
using System;
using Microsoft.Xna.Framework;
using ProjectMercury;
using ProjectMercury.Emitters;
using ProjectMercury.Modifiers;
using Xunit;

namespace LevelPipelineContent.Tests
{
    /// <summary>
    /// The particle replacement's rules: release, budget, term, start shapes and modifiers.
    /// </summary>
    public class ParticleTests
    {
        static CircleEmitter Circle(bool ring, bool radiate, params Modifier[] modifiers)
        {
            CircleEmitter emitter = new CircleEmitter
            {
                Budget = 5, Term = 2, ReleaseQuantity = 2, Radius = 30, Ring = ring, Radiate = radiate,
                ReleaseScale = new VariableFloat { Anchor = 20, Variation = 5 },
                ReleaseSpeed = 10, ReleaseOpacity = 1,
            };
            // Modifiers are added before Initialize.
            emitter.Modifiers.AddRange(modifiers);
            emitter.Initialize();
            return emitter;
        }

        [Fact]
        public void TriggerReleasesQuantityWithinBudgetAndVariation()
        {
            CircleEmitter emitter = Circle(true, true);
            emitter.ReleaseColour = Color.Red.ToVector3();
            // One trigger releases ReleaseQuantity, 2 particles, coloured with the colour set just
            // before it.
            emitter.Trigger(Vector2.Zero);
            Assert.Equal(2, emitter.ActiveParticlesCount);
            emitter.ReleaseColour = Color.Blue.ToVector3();
            emitter.Trigger(Vector2.Zero);
            // Two more triggers would make 6, but Budget caps the count at 5, so Particles[4] is
            // the one blue particle the third trigger could add.
            emitter.Trigger(Vector2.Zero);
            Assert.Equal(5, emitter.ActiveParticlesCount);

            // The colour is the one set at each trigger.
            Assert.Equal(Color.Red.ToVector3(), emitter.Particles[0].Colour);
            Assert.Equal(Color.Blue.ToVector3(), emitter.Particles[4].Colour);
            // Anchor 20 with variation 5 keeps every scale within 15..25.
            for (int i = 0; i < emitter.ActiveParticlesCount; i++)
                Assert.InRange(emitter.Particles[i].Scale, 15, 25);
        }

        [Fact]
        public void ParticlesMoveAndDieAfterTerm()
        {
            CircleEmitter emitter = Circle(false, false);
            emitter.Trigger(new Vector2(100, 100));
            Particle before = emitter.Particles[0];

            // The particle moves by velocity times the 0.5 passed as the second argument.
            emitter.Update(0.5f, 0.5f);
            Assert.Equal(before.Position + before.Velocity * 0.5f, emitter.Particles[0].Position);
            // Age adds up the second arguments: 0.5 + 1.4 = 1.9 is under the term of 2, so both
            // particles live; adding 0.2 makes 2.1 and both die.
            emitter.Update(1.4f, 1.4f);
            Assert.Equal(2, emitter.ActiveParticlesCount);
            emitter.Update(0.2f, 0.2f);
            Assert.Equal(0, emitter.ActiveParticlesCount);
        }

        [Fact]
        public void ShapesPlaceParticles()
        {
            CircleEmitter ring = Circle(true, true);
            ring.Trigger(new Vector2(100, 50));
            Particle p = ring.Particles[0];
            Vector2 offset = p.Position - new Vector2(100, 50);
            // Ring places the particle on the circle of radius 30 around the trigger point.
            Assert.Equal(30, offset.Length(), 3);
            // Radiating particles move straight out from the centre.
            Assert.Equal(10, Vector2.Dot(p.Velocity, offset) / offset.Length(), 3);

            // A line of length 100 centred on the trigger point puts X in -50..50 and keeps Y at
            // the point's 20.
            LineEmitter line = new LineEmitter { Budget = 50, Term = 1, ReleaseQuantity = 50, Length = 100 };
            line.Initialize();
            line.Trigger(new Vector2(0, 20));
            for (int i = 0; i < line.ActiveParticlesCount; i++)
            {
                Assert.InRange(line.Particles[i].Position.X, -50, 50);
                Assert.Equal(20, line.Particles[i].Position.Y);
            }
        }

        [Fact]
        public void ModifiersChangeVelocityAndOpacityOverLife()
        {
            CircleEmitter emitter = Circle(false, false,
                new LinearGravityModifier { Gravity = new Vector2(0, 100) },
                new OpacityModifier { Initial = 0.5f, Ultimate = 0 });
            emitter.Trigger(Vector2.Zero);
            Vector2 velocity = emitter.Particles[0].Velocity;

            // After one unit of elapsed time, gravity (0, 100) adds exactly 100 to the Y velocity,
            // and the opacity has gone from 0.5 toward 0 by half the term: 0.25.
            emitter.Update(1, 1);
            Assert.Equal(velocity + new Vector2(0, 100), emitter.Particles[0].Velocity);
            Assert.Equal(0.25f, emitter.Particles[0].Opacity, 3);
            // Age is 1 + 0.5 = 1.5 of the term of 2, so the opacity is 0.5 × (1 − 0.75) = 0.125.
            emitter.Update(1.5f, 0.5f);
            Assert.Equal(0.125f, emitter.Particles[0].Opacity, 3);
        }
    }
}
