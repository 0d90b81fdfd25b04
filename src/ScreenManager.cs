/*
 * Keeps a list of game screens and runs them each frame: Update walks the list from the end so
 * only the topmost screen that is active or transitioning on gets input and lower screens learn
 * they are covered, while Draw walks from the start so later screens paint over earlier ones and
 * skips hidden ones. It also holds assets that screens share, loaded once in LoadContent: the
 * sprite batch, four fonts, a blank texture for fades, the XACT engine, banks, categories and
 * cues, the nine award textures and names, and the awards save data that AwardsScreen reads. Music
 * crossfades step category volumes on a shared timer. Update drives FadeMusicOut while its flag is
 * set, but never calls FadeMusicIn, so a caller must call it every frame until FadeMusicInActive
 * clears.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using KaleidoscopeShared;
using Microsoft.Xna.Framework.Storage;
using EasyStorage;

namespace LevelPipelineContent
{
    public class ScreenManager : DrawableGameComponent
    {
        /// <summary>
        /// The last entry is the topmost screen; its position decides both input priority in Update
        /// and draw order in Draw.
        /// </summary>
        List<GameScreen> screens = new List<GameScreen>();
        /// <summary>
        /// Scratch list refilled every frame; RemoveScreen also removes from it, so a screen
        /// removed while Update is looping is not updated later in that frame.
        /// </summary>
        List<GameScreen> screensToUpdate = new List<GameScreen>();

        /// <summary>
        /// Read once per frame at the start of Update and handed to at most one screen.
        /// </summary>
        InputState input = new InputState();

        public GraphicsDeviceManager GraphicsDeviceManager;
        public int CurrentEntry;

        SpriteBatch spriteBatch;
        SpriteFont appleButterSmall;
        SpriteFont appleButterMedSmall;
        SpriteFont appleButterMedium;
        SpriteFont appleButterLarge;

        /// <summary>
        /// Stretched over the whole viewport and tinted black by FadeBackBufferToBlack.
        /// </summary>
        Texture2D blankTexture;

        // Is this object ready for use? Is changed during the Initialize.
        bool isInitialized;

        // Is tracing enabled? Used to debug the game.
        bool traceEnabled;

        #region Audio Variables

        // A shared device that we will save everything to
        EasyStorage.ISaveDevice device;

        /// <summary>
        /// Never assigned in this class, so it stays null until the SaveAwards setter runs;
        /// AwardsScreen.Draw reads its flags, so it must be set before that screen draws.
        /// </summary>
        SaveAwards saveAwards;

        public AudioEngine AudioEngine;
        public SoundBank SoundBank;
        public WaveBank WaveBank;

        /// <summary>
        /// Volumes start with the main theme at 1 and all four map layers at 0, so only the theme
        /// is audible at startup.
        /// </summary>
        AudioCategory mainTheme;
        public float MainThemeVol = 1.0f;
        
        AudioCategory mapLayer1;
        AudioCategory mapLayer2;
        AudioCategory mapLayer3;
        AudioCategory mapLayer4;

        /// <summary>
        /// These public values are the volumes last pushed to the categories; writing them directly
        /// changes nothing audible until a fade step or LoadContent calls SetVolume.
        /// </summary>
        public float MapLayer1Vol = 0.0f;
        public float MapLayer2Vol = 0.0f;
        public float MapLayer3Vol = 0.0f;
        public float MapLayer4Vol = 0.0f;

        /// <summary>
        /// Each fade tick moves a volume by 0.1, so a full fade takes 10 ticks.
        /// </summary>
        float fadeIncrement = 0.1f;
        /// <summary>
        /// Value fadeDelay is reset to after each tick.
        /// </summary>
        double deafultFadeDelay = 0.02f;
        /// <summary>
        /// Countdown shared by FadeMusicIn and FadeMusicOut; both subtract the frame time from it.
        /// At 60 frames per second (about 0.0167 s each) the first frame leaves 0.0033 and the
        /// second goes below zero, so one tick happens every two frames and a 10-tick fade lasts
        /// about 20 frames.
        /// </summary>
        double fadeDelay = 0.02f;

        /// <summary>
        /// FadeMusicOutActive is checked by Update; FadeMusicInActive is only cleared here, by
        /// FadeMusicIn once its target layer reaches full volume.
        /// </summary>
        public bool FadeMusicInActive = false;
        public bool FadeMusicOutActive = false;

        /// <summary>
        /// Cues are fetched once in LoadContent; only the main theme cue is started in this class.
        /// </summary>
        public Cue MainThemeCue;

        public Cue MapLayer1Cue;
        public Cue MapLayer2Cue;
        public Cue MapLayer3Cue;
        public Cue MapLayer4Cue;

        public SoundEffect MenuClick;

        #endregion

        #region Global Variables

        // Game Awards
        public Texture2D[] AwardTextures = new Texture2D[9];
        /// <summary>
        /// Indexed 0 to 8 in the same order as AwardTextures and the award slots AwardsScreen lays
        /// out in its grid.
        /// </summary>
        public string[] AwardNames = new string[9];

        // Global counters
        public int GlobalPigmentCount;
        public int GlobalLostColorCount;
        public int GlobalEnemiesKilled;

        #endregion

        /// <summary>
        /// Gets the current SpriteBatch object to be used for drawing.
        /// </summary>
        public SpriteBatch SpriteBatch
        {
            get { return spriteBatch; }
        }

        /// <summary>
        /// Gets the various fonts ready for use in the game.
        /// </summary>
        public SpriteFont SmallFont
        {
            get { return appleButterSmall; }
        }

        public SpriteFont MediumSmallFont
        {
            get { return appleButterMedSmall; }
        }

        public SpriteFont MediumFont
        {
            get { return appleButterMedium; }
        }

        public SpriteFont LargeFont
        {
            get { return appleButterLarge; }
        }

        /// <summary>
        /// Is tracing enabled?
        /// </summary>
        public bool TraceEnabled
        {
            get { return traceEnabled; }
            set { traceEnabled = value; }
        }

        /// <summary>
        /// Only stores the device; nothing in this class reads or writes through it.
        /// </summary>
        public ISaveDevice SaveDevice
        {
            get { return device; }
            set { device = value; }
        }

        /// <summary>
        /// Replacing this object changes which award icons AwardsScreen draws on its next frame.
        /// </summary>
        public SaveAwards SaveAwards
        {
            get { return saveAwards; }
            set { saveAwards = value; }
        }

        #region Constructor / Initialize

        /// <summary>
        /// Constructs a new screen manager component.
        /// </summary>
        public ScreenManager(Game game, GraphicsDeviceManager graphicsManager)
            : base(game)
        {
            // Hold onto the graphics manager.
            GraphicsDeviceManager = graphicsManager;
        }

        /// <summary>
        /// Initializes the screen manager component.
        /// </summary>
        public override void Initialize()
        {
            // The DrawableGameComponent base Initialize calls LoadContent, so the screen loop in
            // LoadContent runs before isInitialized is set.
            base.Initialize();

            // From now on AddScreen loads a new screen's content at once; screens added earlier
            // were loaded by LoadContent, so each screen is loaded once.
            isInitialized = true;
        }

        #endregion

        #region LoadContents / UnloadContent

        /// <summary>
        /// Load the assets.
        /// </summary>
        protected override void LoadContent()
        {
            // Shared assets come from the game's own content manager, so they live for the whole
            // game; UnloadContent below only unloads the screens.
            ContentManager content = Game.Content;

            // Create our spriteBatch and ready our fonts.
            spriteBatch = new SpriteBatch(GraphicsDevice);
            appleButterSmall = content.Load<SpriteFont>("Fonts/AppleButterSmall");
            appleButterMedSmall = content.Load<SpriteFont>("Fonts/AppleButterMedSmall");
            appleButterMedium = content.Load<SpriteFont>("Fonts/AppleButterMedium");
            appleButterLarge = content.Load<SpriteFont>("Fonts/AppleButterLarge");

            // Used only as a stretchable solid sprite for the black fade overlay.
            blankTexture = content.Load<Texture2D>("blank");

            #region Audio Loading

            // Load all audio based objects
            AudioEngine = new AudioEngine("Content\\Audio\\MapTheme.xgs");
            // The XACT project, sound bank and wave bank are opened from file paths under Content,
            // not through the content manager.
            SoundBank = new SoundBank(this.AudioEngine, "Content\\Audio\\MapSoundBank.xsb");
            WaveBank = new WaveBank(AudioEngine, "Content\\Audio\\MapWaveBank.xwb");

            // Category names must match those in the XACT project; the fade methods control music
            // only through these five categories.
            mainTheme = AudioEngine.GetCategory("Theme");
            mapLayer1 = AudioEngine.GetCategory("World 1");
            mapLayer2 = AudioEngine.GetCategory("World 2");
            mapLayer3 = AudioEngine.GetCategory("World 3");
            mapLayer4 = AudioEngine.GetCategory("World 4");

            // Default volumes for all tracks
            mainTheme.SetVolume(MainThemeVol);
            // Applies the starting volumes: theme at full, the four map layers silent.
            mapLayer1.SetVolume(MapLayer1Vol);
            mapLayer2.SetVolume(MapLayer2Vol);
            mapLayer3.SetVolume(MapLayer3Vol);
            mapLayer4.SetVolume(MapLayer4Vol);

            // Load the specific Cues
            MainThemeCue = SoundBank.GetCue("Main Theme");
            // The four map cues are fetched here but not played by this class; their categories
            // start at volume 0.
            MapLayer1Cue = SoundBank.GetCue("Kaleidoscope - Map World 1");
            MapLayer2Cue = SoundBank.GetCue("Kaleidoscope - Map World 2");
            MapLayer3Cue = SoundBank.GetCue("Kaleidoscope - Map World 3");
            MapLayer4Cue = SoundBank.GetCue("Kaleidoscope - Map World 4");

            // Start the game with the main theme
            MainThemeCue.Play();

            // Loaded through the content manager as a plain sound effect, separate from the XACT
            // banks.
            MenuClick = content.Load<SoundEffect>("Audio/sfxMenuClick");

            #endregion

            // Load the awards once and we can store it in the manager
            for (int i = 0; i < 9; i++)
            {
                // Builds asset names global_award_0 through global_award_8, so texture i pairs
                // with AwardNames[i].
                AwardTextures[i] = content.Load<Texture2D>("Textures/global_award_" + i.ToString());
            }
            // Names are hard-coded here and read by AwardsScreen when it builds its award entries.
            AwardNames[0] = "Finger Paint";
            AwardNames[1] = "Face Paint";
            AwardNames[2] = "Jewel Theif";
            AwardNames[3] = "Animal Activist";
            AwardNames[4] = "Cooties";
            AwardNames[5] = "Kryptonite";
            AwardNames[6] = "Rambo";
            AwardNames[7] = "Hero";
            AwardNames[8] = "I Heart Kaleidoscope";

            #region ScreenContent

            // Load content for the screens that are loaded
            foreach (GameScreen screen in screens)
            {
                // Loads screens that were added before the component was initialized, since
                // AddScreen skipped loading for them.
                screen.LoadContent();
            }

            #endregion
        }

        /// <summary>
        /// Unload the assets.
        /// </summary>
        protected override void UnloadContent()
        {
            // Unload content as we close out the game.
            foreach (GameScreen screen in screens)
            {
                // Only screen content is unloaded; fonts, textures and audio loaded from
                // Game.Content are not released here.
                screen.UnloadContent();
            }
        }

        #endregion

        #region Fading Audio Tracks

        /// <summary>
        /// Crossfades to one track: 0 is the main theme and 1 to 4 are the map layers. Each tick
        /// lowers every other nonzero volume by 0.1 and raises the target by 0.1, all clamped to
        /// 0..1. Example: layer 1 from theme 1.0 and layer 1 at 0.0 reaches 0.0 and 1.0 after 10
        /// ticks, which clears FadeMusicInActive. Any other number only consumes the timer.
        /// </summary>
        public void FadeMusicIn(int musicLayer, GameTime gameTime)
        {
            // Frame time counts down the shared timer; nothing changes until it reaches zero.
            fadeDelay -= gameTime.ElapsedGameTime.TotalSeconds;

            if (fadeDelay <= 0)
            {
                // The timer is reset, not carried over, so any overshoot below zero is dropped.
                fadeDelay = deafultFadeDelay;
                switch (musicLayer)
                {
                    // Target is the main theme; every map layer is lowered.
                    case 0:
                        if (MapLayer1Vol > 0)
                        {
                            MapLayer1Vol = MathHelper.Clamp(MapLayer1Vol - fadeIncrement, 0, 1);
                            mapLayer1.SetVolume(MapLayer1Vol);
                        }
                        if (MapLayer2Vol > 0)
                        {
                            MapLayer2Vol = MathHelper.Clamp(MapLayer2Vol - fadeIncrement, 0, 1);
                            mapLayer2.SetVolume(MapLayer2Vol);
                        }
                        if (MapLayer3Vol > 0)
                        {
                            MapLayer3Vol = MathHelper.Clamp(MapLayer3Vol - fadeIncrement, 0, 1);
                            mapLayer3.SetVolume(MapLayer3Vol);
                        }
                        if (MapLayer4Vol > 0)
                        {
                            MapLayer4Vol = MathHelper.Clamp(MapLayer4Vol - fadeIncrement, 0, 1);
                            mapLayer4.SetVolume(MapLayer4Vol);
                        }
                        // Clamp caps the sum at exactly 1, so the >= 1 test fires even if ten
                        // float steps of 0.1 add up to slightly over 1.
                        MainThemeVol = MathHelper.Clamp(MainThemeVol + fadeIncrement, 0, 1);
                        mainTheme.SetVolume(MainThemeVol);

                        // The flag clears as soon as the target is full, even if another layer is
                        // still above zero because it started higher than the target's complement.
                        if (MainThemeVol >= 1)
                        {
                            FadeMusicInActive = false;
                        }
                        break;
                    // Same pattern with map layer 1 as the target and the theme lowered with the
                    // other layers.
                    case 1:
                        if (MainThemeVol > 0)
                        {
                            MainThemeVol = MathHelper.Clamp(MainThemeVol - fadeIncrement, 0, 1);
                            mainTheme.SetVolume(MainThemeVol);
                        }
                        if (MapLayer2Vol > 0)
                        {
                            MapLayer2Vol = MathHelper.Clamp(MapLayer2Vol - fadeIncrement, 0, 1);
                            mapLayer2.SetVolume(MapLayer2Vol);
                        }
                        if (MapLayer3Vol > 0)
                        {
                            MapLayer3Vol = MathHelper.Clamp(MapLayer3Vol - fadeIncrement, 0, 1);
                            mapLayer3.SetVolume(MapLayer3Vol);
                        }
                        if (MapLayer4Vol > 0)
                        {
                            MapLayer4Vol = MathHelper.Clamp(MapLayer4Vol - fadeIncrement, 0, 1);
                            mapLayer4.SetVolume(MapLayer4Vol);
                        }
                        MapLayer1Vol = MathHelper.Clamp(MapLayer1Vol + fadeIncrement, 0, 1);
                        mapLayer1.SetVolume(MapLayer1Vol);

                        if (MapLayer1Vol >= 1)
                        {
                            FadeMusicInActive = false;
                        }
                        break;
                    // Target is map layer 2.
                    case 2:
                        if (MainThemeVol > 0)
                        {
                            MainThemeVol = MathHelper.Clamp(MainThemeVol - fadeIncrement, 0, 1);
                            mainTheme.SetVolume(MainThemeVol);
                        }
                        if (MapLayer1Vol > 0)
                        {
                            MapLayer1Vol = MathHelper.Clamp(MapLayer1Vol - fadeIncrement, 0, 1);
                            mapLayer1.SetVolume(MapLayer1Vol);
                        }
                        if (MapLayer3Vol > 0)
                        {
                            MapLayer3Vol = MathHelper.Clamp(MapLayer3Vol - fadeIncrement, 0, 1);
                            mapLayer3.SetVolume(MapLayer3Vol);
                        }
                        if (MapLayer4Vol > 0)
                        {
                            MapLayer4Vol = MathHelper.Clamp(MapLayer4Vol - fadeIncrement, 0, 1);
                            mapLayer4.SetVolume(MapLayer4Vol);
                        }

                        MapLayer2Vol = MathHelper.Clamp(MapLayer2Vol + fadeIncrement, 0, 1);
                        mapLayer2.SetVolume(MapLayer2Vol);

                        if (MapLayer2Vol >= 1)
                        {
                            FadeMusicInActive = false;
                        }
                        break;
                    // Target is map layer 3.
                    case 3:
                        if (MainThemeVol > 0)
                        {
                            MainThemeVol = MathHelper.Clamp(MainThemeVol - fadeIncrement, 0, 1);
                            mainTheme.SetVolume(MainThemeVol);
                        }
                        if (MapLayer1Vol > 0)
                        {
                            MapLayer1Vol = MathHelper.Clamp(MapLayer1Vol - fadeIncrement, 0, 1);
                            mapLayer1.SetVolume(MapLayer1Vol);
                        }
                        if (MapLayer2Vol > 0)
                        {
                            MapLayer2Vol = MathHelper.Clamp(MapLayer2Vol - fadeIncrement, 0, 1);
                            mapLayer2.SetVolume(MapLayer2Vol);
                        }
                        if (MapLayer4Vol > 0)
                        {
                            MapLayer4Vol = MathHelper.Clamp(MapLayer4Vol - fadeIncrement, 0, 1);
                            mapLayer4.SetVolume(MapLayer4Vol);
                        }

                        MapLayer3Vol = MathHelper.Clamp(MapLayer3Vol + fadeIncrement, 0, 1);
                        mapLayer3.SetVolume(MapLayer3Vol);

                        if (MapLayer3Vol >= 1)
                        {
                            FadeMusicInActive = false;
                        }
                        break;
                    // Target is map layer 4.
                    case 4:
                        if (MainThemeVol > 0)
                        {
                            MainThemeVol = MathHelper.Clamp(MainThemeVol - fadeIncrement, 0, 1);
                            mainTheme.SetVolume(MainThemeVol);
                        }
                        if (MapLayer1Vol > 0)
                        {
                            MapLayer1Vol = MathHelper.Clamp(MapLayer1Vol - fadeIncrement, 0, 1);
                            mapLayer1.SetVolume(MapLayer1Vol);
                        }
                        if (MapLayer2Vol > 0)
                        {
                            MapLayer2Vol = MathHelper.Clamp(MapLayer2Vol - fadeIncrement, 0, 1);
                            mapLayer2.SetVolume(MapLayer2Vol);
                        }
                        if (MapLayer3Vol > 0)
                        {
                            MapLayer3Vol = MathHelper.Clamp(MapLayer3Vol - fadeIncrement, 0, 1);
                            mapLayer3.SetVolume(MapLayer3Vol);
                        }
                        MapLayer4Vol = MathHelper.Clamp(MapLayer4Vol + fadeIncrement, 0, 1);
                        mapLayer4.SetVolume(MapLayer4Vol);

                        if (MapLayer4Vol >= 1)
                        {
                            FadeMusicInActive = false;
                        }
                        break;
                    // Unknown layer numbers change no volumes but have still reset the timer.
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Lowers all five categories by 0.1 per tick on the shared timer until all are silent,
        /// then stops them.
        /// </summary>
        public void FadeMusicOut(GameTime gameTime)
        {
            fadeDelay -= gameTime.ElapsedGameTime.TotalSeconds;

            if (fadeDelay <= 0)
            {
                fadeDelay = deafultFadeDelay;
                // Only volumes above zero are stepped, so silent categories are left alone.
                if (MainThemeVol > 0)
                {
                    MainThemeVol = MathHelper.Clamp(MainThemeVol - fadeIncrement, 0, 1);
                    mainTheme.SetVolume(MainThemeVol);
                }
                if (MapLayer1Vol > 0)
                {
                    MapLayer1Vol = MathHelper.Clamp(MapLayer1Vol - fadeIncrement, 0, 1);
                    mapLayer1.SetVolume(MapLayer1Vol);
                }
                if (MapLayer2Vol > 0)
                {
                    MapLayer2Vol = MathHelper.Clamp(MapLayer2Vol - fadeIncrement, 0, 1);
                    mapLayer2.SetVolume(MapLayer2Vol);
                }
                if (MapLayer3Vol > 0)
                {
                    MapLayer3Vol = MathHelper.Clamp(MapLayer3Vol - fadeIncrement, 0, 1);
                    mapLayer3.SetVolume(MapLayer3Vol);
                }
                if (MapLayer4Vol > 0)
                {
                    MapLayer4Vol = MathHelper.Clamp(MapLayer4Vol - fadeIncrement, 0, 1);
                    mapLayer4.SetVolume(MapLayer4Vol);
                }

                // Stop fading when everything is at 0 and stop the cues
                if (MainThemeVol <= 0 && MapLayer1Vol <= 0 && MapLayer2Vol <= 0 &&
                    MapLayer3Vol <= 0 && MapLayer4Vol <= 0)
                {
                    // Clearing the flag stops Update from calling this method again; volumes stay
                    // at 0, so a later FadeMusicIn raises its target from silence.
                    FadeMusicOutActive = false;

                    mainTheme.Stop(AudioStopOptions.Immediate);
                    mapLayer1.Stop(AudioStopOptions.Immediate);
                    mapLayer2.Stop(AudioStopOptions.Immediate);
                    mapLayer3.Stop(AudioStopOptions.Immediate);
                    mapLayer4.Stop(AudioStopOptions.Immediate);

                }
            }
        }

        #endregion

        #region Update and Draw

        /// <summary>
        /// Update all screens.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // Read the keyboard and gamepad.
            input.Update();

            // Fade-out advances one frame at a time here, before the engine update, so the new
            // volumes apply in the same frame.
            if (FadeMusicOutActive)
            {
                FadeMusicOut(gameTime);
            }

            // The XACT engine must be updated regularly for volume changes and cue playback to
            // take effect.
            AudioEngine.Update();

            // Make a copy of the master screen list, to avoid confusion if
            // the process of updating one screen adds or removes others.
            screensToUpdate.Clear();
            // Copying lets a screen's Update add or remove screens without changing the list this
            // loop is walking.
            foreach (GameScreen screen in screens)
                screensToUpdate.Add(screen);

            // While the game window is inactive this starts true, so no screen receives input that
            // frame.
            bool otherScreenHasFocus = !Game.IsActive;
            bool coveredByOtherScreen = false;

            // Loop as long as there are screens waiting to be updated.
            while (screensToUpdate.Count > 0)
            {
                // Pop the topmost screen off the waiting list.
                GameScreen screen = screensToUpdate[screensToUpdate.Count - 1];

                // Popping from the end visits the topmost screen first.
                screensToUpdate.RemoveAt(screensToUpdate.Count - 1);

                // Update the screen.
                screen.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

                // Screens that are transitioning off or hidden neither take input nor cover the
                // screens below them.
                if (screen.ScreenState == ScreenState.TransitionOn ||
                    screen.ScreenState == ScreenState.Active)
                {
                    // If this is the first active screen we came across,
                    // give it a chance to handle input.
                    if (!otherScreenHasFocus)
                    {
                        // Deal with all the input.
                        screen.HandleInput(input);

                        // Marks input as consumed so every lower screen sees otherScreenHasFocus
                        // as true.
                        otherScreenHasFocus = true;
                    }

                    // If this is an active non-popup, inform any subsequent
                    // screens that they are covered by it.
                    if (!screen.IsPopup)
                        coveredByOtherScreen = true;
                }
            }

            // Print debug trace?
            if (traceEnabled)
                TraceScreens();
        }

        /// <summary>
        /// Trace screen class names
        /// </summary>
        /// <remarks>This class name trace is useful to debug the life cycle of screens.</remarks>
        void TraceScreens()
        {
            // Builds a comma-separated list of the screens' type names, bottom first, for the
            // trace output.
            List<string> screenNames = new List<string>();

            foreach (GameScreen screen in screens)
                screenNames.Add(screen.GetType().Name);

            // Written only when TraceEnabled is true, once per Update.
            System.Diagnostics.Trace.WriteLine(string.Join(", ", screenNames.ToArray()));
        }

        /// <summary>
        /// Draw all screens.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // Draw each screen that is in the list.
            foreach (GameScreen screen in screens)
            {
                // Hidden screens are skipped; the rest draw bottom to top, so popups appear over
                // what they cover.
                if (screen.ScreenState == ScreenState.Hidden)
                {
                    continue;
                }

                // Each screen begins and ends its own sprite batch, as AwardsScreen.Draw does.
                screen.Draw(gameTime);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Add a screen to the screen manager.
        /// </summary>
        public void AddScreen(GameScreen screen, PlayerIndex? controllingPlayer)
        {
            // Expect a one player controller
            screen.ControllingPlayer = PlayerInput.GetPlayerIndex(
                PlayerInputController.PlayerOne);

            // Set before LoadContent runs, since a screen's LoadContent reads ScreenManager, as
            // AwardsScreen does for its services, awards and viewport.
            screen.ScreenManager = this;
            // Clears any exit state so the new screen takes part in Update normally.
            screen.IsExiting = false;

            // If we have a graphics device, tell the screen to load content.
            if (isInitialized)
            {
                // Before initialization there is no loaded content yet; the manager's LoadContent
                // will load this screen later.
                screen.LoadContent();
            }

            // Appending makes the new screen the topmost, so it gets input first from the next
            // Update.
            screens.Add(screen);
        }

        /// <summary>
        /// Remove a screen from the screen manager. You should normally
        /// use GameScreen.ExitScreen instead of calling this directly, so
        /// the screen can gradually transition off rather than just being
        /// instantly removed.
        /// </summary>
        public void RemoveScreen(GameScreen screen)
        {
            // If we have a graphics device, tell the screen to unload content.
            if (isInitialized)
            {
                // Content is unloaded only if it could have been loaded, matching the rule in
                // AddScreen.
                screen.UnloadContent();
            }

            screens.Remove(screen);
            // Also removed from the pending update list so a screen removed mid-Update is not
            // updated afterwards in that frame.
            screensToUpdate.Remove(screen);
        }

        /// <summary>
        /// Expose the current screens as a array.
        /// </summary>
        public GameScreen[] GetScreens()
        {
            // Returns a copy, so callers may iterate it while screens are added or removed.
            return screens.ToArray();
        }

        /// <summary>
        /// Helper draws a translucent black fullscreen sprite, used for fading
        /// screens in and out, and for darkening the background behind popups.
        /// </summary>
        public void FadeBackBufferToBlack(int alpha)
        {
            // The overlay covers the current viewport, whatever its size.
            Viewport viewport = GraphicsDevice.Viewport;

            spriteBatch.Begin();

            // alpha is cast to byte before scaling, so only 0 to 255 map directly: 128 gives about
            // 0.5 opacity, while 300 wraps to 44. AwardsScreen passes 255 minus its transition
            // alpha.
            spriteBatch.Draw(blankTexture,
                new Rectangle(0, 0, viewport.Width, viewport.Height),
                Color.Black * ((byte)alpha / 255f));

            // Ends its own batch, so callers must call this outside their own Begin and End pair,
            // as AwardsScreen does after End.
            spriteBatch.End();
        }

        #endregion
    }
}
