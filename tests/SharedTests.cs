using System;
using KaleidoscopeShared;
using Microsoft.Xna.Framework;
using Xunit;

namespace LevelPipelineContent.Tests
{
    /// <summary>
    /// The level helpers' rules: animations played once or looping, and HUD messages ending
    /// themselves.
    /// </summary>
    public class SharedTests
    {
        static GameTime Tick(double seconds)
        {
            return new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(seconds));
        }

        [Fact]
        public void AnimationsLoopUnlessRunOnceWhichHoldsTheLastFrame()
        {
            AnimatedSprite sprite = new AnimatedSprite(null);
            Animation walk = new Animation(AnimationType.Once, 3, 150, 150, 0, 300);
            Animation crumble = new Animation(AnimationType.PlayOnce, 6, 4, 500, 500, 0, 0);
            sprite.Animations.Add("Walk", walk);
            sprite.Animations.Add("Crumble", crumble);
            sprite.CurrentAnimationName = "Walk";

            // 10 frames a second: 0.35 s later the 3-frame walk has wrapped to frame 0.
            for (int i = 0; i < 7; i++)
                sprite.Update(Tick(.05));
            Assert.Equal(0, walk.CurrentFrame);
            Assert.False(walk.AnimCompleted);

            // Set every update, as the player's death does: one play, then the last frame holds.
            for (int i = 0; i < 10; i++)
            {
                walk.RunOnce = true;
                sprite.Update(Tick(.05));
                if (i == 2)
                    Assert.Equal(new Rectangle(150, 300, 150, 150), walk.SourceRectangle);
            }
            Assert.True(walk.AnimCompleted);
            Assert.Equal(2, walk.CurrentFrame);

            // A later request plays it again.
            sprite.Update(Tick(.05));
            walk.RunOnce = true;
            Assert.False(walk.AnimCompleted);
            Assert.Equal(0, walk.CurrentFrame);

            // A play-once type runs to its end when chosen; frames wrap rows 4 to a row.
            sprite.CurrentAnimationName = "Crumble";
            for (int i = 0; i < 5; i++)
                sprite.Update(Tick(.1));
            Assert.Equal(new Rectangle(500, 500, 500, 500), crumble.SourceRectangle);
            sprite.Update(Tick(.3));
            Assert.True(crumble.AnimCompleted);
            Assert.Equal(5, crumble.CurrentFrame);
        }

        [Fact]
        public void HudMessagesShowFadeAndSwitchThemselvesOff()
        {
            // Created active (the level's title and black cover): shown at once, then faded out.
            HUDMessage title = new HUDMessage(null, Vector2.Zero, .25f, .25, true);
            int updates = 0;
            while (title.MessageActive && updates < 100)
            {
                title.Update(Tick(.1));
                updates++;
            }
            Assert.Equal(3 + 4, updates);

            // Switched on later (credit slides): it fades in first.
            HUDMessage slide = new HUDMessage(null, Vector2.Zero, .25f, .25);
            Assert.False(slide.MessageActive);
            slide.MessageActive = true;
            updates = 0;
            while (slide.MessageActive && updates < 100)
            {
                slide.Update(Tick(.1));
                updates++;
            }
            Assert.Equal(4 + 3 + 4, updates);
        }
    }
}
