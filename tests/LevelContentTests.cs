using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Xunit;

namespace LevelPipelineContent.Tests
{
    /// <summary>
    /// Each built level loads through the content pipeline and holds what ends it.
    /// </summary>
    public class LevelContentTests
    {
        static readonly string root = Path.Combine(AppContext.BaseDirectory, "Content");

        static Level Load(int world, int level)
        {
            ContentManager content = new ContentManager(new GameServiceContainer(), root);
            return content.Load<Level>("Level/Level_" + world + "_" + level);
        }

        [Theory]
        [MemberData(nameof(GameHarness.Levels), MemberType = typeof(GameHarness))]
        public void LevelLoadsAndHoldsItsEnding(int world, int level)
        {
            Level lvl = Load(world, level);

            Assert.Equal(world.ToString(), lvl.WorldID);
            Assert.Equal(level.ToString(), lvl.LevelID);
            Assert.All(lvl.items, i => Assert.True(i is Pigment || i is PigmentUpgrade || i is LostColor));
            Assert.True(lvl.items.OfType<Pigment>().Count() >= 10);
            Assert.All(lvl.sprites.Concat(lvl.worldObjects.OfType<Sprite>()).Concat(lvl.altWorldObjects.OfType<Sprite>()),
                s => Assert.True(File.Exists(Path.Combine(root, "Textures", s.TextureName + ".xnb")), s.TextureName));

            if (world == 4 && level < 3)
            {
                Assert.Equal(4, lvl.altWorldObjects.OfType<BlackHole>().Count());
            }
            else if (world == 3)
            {
                // Three lanterns of one colour end the level only if that colour's LostColor is present.
                Assert.Contains(lvl.worldObjects.OfType<Lantern>().GroupBy(l => l.LanternType.ToString()).Where(g => g.Count() >= 3),
                    g => lvl.items.OfType<LostColor>().Any(c => c.ColorType.ToString() == g.Key));
            }
            else
            {
                Assert.Contains(lvl.items, i => i is LostColor);
            }
        }

        [Fact]
        public void TrialLevelMeetsEveryEnemyObjectAndItemType()
        {
            Level lvl = Load(1, 1);
            var types = lvl.characters.Cast<object>().Concat(lvl.items).Concat(lvl.worldObjects).Concat(lvl.altWorldObjects)
                .Select(o => o.GetType()).ToList();

            foreach (Type t in new[] { typeof(Walker), typeof(Hopper), typeof(Pusher), typeof(Copycat), typeof(Shooter),
                typeof(ColorDoor), typeof(ColorOrb), typeof(Lantern), typeof(Propeller), typeof(SpikePropeller),
                typeof(SpringBoard), typeof(Swing), typeof(Tilt), typeof(Wheel), typeof(BlackHole), typeof(Fan),
                typeof(HorizontalMoving), typeof(VerticalMoving), typeof(Pigment), typeof(PigmentUpgrade), typeof(LostColor) })
            {
                Assert.Contains(t, types);
            }
        }
    }
}
