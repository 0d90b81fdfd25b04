/*
 * Runs the end-credits sequence: a sky backdrop, drifting tint particles, a foreground scene and a
 * series of credit slides shown one at a time, with its own music played through a separate XACT
 * engine. LoadContent builds every slide, texture, emitter and audio object, and Update, Draw and
 * UnloadContent all assume it has run. Update advances to the next slide when the current one
 * turns itself inactive, fades the music during the last slide, and moves on to the map screen
 * after the final slide. Cancelling with player one's controller skips straight to the same map
 * screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using ProjectMercury;
using ProjectMercury.Emitters;
using ProjectMercury.Modifiers;
using ProjectMercury.Renderers;
using KaleidoscopeShared;

namespace LevelPipelineContent
{
    class CreditsScreen : GameScreen
    {
        /// <summary>
        /// Private content manager for this screen, so UnloadContent releases only what the credits
        /// loaded.
        /// </summary>
        ContentManager content;

        public event EventHandler<PlayerIndexEventArgs> Accepted;

        // slides
        List<HUDMessage> slides = new List<HUDMessage>(12);
        /// <summary>
        /// Index into slides; only this slide is updated and drawn.
        /// </summary>
        int currentSlide = 0;

        // scene textures
        Texture2D backgroundLeft;
        Texture2D backgroundRight;
        Texture2D sceneLeft;
        Texture2D sceneRight;

        // Audio
        AudioEngine audioEngine;
        SoundBank soundBank;
        WaveBank waveBank;
        AudioCategory music;
        /// <summary>
        /// Current volume of the "Music" category, lowered in steps during the last slide and
        /// clamped to 0..1.
        /// </summary>
        float musicVol = 1f;
        float fadeIncrement = .005f;
        /// <summary>
        /// Seconds between fade steps; fadeDelay counts down from it and is reset to it after each
        /// step.
        /// </summary>
        double deafultFadeDelay = 0.1;
        double fadeDelay = 0.1;

        // Particles
        LineEmitter tintEmitter;
        PointSpriteRenderer renderer;
        /// <summary>
        /// Counts Update calls so the emitter fires on every 15th one.
        /// </summary>
        int particleDelay = 0;

        /// <summary>
        /// Initializes a new instance of the CreditsScreen class. 
        /// </summary>
        public CreditsScreen()
        {
            // With no transition-on time the credits appear at once; the half-second off time
            // drives the fade to black in Draw.
            TransitionOnTime = TimeSpan.FromSeconds(0);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);
        }

        /// <summary>
        /// Load our graphics content. 
        /// </summary>
        public override void LoadContent()
        {
            // The manager is created only once, so a second LoadContent reuses it.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            // text
            HUDMessage message = new HUDMessage(content.Load<Texture2D>("Textures/credits_00"),
                                                new Vector2(300, 40),
                                                .02f,
                                                4);
            slides.Add(message);
            message = new HUDMessage(content.Load<Texture2D>("Textures/credits_01"),
                                            new Vector2(300, 40),
                                            .02f,
                                            4);
            slides.Add(message);
            message = new HUDMessage(content.Load<Texture2D>("Textures/credits_02"),
                                            new Vector2(300, 40),
                                            .02f,
                                            4);
            slides.Add(message);
            message = new HUDMessage(content.Load<Texture2D>("Textures/credits_03"),
                                            new Vector2(300, 40),
                                            .02f,
                                            4);
            slides.Add(message);
            message = new HUDMessage(content.Load<Texture2D>("Textures/credits_04"),
                                            new Vector2(300, 40),
                                            .02f,
                                            4);
            slides.Add(message);
            message = new HUDMessage(content.Load<Texture2D>("Textures/credits_05"),
                                            new Vector2(300, 40),
                                            .02f,
                                            4);
            slides.Add(message);
            message = new HUDMessage(content.Load<Texture2D>("Textures/credits_06"),
                                            new Vector2(300, 40),
                                            .02f,
                                            4);
            slides.Add(message);
            message = new HUDMessage(content.Load<Texture2D>("Textures/credits_07"),
                                            new Vector2(300, 40),
                                            .02f,
                                            4);
            slides.Add(message);
            message = new HUDMessage(content.Load<Texture2D>("Textures/credits_08"),
                                            new Vector2(300, 40),
                                            .02f,
                                            4);
            slides.Add(message);
            message = new HUDMessage(content.Load<Texture2D>("Textures/credits_09"),
                                            new Vector2(300, 40),
                                            .02f,
                                            4);
            slides.Add(message);
            message = new HUDMessage(content.Load<Texture2D>("Textures/credits_10"),
                                            new Vector2(300, 40),
                                            .02f,
                                            4);
            slides.Add(message);
            message = new HUDMessage(content.Load<Texture2D>("Textures/credits_11"),
                                            new Vector2(300, 40),
                                            .02f,
                                            4);
            slides.Add(message);

            // Every slide starts inactive and then only the first is switched on; Update relies on
            // the active slide's flag going false to advance.
            foreach (HUDMessage m in slides)
            {
                m.MessageActive = false;
            }
            slides[currentSlide].MessageActive = true;


            // background assets
            backgroundLeft = content.Load<Texture2D>("Textures/global_credits_skyL");
            backgroundRight = content.Load<Texture2D>("Textures/global_credits_skyR");
            sceneLeft = content.Load<Texture2D>("Textures/global_credits_left");
            sceneRight = content.Load<Texture2D>("Textures/global_credits_right");

            // Particles
            tintEmitter = new LineEmitter();
            tintEmitter.Budget = 100;
            tintEmitter.Length = 1000;
            tintEmitter.Angle = 0;
            tintEmitter.ReleaseQuantity = 1;
            tintEmitter.ReleaseScale = 32;
            tintEmitter.ReleaseSpeed = 10;
            tintEmitter.ReleaseColour = Color.White.ToVector3();
            tintEmitter.ReleaseOpacity = 0.5f;
            tintEmitter.Term = 20;

            LinearGravityModifier lgmTint = new LinearGravityModifier();
            lgmTint.Gravity = new Vector2(10, 6);
            tintEmitter.Modifiers.Add(lgmTint);
            // Initialize runs before the texture is named and loaded.
            tintEmitter.Initialize();
            tintEmitter.ParticleTextureAssetName = "global_particle_tint";
            tintEmitter.LoadContent(content);

            // Renderer
            renderer = new PointSpriteRenderer();
            // The renderer draws through the game's graphics device, with alpha blending so the
            // half-opaque tint particles blend over the sky.
            renderer.GraphicsDeviceService = ScreenManager.GraphicsDeviceManager;
            renderer.BlendMode = BlendState.AlphaBlend;
            renderer.LoadContent(content);

            // audio
            audioEngine = new AudioEngine(@"Content\Audio\EndCredits.xgs");
            soundBank = new SoundBank(audioEngine, @"Content\Audio\Credits Sound Bank.xsb");
            waveBank = new WaveBank(audioEngine, @"Content\Audio\Credits Wave Bank.xwb");
            // Looked up by category so the fade can lower the volume of whatever cue plays in it,
            // here the "EndCredits" cue started on the next line.
            music = audioEngine.GetCategory("Music");
            soundBank.PlayCue("EndCredits");

        }

        public override void UnloadContent()
        {
            // The banks are disposed before the engine they were created from.
            content.Unload();
            soundBank.Dispose();
            waveBank.Dispose();
            audioEngine.Dispose();
        }

        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Runs first so transition state and IsExiting are current before the slide logic
            // checks them.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // update credits
            slides[currentSlide].Update(gameTime);
            // A slide marks itself inactive when finished, which advances the show; after the
            // last, the map screen loads once, as this screen keeps updating while it leaves.
            if(!slides[currentSlide].MessageActive)
            {
                // With 12 slides this branch runs for indices 0 to 10; at index 11 the else branch
                // takes over.
                if( currentSlide + 1 < slides.Count())
                {
                    currentSlide++;
                    slides[currentSlide].MessageActive = true;
                }
                else if (!IsExiting)
                {
                    ExitScreen();
                    LoadingScreen.Load(ScreenManager, true, null, new MapScreen());
                }
            }

            // fade volume if last slide
            if (currentSlide == slides.Count() - 1)
            {
                // wait a moment
                fadeDelay -= gameTime.ElapsedGameTime.TotalSeconds;
                // One fade step every 0.1 s: starting at 1 and taking off 0.005 each time, the
                // music reaches 0 after 200 steps, about 20 seconds into the last slide.
                if (fadeDelay <= 0.0)
                {
                    fadeDelay = deafultFadeDelay;

                    musicVol = MathHelper.Clamp(musicVol - fadeIncrement, 0, 1);
                    music.SetVolume(musicVol);

                    if (musicVol <= 0)
                    {
                        musicVol = 0;
                    }
                }
            }

            // update particles
            tintEmitter.Update((float)gameTime.TotalGameTime.TotalSeconds, (float)gameTime.ElapsedGameTime.TotalSeconds);
            particleDelay++;
            // Fires on every 15th update, so at 60 updates per second the emitter releases four
            // times a second.
            if (particleDelay % 15 == 0)
            {
                // Released just above the top edge (y = -20), 300 pixels left of the seam between
                // the two sky halves, so particles drift down into view.
                tintEmitter.Trigger(new Vector2(backgroundLeft.Width - 300, -20));
            }

            // The XACT engine must be updated each frame for cue playback and volume changes to
            // take effect.
            audioEngine.Update();
        }

        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;

            // Only player one's mapped controller can skip the credits.
            if (input.IsMenuCancel(PlayerInput.GetPlayerIndex(PlayerInputController.One), out playerIndex))
            {
                // Skipping raises Accepted and leaves for the same map screen as reaching the end
                // of the slides.
                if (Accepted != null)
                    Accepted(this, new PlayerIndexEventArgs(playerIndex));

                ExitScreen();
                LoadingScreen.Load(ScreenManager, true, null, new MapScreen());
            }
        }

        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            ScreenManager.GraphicsDevice.Clear(Color.Black);

            // Drawn in layers: sky, then particles, then the scene and slide on top, so the tint
            // shows only through the scene's transparent parts.
            spriteBatch.Begin();
            spriteBatch.Draw(backgroundLeft, Vector2.Zero, Color.White);
            // The right half is placed at the left half's width, so the two textures join into one
            // wide image.
            spriteBatch.Draw(backgroundRight, new Vector2(backgroundLeft.Width, 0), Color.White);
            spriteBatch.End();

            //tinting
            renderer.RenderEmitter(tintEmitter);

            // scene
            spriteBatch.Begin();
            spriteBatch.Draw(sceneLeft, Vector2.Zero, Color.White);
            spriteBatch.Draw(sceneRight, new Vector2(sceneLeft.Width, 0), Color.White);

            // credits
            slides[currentSlide].Draw(spriteBatch);

            spriteBatch.End();

            // TransitionPosition is above zero only while leaving here, since the on-time is zero.
            if (TransitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
        }

    }
}
