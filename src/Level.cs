using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;

using FarseerGames.FarseerPhysics;
using FarseerGames.FarseerPhysics.Controllers;
using FarseerGames.FarseerPhysics.Collisions;
using FarseerGames.FarseerPhysics.Factories;
using FarseerGames.FarseerPhysics.Mathematics;
using Camera = KaleidoscopeShared.Camera;
using CameraState = KaleidoscopeShared.CameraState;
using CameraInputHelper = KaleidoscopeShared.CameraInputHelper;
using ProjectMercury;
using ProjectMercury.Emitters;
using ProjectMercury.Modifiers;
using ProjectMercury.Renderers;
using EasyStorage;

using KaleidoscopeShared;

namespace LevelPipelineContent
{
    /// <summary>
    /// A level is the main screen of the game, this screen is where the players will run, color, and jump around in.
    /// This class also houses all the physical objects that the player can interact with, such as terrain, pigments, lost colors, etc
    /// </summary>
    public class Level : GameScreen
    {
        #region Members
        /// <summary>
        /// The world id is compared as a string against "1" to "4" throughout, and is concatenated
        /// into the save file name ("level" + world + level + ".xml"), the title texture name, the
        /// audio file names and the music cue names, so its text has to match those asset names
        /// exactly.
        /// </summary>
        private string worldID;
        public string WorldID
        {
            get { return worldID; }
            set { worldID = value; }
        }

        /// <summary>
        /// The level id joins the world id in the save file name and the title texture name; the
        /// pairs world "3" level "2" and world "4" level "3" select a special camera offset and the
        /// final credits path.
        /// </summary>
        private string levelID;
        public string LevelID
        {
            get { return levelID; }
            set { levelID = value; }
        }

        /// <summary>
        /// These lists are filled by the content pipeline from the named XML elements, and the
        /// capacities only presize them. LoadContent checks most of them for null, but Update and
        /// Draw loop over characters, items, worldObjects, altWorldObjects, checkpoints and lights
        /// without checks.
        /// </summary>
        [ContentSerializer(ElementName = "CHARACTERS", CollectionItemName = "Character")]
        public List<ICharacter> characters = new List<ICharacter>(64);

        [ContentSerializer(ElementName = "ITEMS", CollectionItemName = "Item")]
        public List<Item> items = new List<Item>(64);

        [ContentSerializer(ElementName = "WORLDOBJECTS", CollectionItemName = "Object")]
        public List<IWorldObject> worldObjects = new List<IWorldObject>(64);

        [ContentSerializer(ElementName = "ALTWORLDOBJECTS", CollectionItemName = "AltObject")]
        public List<IAltWorldObject> altWorldObjects = new List<IAltWorldObject>(64);

        [ContentSerializer(ElementName = "CHECKPOINTS", CollectionItemName = "Checkpoint")]
        public List<Checkpoint> checkpoints = new List<Checkpoint>(8);

        /// <summary>
        /// LoadContent merges touching terrain blocks in place, so after loading this list holds
        /// fewer and larger blocks than the serialized data.
        /// </summary>
        [ContentSerializer(ElementName = "TERRAIN", CollectionItemName = "Terrain")]
        public List<Terrain> terrains = new List<Terrain>(725);

        /// <summary>
        /// LoadContent appends two sky sprites for worlds "1" to "4" and then places each Sprite
        /// instance into the layer lists and coloring pools below as well, so a flag set through
        /// one list shows through every other list holding the same sprite.
        /// </summary>
        [ContentSerializer(ElementName = "SPRITES", CollectionItemName = "Sprite")]
        public List<Sprite> sprites = new List<Sprite>(1024);

        [ContentSerializer(ElementName = "LIGHTS", CollectionItemName = "Light")]
        public List<Light> lights = new List<Light>(64);

        /// <summary>
        /// The five layer lists are rebuilt from each sprite's LayerDepth in LoadContent and are
        /// never serialized; Draw gives each its own camera layer matrix and culling box, and draws
        /// layer 0 without culling.
        /// </summary>
        [ContentSerializerIgnore]
        public List<Sprite> layer0Sprites = new List<Sprite>(4);

        [ContentSerializerIgnore]
        public List<Sprite> layer1Sprites = new List<Sprite>(64);

        [ContentSerializerIgnore]
        public List<Sprite> layer2Sprites = new List<Sprite>(128);

        [ContentSerializerIgnore]
        public List<Sprite> layer3Sprites = new List<Sprite>(128);

        [ContentSerializerIgnore]
        public List<Sprite> layer4Sprites = new List<Sprite>(256);

        /// <summary>
        /// Short effects: color-in plays on every frame of a shade-in, award is handed to each
        /// Award message, and pause plays from HandleInput.
        /// </summary>
        SoundEffect sfxColorIn, sfxDie, sfxPause, sfxAward;

        /// <summary>
        /// The music is one cue per layer, each in its own audio category, so layers are faded in
        /// and out only through category volume.
        /// </summary>
        AudioEngine audioEngine;
        SoundBank soundBank;
        WaveBank waveBank;
        AudioCategory layer1, layer2, layer3, layer4, layer5;
        /// <summary>
        /// Volumes start with layer 1 at full and layers 2 to 5 at the float default of 0, so only
        /// the first layer is heard when the level begins.
        /// </summary>
        float layer1Vol = 1f, layer2Vol, layer3Vol, layer4Vol, layer5Vol;
        /// <summary>
        /// FadeMusicIn adds fadeIncrement once each time fadeDelay counts down from 0.02 seconds,
        /// taking a layer from 0 to 1 in ten steps, about 0.2 seconds of game time; Celebrate
        /// subtracts the same step once per frame.
        /// </summary>
        float fadeIncrement = 0.1f;
        double deafultFadeDelay = 0.02;
        double fadeDelay = 0.02;
        /// <summary>
        /// Set when the music layer rises and cleared by FadeMusicIn once that layer reaches full
        /// volume, so a fade spans many frames.
        /// </summary>
        bool FadeMusicInActive = false;
        /// <summary>
        /// The music layer runs from 1 to 5, one above the color layer for the same pigment total;
        /// previousMusicLayer lets Update detect a rise.
        /// </summary>
        int musicLayer = 0, previousMusicLayer = 0;

        /// <summary>
        /// Index 0 is the title message added first in LoadContent; Draw watches that entry to end
        /// the intro letterbox and to release the player.
        /// </summary>
        List<HUDMessage> hudMessages = new List<HUDMessage>(10);
        GamePadState currentPadState = GamePad.GetState(PlayerInput.GetPlayerIndex(PlayerInputController.One));
        GamePadState lastPadState = GamePad.GetState(PlayerInput.GetPlayerIndex(PlayerInputController.One));
        Camera camera;
        CameraInputHelper cameraInput;
        /// <summary>
        /// Starting camera offset of (-Width/6, Height/6) in viewport pixels, or (-Width/6,
        /// -Height/3) in world "3" level "2" when the player starts below Y 300; Update mirrors the
        /// X part when the camera flips.
        /// </summary>
        Vector2 offsetVector;
        Effect bloom, blur;
        /// <summary>
        /// mainTarget receives the world layers during a shade pulse, the two bloomTarget surfaces
        /// receive the shrunken scene through the bloom effect, and gameTarget holds the composite
        /// before it is copied to the back buffer.
        /// </summary>
        RenderTarget2D mainTarget, gameTarget;
        RenderTarget2D[] bloomTarget;
        /// <summary>
        /// Seconds the player must keep looking against the camera's direction before the camera
        /// flips; looking along the camera's direction resets it to 1.
        /// </summary>
        double cameraTimer = 1;
        TimeSpan elapsedTime = TimeSpan.Zero;
        /// <summary>
        /// Shade-in and shade-out each last defaultShadeTime seconds of game time and are reset to
        /// it when they finish.
        /// </summary>
        double defaultShadeTime = 1;
        double shadeInTime = 1;
        double shadeOutTime = 1;
        bool ShadeInActive = false;
        bool ShadeOutActive = false;
        /// <summary>
        /// One flag per pigment threshold, so each threshold starts its shade pulse only once per
        /// level.
        /// </summary>
        bool shade1, shade2, shade3, shade4;
        /// <summary>
        /// Bloom parameters: aValue is passed as "a" and vValue feeds a cosine for "v"; both climb
        /// during shade-in, fall during shade-out and are set to zero when it ends.
        /// </summary>
        float aValue, vValue;

        /// <summary>
        /// levelEmitter is a long line triggered ahead of the player, ventEmitter fires at
        /// on-screen fans, the three color emitters ring pigments, and lostColorEmitter rings lost
        /// colors with a color chosen right before each trigger.
        /// </summary>
        LineEmitter levelEmitter, ventEmitter;
        CircleEmitter redEmitter, yellowEmitter, blueEmitter, lostColorEmitter;
        PointSpriteRenderer renderer, renderer2;
        /// <summary>
        /// simulatorView is created in both the constructor and LoadContent; inactivityController
        /// is created only by the two-argument constructor.
        /// </summary>
        PhysicsSimulatorView simulatorView;
        InactivityController inactivityController;

        /// <summary>
        /// HUD meter state: normalHeight is the full meter height in pixels, the current heights
        /// start full and step one pixel per Draw toward ratio * normalHeight, and the meter
        /// positions move the opposite way so the drawn part shrinks from the top.
        /// </summary>
        double normalHeight = 90;
        double desiredBlueHeight, currentBlueHeight = 90;
        int blueMeterPosition;
        double desiredRedHeight, currentRedHeight = 90;
        int redMeterPosition;
        double desiredYellowHeight, currentYellowHeight = 90;
        int yellowMeterPosition;
        /// <summary>
        /// Height in pixels of the intro letterbox bars; Draw shrinks it by 2 per frame after the
        /// title message ends, until it falls below zero.
        /// </summary>
        int wideScreenHeight = 80;
        Texture2D redMeter, redMeterPower, redPlate, yellowMeter, yellowMeterPower, yellowPlate, blueMeter, blueMeterPower, bluePlate, blackScreenTex;
        Texture2D titleTexture;

        SpriteFont spriteFont;

        /// <summary>
        /// Coloring pools filled in LoadContent: threshold1Sprites holds dirt and sky and is
        /// colored whole at layer 1, dirtSprites holds non-background dirt drawn in the main pass,
        /// and the three uncolored pools lose members as ColorIn picks them at random.
        /// </summary>
        List<Sprite> threshold1Sprites = new List<Sprite>(1024), dirtSprites = new List<Sprite>(1024), uncoloredPlants = new List<Sprite>(128), uncoloredTrees = new List<Sprite>(128), uncoloredSprites = new List<Sprite>(128);

        /// <summary>
        /// Mana ratios recomputed each Update, 1 meaning full; Draw turns them into meter heights.
        /// </summary>
        double blueRatio, yellowRatio, redRatio;
        int colorLayer = 0, previousColorLayer = 0;
        /// <summary>
        /// Pigment totals at which the color and music layers step; LoadContent derives them from
        /// pigmentCount.
        /// </summary>
        int threshold1, threshold2, threshold3, threshold4;
        /// <summary>
        /// Pool sizes counted at load; ColorIn takes fractions of these fixed counts rather than of
        /// what remains in the pools.
        /// </summary>
        int spriteCount, plantCount, treeCount;

        /// <summary>
        /// Set by picking up a lost color or by the world "3" and "4" goals; once set, Celebrate
        /// runs every Update and Draw covers the screen with the fading black overlay.
        /// </summary>
        bool levelComplete = false;
        /// <summary>
        /// Set by Draw when the title message ends; from then Update clears player.Waiting each
        /// frame.
        /// </summary>
        bool introOver = false;
        bool debugView = false;
        /// <summary>
        /// Opacity from 0 to 1 of the ending black overlay, raised 0.005 per frame by Celebrate;
        /// reaching 1 opens the end or credits screen.
        /// </summary>
        float endingScreenAlpha = 0;

        Player player;
        /// <summary>
        /// Spawn point used on respawn; it starts at checkpoints[0] and follows activated
        /// checkpoints each Update.
        /// </summary>
        Checkpoint lastCheckPoint;
        ContentManager content;

        /// <summary>
        /// Counts Update calls; emitter triggers fire when it is a multiple of 4, so once every
        /// fourth frame.
        /// </summary>
        int particleDelay = 0;
        int frameRate = 0, frameCounter = 0;

        /// <summary>
        /// Culling boxes, one per parallax layer; Update centers each on the camera position with X
        /// scaled by that layer's parallax factor.
        /// </summary>
        AABB screenBounds4, screenBounds3, screenBounds2, screenBounds1;
        Matrix cameraMatrix;
        List<int> usedRandomInts = new List<int>();
        Random random = new Random();

        /// <summary>
        /// Seconds between death and respawn; it counts down only while the player is dead and is
        /// reset after each respawn.
        /// </summary>
        double respawnTime = .5, defaultRespawnTime = .5;
        /// <summary>
        /// enemiesKilled is copied from player.Enemies every Update and feeds the awards and the
        /// save; layersFilled is written into the save.
        /// </summary>
        int layersFilled, enemiesKilled;
        /// <summary>
        /// These three flags go into the save and gate awards; playerDied is set on the first
        /// respawn and completed only by the world "4" goal.
        /// </summary>
        bool usedPowers, playerDied, completed;
        /// <summary>
        /// Totals read from this level's save at load; the save written on completion adds this
        /// run's counts to them.
        /// </summary>
        int previousPigments, previousEnemies;
        /// <summary>
        /// pigmentCount is the number of pigments placed in this level; the global counts come from
        /// ScreenManager at load and are added to this run's counts in the award checks.
        /// </summary>
        int pigmentCount, globalPigmentCount, globalLostColorCount, globalEnemiesKilled;
        SaveAwards saveAwards;

        /// <summary>
        /// The award most recently created in Update.
        /// </summary>
        Award newAward;
        SaveGame sg;
        /// <summary>
        /// Together these let only one Award update at a time; the award loop in Update shows how
        /// the queue advances.
        /// </summary>
        int activeAward = 0;
        bool queueAward = false;
        /// <summary>
        /// Seconds of dancing after completion before the fade to black starts.
        /// </summary>
        double celebrateTime = 1.5;
        #endregion

        #region Constructors
        /// <summary>
        /// Empty constructor needed by the XML serializer
        /// </summary>
        public Level()
        {
        }

        /// <summary>
        /// Initializes the level for the given world and level
        /// </summary>
        /// <param name="_world">
        /// The id of the world the level belongs to
        /// </param>
        /// <param name="_level">
        /// The id of the level to load
        /// </param>
        public Level(string _world, string _level)
        {
            // Only this constructor creates the inactivity controller and sets the ids;
            // LoadContent creates the camera input helper and simulator view again anyway.
            cameraInput = new CameraInputHelper();
            simulatorView = new PhysicsSimulatorView(Physics.Simulator);
            inactivityController = new InactivityController(Physics.Simulator);
            inactivityController.ActivationDistance = 400;
            inactivityController.MaxIdleTime = 2000;
            inactivityController.Enabled = true;
            worldID = _world;
            levelID = _level;
        }
        #endregion

        #region Loading and saving
        /// <summary>
        /// Loads all the graphics content needed for the level
        /// </summary>
        public override void LoadContent()
        {
            // Recreated here so they exist even when the level was built by the parameterless
            // constructor used by the serializer.
            cameraInput = new CameraInputHelper();
            simulatorView = new PhysicsSimulatorView(Physics.Simulator);

            // The content manager is created once; a repeated LoadContent reuses the same manager.
            if (content == null)
            {
                content = new ContentManager(ScreenManager.Game.Services, "Content");
            }

            // Open save game
            this.ScreenManager.SaveDevice.Load("level" + WorldID + LevelID + ".xml", this.LoadGame);

            // The save callback fills sg through LoadGame, and these reads assume it has done so
            // by the time Load returns. Global totals and award flags come from ScreenManager and
            // are compared against in Update.
            previousPigments = sg.PigmentsCollected;
            previousEnemies = sg.EnemiesKilled;
            globalEnemiesKilled = this.ScreenManager.GlobalEnemiesKilled;
            globalPigmentCount = this.ScreenManager.GlobalPigmentCount;
            globalLostColorCount = this.ScreenManager.GlobalLostColorCount;
            saveAwards = this.ScreenManager.SaveAwards;

            simulatorView.LoadContent(this.ScreenManager.GraphicsDevice, content);

            // The default spawn at (50, 0) is appended at the end, so checkpoints[0] is the first
            // serialized checkpoint when one exists and the default only when the list was empty.
            if (checkpoints != null)
            {
                Checkpoint initialSpawn = new Checkpoint();
                initialSpawn.Position = new Vector2(50, 0);
                checkpoints.Add(initialSpawn);

                foreach (Checkpoint cp in checkpoints)
                {
                    cp.LoadContent(content);
                }

                lastCheckPoint = checkpoints[0];
            }

            player = new Player();
            // The player starts at lastCheckPoint, which only the checkpoint block above sets.
            player.Position = this.lastCheckPoint.Position;
            player.LoadContent(content);

            redMeter = content.Load<Texture2D>("Textures/global_redpigment_0");
            redMeterPower = content.Load<Texture2D>("Textures/global_redpigment_9");
            redPlate = content.Load<Texture2D>("Textures/global_redpigment_plate");
            yellowMeter = content.Load<Texture2D>("Textures/global_yellowpigment_0");
            yellowMeterPower = content.Load<Texture2D>("Textures/global_yellowpigment_9");
            yellowPlate = content.Load<Texture2D>("Textures/global_yellowpigment_plate");
            blueMeter = content.Load<Texture2D>("Textures/global_bluepigment_0");
            blueMeterPower = content.Load<Texture2D>("Textures/global_bluepigment_9");
            bluePlate = content.Load<Texture2D>("Textures/global_bluepigment_plate");
            blackScreenTex = content.Load<Texture2D>("Textures/global_screen_black");
            // The title asset name is built from both ids, for example world "2" level "1" gives
            // "Textures/global_title_2_1".
            titleTexture = content.Load<Texture2D>("Textures/global_title_" + this.worldID + "_" + this.levelID);

            // Centres the title on the viewport: x = viewport width / 2 - texture width / 2, so a
            // 1280 viewport and a 400 wide texture give 440. It is added first and so becomes
            // hudMessages[0].
            int titlex = this.ScreenManager.GraphicsDevice.Viewport.Width / 2 - titleTexture.Width / 2;
            HUDMessage hudTitle = new HUDMessage(titleTexture, new Vector2(titlex, this.ScreenManager.GraphicsDevice.Viewport.Height / 2 - titleTexture.Height / 2), .01f, 2.5, true);
            hudMessages.Add(hudTitle);

            // A black screen message at the origin, added after the title so it sits at index 1.
            HUDMessage hudFade = new HUDMessage(blackScreenTex, Vector2.Zero, .01f, .5, true);
            hudMessages.Add(hudFade);

            #region Content Loading
            if (characters != null)
            {
                foreach (ICharacter chara in characters)
                {
                    if (chara.CharacterType == CharacterType.Shooter)
                    {
                        // Shooters in worlds "2" to "4" get a matching world code before their
                        // content loads; in any other world WorldCode is left unchanged.
                        Shooter sh = (Shooter)chara;
                        switch (worldID)
                        {
                            case ("2"):
                                sh.WorldCode = "w2";
                                break;
                            case ("3"):
                                sh.WorldCode = "w3";
                                break;
                            case ("4"):
                                sh.WorldCode = "w4";
                                break;
                        }
                    }
                    chara.LoadContent(content);
                }
            }

            if (terrains != null)
            {
                // Horizontal merge: for block t, look for another block on the same row (Y within
                // 5) whose centre is no further than half of each width plus 30 away; absorb it by
                // adding its width, shift t's centre half of t2's width toward it, remove t2 and
                // scan again. Example: t at X 0 and t2 at X 128, both 128 wide: 128 <= 158, so t
                // becomes 256 wide at X 64, spanning -64 to 192. The loop bound is reread as the
                // list shrinks.
                for (int i = 0; i < terrains.Count - 1; i++)
                {
                    Terrain t = terrains[i];
                    bool found = true;

                    while (found)
                    {
                        found = false;
                        for (int j = 0; j < terrains.Count; j++)
                        {
                            Terrain t2 = terrains[j];
                            // Blocks at exactly the same position are never merged with each
                            // other; this is also what keeps t from matching itself.
                            if (t2.Position != t.Position &&
                                MathHelper.Distance(t.Position.X, t2.Position.X) <=
                                    (t.Width / 2 + t2.Width / 2 + 30) &&
                                MathHelper.Distance(t.Position.Y, t2.Position.Y) <= 5)
                            {
                                t.Width = t.Width + t2.Width;
                                if (t.Position.X < t2.Position.X)
                                {
                                    t.Position = new Vector2(t.Position.X + (t2.Width / 2), t.Position.Y);
                                }
                                else
                                {
                                    t.Position = new Vector2(t.Position.X - (t2.Width / 2), t.Position.Y);
                                }
                                terrains.Remove(t2);
                                found = true;
                                break;
                            }
                        }
                    }
                }

                // Vertical merge of list neighbours only: two 128 wide blocks whose X differ by at
                // most 5 and Y by at most 135 become one block 256 high, moved 64 toward the
                // removed one. Example: Y 0 and Y 128 become one block at Y 64.
                for (int i = 0; i < terrains.Count - 1; i++)
                {
                    Terrain t = terrains[i];
                    Terrain t2 = terrains[i + 1];
                    if ((MathHelper.Distance(t.Position.X, t2.Position.X) <= 5) &&
                        (MathHelper.Distance(t.Position.Y, t2.Position.Y) <= 135) &&
                        t.Width == 128 && t2.Width == 128)
                    {
                        t.Height = 256;
                        if (t.Position.Y < t2.Position.Y)
                        {
                            t.Position = new Vector2(t.Position.X, t.Position.Y + 64);
                        }
                        else
                        {
                            t.Position = new Vector2(t.Position.X, t.Position.Y - 64);
                        }
                        terrains.Remove(t2);
                    }
                }

                // The same pairing one size up: two 256 high neighbours within 260 in Y become one
                // block 512 high, moved 128 toward the removed one, so Y 64 and Y 320 give Y 192.
                for (int i = 0; i < terrains.Count - 1; i++)
                {
                    Terrain t = terrains[i];
                    Terrain t2 = terrains[i + 1];
                    if ((MathHelper.Distance(t.Position.X, t2.Position.X) <= 5) &&
                        (MathHelper.Distance(t.Position.Y, t2.Position.Y) <= 260) &&
                        t.Height == 256 && t2.Height == 256)
                    {
                        t.Height = 512;
                        if (t.Position.Y < t2.Position.Y)
                        {
                            t.Position = new Vector2(t.Position.X, t.Position.Y + 128);
                        }
                        else
                        {
                            t.Position = new Vector2(t.Position.X, t.Position.Y - 128);
                        }
                        terrains.Remove(t2);
                    }
                }

                // Only blocks that survived the merges have their content loaded.
                foreach (Terrain ter in terrains)
                {
                    ter.LoadContent(content);
                }
            }

            // Sky sprites are added before the sprite loop so they are loaded and sorted with the
            // rest; their names contain "_sky", which puts them in the layer 1 color pool and
            // keeps them out of the camera bounds scan. World "3" uses a second texture on the
            // right half, and other worlds get no sky.
            if (worldID == "1")
            {
                sprites.Add(new Sprite("w1_sky", new Vector2(-400, 0), 0, 1.25f, SpriteEffects.None, 0, 0, 0));
                sprites.Add(new Sprite("w1_sky", new Vector2(400, 0), 0, 1.25f, SpriteEffects.None, 0, 0, 0));
            }
            else if (worldID == "2")
            {
                sprites.Add(new Sprite("w2_sky", new Vector2(-400, 0), 0, 1.25f, SpriteEffects.None, 0, 0, 0));
                sprites.Add(new Sprite("w2_sky", new Vector2(400, 0), 0, 1.25f, SpriteEffects.None, 0, 0, 0));
            }
            else if (worldID == "3")
            {
                sprites.Add(new Sprite("w3_sky", new Vector2(-400, 0), 0, 1.25f, SpriteEffects.None, 0, 0, 0));
                sprites.Add(new Sprite("w3_sky_2", new Vector2(400, 0), 0, 1.25f, SpriteEffects.None, 0, 0, 0));
            }
            else if (worldID == "4")
            {
                sprites.Add(new Sprite("w4_sky", new Vector2(-400, 0), 0, 1.25f, SpriteEffects.None, 0, 0, 0));
                sprites.Add(new Sprite("w4_sky", new Vector2(400, 0), 0, 1.25f, SpriteEffects.None, 0, 0, 0));
            }

            if (sprites != null)
            {
                foreach (Sprite sprite in sprites)
                {
                    sprite.LoadContent(content);

                    // Foliage sways between two random limits around its starting rotation.
                    // RandomInt(10, 40) yields 10 to 39, so each limit lies 0.05 to 0.195 from the
                    // rotation, and the step is 1 to 9 times 0.0004, that is 0.0004 to 0.0036.
                    if (sprite.TextureName.Contains("flower") ||
                        sprite.TextureName.Contains("pollen") ||
                        sprite.TextureName.Contains("plant"))
                    {
                        sprite.SwayEnabled = true;
                        sprite.MaxRotation = sprite.Rotation + (RandomInt(10, 40) * .005);
                        sprite.MinRotation = sprite.Rotation + (RandomInt(10, 40) * -.005);
                        sprite.RotationIncrement = RandomInt(1, 10) * .0004;
                    }

                    // The pools are exclusive and tested in this order: dirt, then sky, then
                    // foliage including mushrooms, then trees. All dirt joins the layer 1 pool;
                    // non-background dirt also joins dirtSprites, which Draw renders in the main
                    // pass.
                    if (sprite.TextureName.Contains("dirt_"))
                    {
                        threshold1Sprites.Add(sprite);

                        if (!sprite.TextureName.Contains("background"))
                        {
                            dirtSprites.Add(sprite);
                        }
                    }
                    else if (sprite.TextureName.Contains("_sky"))
                    {
                        threshold1Sprites.Add(sprite);
                    }
                    else if (sprite.TextureName.Contains("flower") ||
                        sprite.TextureName.Contains("pollen") ||
                        sprite.TextureName.Contains("plant") ||
                        sprite.TextureName.Contains("mushroom"))
                    {
                        uncoloredPlants.Add(sprite);
                        plantCount++;
                    }
                    else if (sprite.TextureName.Contains("_tree"))
                    {
                        uncoloredTrees.Add(sprite);
                        treeCount++;
                    }

                    // LayerDepth picks the parallax list; dirt at depth 4 is left out because it
                    // is drawn through dirtSprites in the main pass, and a sprite with any other
                    // depth joins no layer list.
                    switch (sprite.LayerDepth)
                    {
                        case (4): if (!sprite.TextureName.Contains("dirt_")) layer4Sprites.Add(sprite); break;
                        case (3): layer3Sprites.Add(sprite); break;
                        case (2): layer2Sprites.Add(sprite); break;
                        case (1): layer1Sprites.Add(sprite); break;
                        case (0): layer0Sprites.Add(sprite); break;
                    }
                }

                // Each list is ordered by texture name, which fixes draw order within a layer and
                // places sprites sharing a texture next to each other.
                dirtSprites.Sort(delegate(Sprite s1, Sprite s2)
                {
                    return s1.TextureName.CompareTo(s2.TextureName);
                });

                layer4Sprites.Sort(delegate(Sprite s1, Sprite s2)
                            {
                                return s1.TextureName.CompareTo(s2.TextureName);
                            });
                layer3Sprites.Sort(delegate(Sprite s1, Sprite s2)
                            {
                                return s1.TextureName.CompareTo(s2.TextureName);
                            });
                layer2Sprites.Sort(delegate(Sprite s1, Sprite s2)
                            {
                                return s1.TextureName.CompareTo(s2.TextureName);
                            });
                layer1Sprites.Sort(delegate(Sprite s1, Sprite s2)
                            {
                                return s1.TextureName.CompareTo(s2.TextureName);
                            });
                layer0Sprites.Sort(delegate(Sprite s1, Sprite s2)
                            {
                                return s1.TextureName.CompareTo(s2.TextureName);
                            });
            }

            if (items != null)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    Item item = items[i];
                    item.LoadContent(content);
                    // pigmentCount counts the pigments placed in the level and later sets the
                    // thresholds. Lost colors take their state from the save: purple from
                    // LostColor1, green from LostColor2 and orange from LostColor3, and one not
                    // yet earned shows its grey texture.
                    if (item.ItemType == ItemType.Pigment)
                    {
                        pigmentCount++;
                    }
                    else if (item.ItemType == ItemType.LostColor)
                    {
                        LostColor potion = (LostColor)item;
                        if (potion.ColorType == ColorType.Purple)
                        {
                            potion.Active = sg.LostColor1;
                            if (!potion.Active)
                            {
                                potion.Texture = potion.GreyTexture;
                            }
                        }
                        else if (potion.ColorType == ColorType.Green)
                        {
                            potion.Active = sg.LostColor2;
                            if (!potion.Active)
                            {
                                potion.Texture = potion.GreyTexture;
                            }
                        }
                        else if (potion.ColorType == ColorType.Orange)
                        {
                            potion.Active = sg.LostColor3;
                            if (!potion.Active)
                            {
                                potion.Texture = potion.GreyTexture;
                            }
                        }
                    }
                    else if (item.ItemType == ItemType.PigmentUpgrade)
                    {
                        // The capacity upgrade item's Active state also comes from the save.
                        PigmentUpgrade pigUp = (PigmentUpgrade)item;
                        pigUp.Active = sg.CapacityUpgrade;
                    }
                }
            }

            // Thresholds at 10%, 30%, 60% and 100% of the pigments, truncated: 50 pigments give 5,
            // 15, 30 and 50, and 7 give 0, 2, 4 and 7. With no pigments all four are 0, so the
            // first Update already reaches color layer 4.
            threshold1 = (int)(pigmentCount * .1);
            threshold2 = (int)(pigmentCount * .3);
            threshold3 = (int)(pigmentCount * .6);
            threshold4 = pigmentCount;

            if (worldObjects != null)
            {
                foreach (IWorldObject worldObject in worldObjects)
                {
                    worldObject.LoadContent(content);

                    // Objects of these exact runtime types join the general coloring pool and
                    // raise spriteCount; GetType is compared for equality, so subclasses of these
                    // types are not matched.
                    if (worldObject.GetType() == typeof(Circle))
                    {
                        Circle circ = (Circle)worldObject;
                        uncoloredSprites.Add(circ);
                        spriteCount++;
                    }
                    else if (worldObject.GetType() == typeof(Propeller))
                    {
                        Propeller propeller = (Propeller)worldObject;
                        uncoloredSprites.Add(propeller);
                        spriteCount++;
                    }
                    else if (worldObject.GetType() == typeof(SpikePropeller))
                    {
                        SpikePropeller spikePropeller = (SpikePropeller)worldObject;
                        uncoloredSprites.Add(spikePropeller);
                        spriteCount++;
                    }
                    else if (worldObject.GetType() == typeof(SpringBoard))
                    {
                        SpringBoard springBoard = (SpringBoard)worldObject;
                        uncoloredSprites.Add(springBoard);
                        spriteCount++;
                    }
                    else if (worldObject.GetType() == typeof(Swing))
                    {
                        Swing swing = (Swing)worldObject;
                        uncoloredSprites.Add(swing);
                        spriteCount++;
                    }
                    else if (worldObject.GetType() == typeof(Tilt))
                    {
                        Tilt tilt = (Tilt)worldObject;
                        uncoloredSprites.Add(tilt);
                        spriteCount++;
                    }
                    else if (worldObject.GetType() == typeof(Wheel))
                    {
                        Wheel wheel = (Wheel)worldObject;
                        uncoloredSprites.Add(wheel);
                        spriteCount++;
                    }
                }
            }

            if (altWorldObjects != null)
            {
                foreach (IAltWorldObject worldObject in altWorldObjects)
                {
                    worldObject.LoadContent(content);

                    // Moving platforms of the two listed types join the same coloring pool.
                    if (worldObject.GetType() == typeof(HorizontalMoving))
                    {
                        HorizontalMoving hMove = (HorizontalMoving)worldObject;
                        uncoloredSprites.Add(hMove);
                        spriteCount++;
                    }
                    else if (worldObject.GetType() == typeof(VerticalMoving))
                    {
                        VerticalMoving vMove = (VerticalMoving)worldObject;
                        uncoloredSprites.Add(vMove);
                        spriteCount++;
                    }
                }
            }

            if (lights != null)
            {
                foreach (Light light in lights)
                {
                    light.LoadContent(content);
                }
            }
            #endregion

            // Horizontal camera limits: non-sky sprite X positions widen a range that starts at
            // 1000 for both ends, then each limit is pulled inward by 1.25 half viewport widths,
            // 800 for a 1280 wide viewport.
            float gameBoundsXMin = 1000;
            float gameBoundsXMax = 1000;

            foreach (Sprite sprite in sprites)
            {
                if (!sprite.TextureName.Contains("_sky"))
                {
                    if (sprite.Position.X < gameBoundsXMin)
                    {
                        gameBoundsXMin = sprite.Position.X;
                    }
                    else if (sprite.Position.X > gameBoundsXMax)
                    {
                        gameBoundsXMax = sprite.Position.X;
                    }
                }
            }

            gameBoundsXMin = gameBoundsXMin + ((ScreenManager.GraphicsDevice.Viewport.Width / 2) * 1.25f);
            gameBoundsXMax = gameBoundsXMax - ((ScreenManager.GraphicsDevice.Viewport.Width / 2) * 1.25f);

            // World "3" level "2" with the player starting below Y 300 uses a vertical offset of
            // minus a third of the viewport height instead of plus a sixth; Update applies the
            // same rule whenever the camera flips.
            if (worldID == "3" && levelID == "2" && player.PlayerBody.Position.Y > 300)
            {
                this.offsetVector = new Vector2(-ScreenManager.GraphicsDevice.Viewport.Width / 6, -ScreenManager.GraphicsDevice.Viewport.Height / 3);
            }
            else
            {
                this.offsetVector = new Vector2(-ScreenManager.GraphicsDevice.Viewport.Width / 6, ScreenManager.GraphicsDevice.Viewport.Height / 6);
            }
             
            // The camera starts half a viewport to the right of the player and follows the player
            // body; its vertical limits are -25000 and 25000.
            camera = new Camera(new Vector2(ScreenManager.GraphicsDevice.Viewport.Width, ScreenManager.GraphicsDevice.Viewport.Height), new Vector2(player.Position.X + ScreenManager.GraphicsDevice.Viewport.Width / 2, player.Position.Y), null, null, null, .85f, null, null, null, new Vector2(gameBoundsXMin, -25000), new Vector2(gameBoundsXMax, 25000), this.offsetVector);
            camera.TrackingBody = player.PlayerBody;

            // The four culling boxes start identical, 2.5 viewport widths by 2.5 viewport heights
            // around the camera, 3200 by 1800 for a 1280 by 720 viewport; Update then moves each
            // by its parallax factor.
            screenBounds4 = new AABB(new Vector2(camera.Position.X - (ScreenManager.GraphicsDevice.Viewport.Width * 1.25f), camera.Position.Y - (ScreenManager.GraphicsDevice.Viewport.Height * 1.25f)),
                                               new Vector2(camera.Position.X + (ScreenManager.GraphicsDevice.Viewport.Width * 1.25f), camera.Position.Y + (ScreenManager.GraphicsDevice.Viewport.Height * 1.25f)));
            screenBounds3 = new AABB(new Vector2(camera.Position.X - (ScreenManager.GraphicsDevice.Viewport.Width * 1.25f), camera.Position.Y - (ScreenManager.GraphicsDevice.Viewport.Height * 1.25f)),
                                               new Vector2(camera.Position.X + (ScreenManager.GraphicsDevice.Viewport.Width * 1.25f), camera.Position.Y + (ScreenManager.GraphicsDevice.Viewport.Height * 1.25f)));
            screenBounds2 = new AABB(new Vector2(camera.Position.X - (ScreenManager.GraphicsDevice.Viewport.Width * 1.25f), camera.Position.Y - (ScreenManager.GraphicsDevice.Viewport.Height * 1.25f)),
                                               new Vector2(camera.Position.X + (ScreenManager.GraphicsDevice.Viewport.Width * 1.25f), camera.Position.Y + (ScreenManager.GraphicsDevice.Viewport.Height * 1.25f)));
            screenBounds1 = new AABB(new Vector2(camera.Position.X - (ScreenManager.GraphicsDevice.Viewport.Width * 1.25f), camera.Position.Y - (ScreenManager.GraphicsDevice.Viewport.Height * 1.25f)),
                                               new Vector2(camera.Position.X + (ScreenManager.GraphicsDevice.Viewport.Width * 1.25f), camera.Position.Y + (ScreenManager.GraphicsDevice.Viewport.Height * 1.25f)));

            // Cached for the particle renderers, which take the matrix by reference; Update
            // refreshes it after each camera update.
            cameraMatrix = camera.CameraMatrix;

            bloom = content.Load<Effect>("Effects/Bloom");
            blur = content.Load<Effect>("Effects/Blur");

            // Bloom surfaces 128 and 256 pixels square; Draw shrinks the scene into them and
            // stretches them back over the screen.
            bloomTarget = new RenderTarget2D[2];
            bloomTarget[0] = new RenderTarget2D(this.ScreenManager.GraphicsDevice, 128, 128, false, SurfaceFormat.Color, DepthFormat.None);
            bloomTarget[1] = new RenderTarget2D(this.ScreenManager.GraphicsDevice, 256, 256, false, SurfaceFormat.Color, DepthFormat.None);

            // Both targets match the back buffer size so the scene can be copied between them at
            // full resolution.
            mainTarget = new RenderTarget2D(this.ScreenManager.GraphicsDevice, 
                this.ScreenManager.GraphicsDevice.PresentationParameters.BackBufferWidth, 
                this.ScreenManager.GraphicsDevice.PresentationParameters.BackBufferHeight, false, SurfaceFormat.Color, DepthFormat.None);
            gameTarget = new RenderTarget2D(this.ScreenManager.GraphicsDevice,
                this.ScreenManager.GraphicsDevice.PresentationParameters.BackBufferWidth,
                this.ScreenManager.GraphicsDevice.PresentationParameters.BackBufferHeight, false, SurfaceFormat.Color, DepthFormat.None);

            sfxColorIn = content.Load<SoundEffect>("Audio/sfxColorIn");
            sfxDie = content.Load<SoundEffect>("Audio/sfxTintDie");
            sfxAward = content.Load<SoundEffect>("Audio/sfxAward");
            sfxPause = content.Load<SoundEffect>("Audio/sfxPause");
            // Each world has its own engine settings, sound bank and wave bank, named with the
            // world id.
            audioEngine = new AudioEngine("Content\\Audio\\Track" + worldID + ".xgs");
            soundBank = new SoundBank(audioEngine, "Content\\Audio\\Sound Bank " + worldID + ".xsb");
            waveBank = new WaveBank(audioEngine, "Content\\Audio\\Wave Bank " + worldID + ".xwb");
            layer1 = audioEngine.GetCategory("Layer1");
            layer2 = audioEngine.GetCategory("Layer2");
            layer3 = audioEngine.GetCategory("Layer3");
            layer4 = audioEngine.GetCategory("Layer4");
            layer5 = audioEngine.GetCategory("Layer5");
            
            // All five cues start at the same moment; from here on which layers are heard is set
            // only through category volume.
            layer1.SetVolume(layer1Vol);
            layer2.SetVolume(layer2Vol);
            layer3.SetVolume(layer3Vol);
            layer4.SetVolume(layer4Vol);
            layer5.SetVolume(layer5Vol);
            soundBank.PlayCue("Kaleidoscope Track " + worldID + " Layer 1");
            soundBank.PlayCue("Kaleidoscope Track " + worldID + " Layer 2");
            soundBank.PlayCue("Kaleidoscope Track " + worldID + " Layer 3");
            soundBank.PlayCue("Kaleidoscope Track " + worldID + " Layer 4");
            soundBank.PlayCue("Kaleidoscope Track " + worldID + " Layer 5");

            spriteFont = content.Load<SpriteFont>("Fonts/Font");

            #region Particle Priming
            // A 6000 long line of white particles with a drift of (-7, 5) and opacity fading from
            // 0.5 to 0; Update triggers it every fourth frame at the player's X + 1000 and Y -
            // 550.
            levelEmitter = new LineEmitter();
            levelEmitter.Budget = 800;
            levelEmitter.Length = 6000;
            levelEmitter.Angle = 0;
            levelEmitter.ReleaseQuantity = 1;
            levelEmitter.ReleaseScale = new VariableFloat { Anchor = 20, Variation = 5 };
            levelEmitter.ReleaseSpeed = new VariableFloat { Anchor = 10, Variation = 3 };
            levelEmitter.ReleaseColour = Color.White.ToVector3();
            levelEmitter.ReleaseOpacity = .5f;
            levelEmitter.Term = 10;

            LinearGravityModifier linModifierB = new LinearGravityModifier();
            linModifierB.Gravity = new Vector2(-7, 5);
            levelEmitter.Modifiers.Add(linModifierB);

            // This opacity modifier instance is also added to the pigment and lost color emitters
            // below, so they share its settings.
            OpacityModifier opacityMod3 = new OpacityModifier();
            opacityMod3.Initial = .5f;
            opacityMod3.Ultimate = 0;
            levelEmitter.Modifiers.Add(opacityMod3);

            levelEmitter.Initialize();
            levelEmitter.ParticleTextureAssetName = "FlowerBurst";
            levelEmitter.LoadContent(content);

            // Ring emitters for pigments; Update triggers the matching one at a pigment's body
            // every fourth frame while the pigment is inside the widest culling box.
            redEmitter = new CircleEmitter();
            redEmitter.Budget = 100;
            redEmitter.Radiate = false;
            redEmitter.Radius = 18;
            redEmitter.ReleaseQuantity = 1;
            redEmitter.ReleaseScale = 40;
            redEmitter.ReleaseSpeed = new VariableFloat { Anchor = 10, Variation = 1 };
            redEmitter.ReleaseOpacity = 1;
            redEmitter.Ring = true;
            redEmitter.Term = 2.5f;
            redEmitter.ReleaseColour = Color.Red.ToVector3();
            redEmitter.ParticleTextureAssetName = "Dust";
            redEmitter.Modifiers.Add(opacityMod3);
            redEmitter.Initialize();
            redEmitter.LoadContent(content);

            yellowEmitter = new CircleEmitter();
            yellowEmitter.Budget = 100;
            yellowEmitter.Radiate = false;
            yellowEmitter.Radius = 18;
            yellowEmitter.ReleaseQuantity = 1;
            yellowEmitter.ReleaseScale = 40;
            yellowEmitter.ReleaseSpeed = new VariableFloat { Anchor = 10, Variation = 1 };
            yellowEmitter.ReleaseOpacity = 1;
            yellowEmitter.Ring = true;
            yellowEmitter.Term = 2.5f;
            yellowEmitter.ReleaseColour = Color.Yellow.ToVector3();
            yellowEmitter.ParticleTextureAssetName = "Dust";
            yellowEmitter.Modifiers.Add(opacityMod3);
            yellowEmitter.Initialize();
            yellowEmitter.LoadContent(content);

            blueEmitter = new CircleEmitter();
            blueEmitter.Budget = 100;
            blueEmitter.Radiate = false;
            blueEmitter.Radius = 18;
            blueEmitter.ReleaseQuantity = 1;
            blueEmitter.ReleaseScale = 40;
            blueEmitter.ReleaseSpeed = new VariableFloat { Anchor = 10, Variation = 1 };
            blueEmitter.ReleaseOpacity = 1;
            blueEmitter.Ring = true;
            blueEmitter.Term = 2.5f;
            blueEmitter.ReleaseColour = Color.Blue.ToVector3();
            blueEmitter.ParticleTextureAssetName = "Dust";
            blueEmitter.Modifiers.Add(opacityMod3);
            blueEmitter.Initialize();
            blueEmitter.LoadContent(content);

            // No release color is set here; Update sets it right before each trigger from the lost
            // color's type and active state.
            lostColorEmitter = new CircleEmitter();
            lostColorEmitter.Budget = 100;
            lostColorEmitter.Radiate = true;
            lostColorEmitter.Radius = 30;
            lostColorEmitter.ReleaseQuantity = 1;
            lostColorEmitter.ReleaseScale = 60;
            lostColorEmitter.ReleaseSpeed = new VariableFloat { Anchor = 10, Variation = 1 };
            lostColorEmitter.ReleaseOpacity = 1;
            lostColorEmitter.Ring = true;
            lostColorEmitter.Term = 2.5f;
            lostColorEmitter.ParticleTextureAssetName = "Dust";
            lostColorEmitter.Modifiers.Add(opacityMod3);
            lostColorEmitter.Initialize();
            lostColorEmitter.LoadContent(content);

            // Vent particles from a 175 long line with gravity (0, -350), fading from full
            // opacity; Update triggers it at each on-screen Fan in worlds "2" to "4".
            ventEmitter = new LineEmitter();
            ventEmitter.Budget = 800;
            ventEmitter.Length = 175;
            ventEmitter.Angle = 0;
            ventEmitter.ReleaseQuantity = 1;
            ventEmitter.ReleaseScale = new VariableFloat { Anchor = 10, Variation = 2 };
            ventEmitter.ReleaseSpeed = new VariableFloat { Anchor = 12, Variation = 3 };
            ventEmitter.ReleaseColour = Color.White.ToVector3();
            ventEmitter.ReleaseOpacity = 1f;
            ventEmitter.Term = 3;

            LinearGravityModifier vLinModifier = new LinearGravityModifier();
            vLinModifier.Gravity = new Vector2(0, -350);
            ventEmitter.Modifiers.Add(vLinModifier);

            OpacityModifier vOpacityMod3 = new OpacityModifier();
            vOpacityMod3.Initial = 1;
            vOpacityMod3.Ultimate = 0;
            ventEmitter.Modifiers.Add(vOpacityMod3);

            ventEmitter.Initialize();
            ventEmitter.ParticleTextureAssetName = "FlowerBurst";
            ventEmitter.LoadContent(content);

            // renderer blends normally and draws the player, pigment and lost color emitters;
            // renderer2 blends additively and draws the vent and level emitters.
            renderer = new PointSpriteRenderer();
            renderer.GraphicsDeviceService = this.ScreenManager.GraphicsDeviceManager;
            renderer.BlendMode = BlendState.AlphaBlend;
            renderer.LoadContent(content);
            
            renderer2 = new PointSpriteRenderer();
            renderer2.GraphicsDeviceService = this.ScreenManager.GraphicsDeviceManager;
            renderer2.BlendMode = BlendState.Additive;
            renderer2.LoadContent(content);
            #endregion

            // Forces a garbage collection once all loading is done.
            GC.Collect();
        }

        /// <summary>
        /// Callback for SaveDevice.Load; replaces sg with the deserialized save.
        /// </summary>
        public void LoadGame(System.IO.Stream stream)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(SaveGame));
            sg = (SaveGame)serializer.Deserialize(stream);
        }

        /// <summary>
        /// Callback for SaveDevice.Save; writes the current sg as XML.
        /// </summary>
        public void SaveGame(System.IO.Stream stream)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(SaveGame));
            serializer.Serialize(stream, sg);
        }
        /// <summary>
        /// Writes the award flags held by ScreenManager, which Update sets from saveAwards each
        /// time an award is earned.
        /// </summary>
        public void SaveAwards(System.IO.Stream stream)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(SaveAwards));
            serializer.Serialize(stream, this.ScreenManager.SaveAwards);
        }

        public override void UnloadContent()
        {
            // Awards are saved each time the level unloads, whatever the outcome.
            // Physics.Simulator is shared, so clearing it removes every body in it, not only this
            // level's.
            this.ScreenManager.SaveDevice.Save("awards_save.xml", this.SaveAwards);
            content.Unload();
            Physics.Simulator.Clear();
            soundBank.Dispose();
            waveBank.Dispose();
            audioEngine.Dispose();
            // The render targets are made outside the content manager, so they are released here.
            mainTarget.Dispose();
            gameTarget.Dispose();
            bloomTarget[0].Dispose();
            bloomTarget[1].Dispose();
        }
        #endregion

        #region Update and Draw
        /// <summary>
        /// Awards earned during this level, in the order earned; Draw shows every active one while
        /// Update advances only the award at the head of the queue.
        /// </summary>
        List<Award> awardMessages = new List<Award>(9);

        /// <summary>
        /// Updates all objects in the world
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            // Everything below runs only while the screen is active, so while another screen has
            // focus the physics, timers, fades and awards stand still.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
            if (IsActive)
            {
                for (int i = 0; i < hudMessages.Count; i++)
                {
                    HUDMessage hudMess = hudMessages[i];

                    if (hudMess.MessageActive)
                    {
                        hudMess.Update(gameTime);
                    }
                }

                // Award queue: while no award holds the queue, activeAward follows the loop index,
                // so the first active award claims it and only that one updates. When it stops
                // being active queueAward clears and a later active award claims it. Example: with
                // A and B both active, A updates every frame until it ends, then B starts
                // updating.
                for (int i = 0; i < awardMessages.Count; i++)
                {
                    Award award = awardMessages[i];
                    if (!queueAward)
                        activeAward = i;
                    if (activeAward == i)
                        if (award.MessageActive)
                        {
                            queueAward = true;
                            award.Update(gameTime);
                        }
                        else
                            queueAward = false;
                }

                player.Update(gameTime, content);
                // Once the intro has ended the player is released from waiting every frame.
                if (introOver)
                {
                    player.Waiting = false;
                }

                // After respawnTime the body moves to the last checkpoint, collision returns, and
                // playerDied is set, which later blocks the survival award and is saved as not
                // survived.
                if (!player.Alive)
                {
                    respawnTime = respawnTime - gameTime.ElapsedGameTime.TotalSeconds;
                    if (respawnTime <= 0)
                    {
                        player.SoundPlayed = false;
                        this.playerDied = true;
                        player.PlayerBody.Position = this.lastCheckPoint.Position;
                        player.PlayerGeom.CollisionEnabled = true;
                        player.Alive = true;
                        player.PlayerAction = PlayerAction.Idle;
                        respawnTime = defaultRespawnTime;
                    }
                }

                // Ratios use doubles and equal 1 when full, so 30 of 60 gives 0.5.
                blueRatio = (double)player.BlueMana / player.BlueCapacity;
                redRatio = (double)player.RedMana / player.RedCapacity;
                yellowRatio = (double)player.YellowMana / player.YellowCapacity;

                // World "3" goal: three lanterns of one color collect the lost color of that color
                // and complete the level; green lanterns are checked first, then purple, then
                // orange.
                if (worldID == "3")
                {
                    if (player.GreenLanterns >= 3)
                    {
                        for (int i = 0; i < items.Count; i++)
                        {
                            Item item = items[i];

                            if (item.ItemType == ItemType.LostColor)
                            {
                                LostColor lc = (LostColor)item;
                                if (lc.ColorType == ColorType.Green)
                                {
                                    lc.Collected = true;
                                    items.Remove(item);
                                    player.Waiting = true;
                                    player.PlayerAction = PlayerAction.Dance;
                                    levelComplete = true;
                                }
                            }
                        }
                    }
                    else if (player.PurpleLanterns >= 3)
                    {
                        for (int i = 0; i < items.Count; i++)
                        {
                            Item item = items[i];

                            if (item.ItemType == ItemType.LostColor)
                            {
                                LostColor lc = (LostColor)item;
                                if (lc.ColorType == ColorType.Purple)
                                {
                                    lc.Collected = true;
                                    items.Remove(item);
                                    player.Waiting = true;
                                    player.PlayerAction = PlayerAction.Dance;
                                    levelComplete = true;
                                }
                            }
                        }
                    }
                    else if (player.OrangeLanterns >= 3)
                    {
                        for (int i = 0; i < items.Count; i++)
                        {
                            Item item = items[i];

                            if (item.ItemType == ItemType.LostColor)
                            {
                                LostColor lc = (LostColor)item;
                                if (lc.ColorType == ColorType.Orange)
                                {
                                    lc.Collected = true;
                                    items.Remove(item);
                                    player.Waiting = true;
                                    player.PlayerAction = PlayerAction.Dance;
                                    levelComplete = true;
                                }
                            }
                        }
                    }
                }

                // World "4" goal: four black holes complete the level; this is the only place that
                // sets completed.
                if (worldID == "4" && player.BlackHoles >= 4)
                {
                    this.completed = true;
                    player.Waiting = true;
                    player.PlayerAction = PlayerAction.Dance;
                    levelComplete = true;
                }

                if (blueRatio < 1 || redRatio < 1 || yellowRatio < 1 && !usedPowers)
                {
                    usedPowers = true;
                }

                // Every frame, the activated checkpoint latest in list order becomes the spawn
                // point.
                for (int i = 0; i < checkpoints.Count; i++)
                {
                    Checkpoint check = checkpoints[i];
                    if (check.Activated)
                    {
                        lastCheckPoint = check;
                    }
                }

                for (int i = 0; i < characters.Count; i++)
                {
                    ICharacter chara = characters[i];
                    chara.Update(gameTime, player, content);
                }

                // This run's kill count, copied from the player every frame for the awards and the
                // save.
                enemiesKilled = player.Enemies;

                // The ring emitters advance before items trigger new particles in them below.
                redEmitter.Update((float)gameTime.TotalGameTime.TotalSeconds, (float)gameTime.ElapsedGameTime.TotalSeconds);
                yellowEmitter.Update((float)gameTime.TotalGameTime.TotalSeconds, (float)gameTime.ElapsedGameTime.TotalSeconds);
                blueEmitter.Update((float)gameTime.TotalGameTime.TotalSeconds, (float)gameTime.ElapsedGameTime.TotalSeconds);
                lostColorEmitter.Update((float)gameTime.TotalGameTime.TotalSeconds, (float)gameTime.ElapsedGameTime.TotalSeconds);

                // Items update only inside the widest culling box, so an off-screen item keeps its
                // state until it comes into view.
                for (int i = 0; i < items.Count; i++)
                {
                    Item item = items[i];

                    if (screenBounds4.Contains(item.Position))
                    {
                        item.Update(gameTime);

                        // particleDelay is raised later in Update, so every trigger in one frame
                        // sees the same count and all fire together on every fourth frame.
                        if (particleDelay % 4 == 0)
                        {
                            if (item.ItemType == ItemType.Pigment)
                            {
                                Pigment pig = (Pigment)item;
                                if (pig.PigmentColor == PigmentColor.Red)
                                {
                                    redEmitter.Trigger(item.itemBody.Position);
                                }
                                else if (pig.PigmentColor == PigmentColor.Yellow)
                                {
                                    yellowEmitter.Trigger(item.itemBody.Position);
                                }
                                else if (pig.PigmentColor == PigmentColor.Blue)
                                {
                                    blueEmitter.Trigger(item.itemBody.Position);
                                }
                            }
                            else if (item.ItemType == ItemType.LostColor)
                            {
                                // One emitter serves every lost color: its color is set before
                                // each trigger, Magenta for purple and Gray for any lost color not
                                // yet active.
                                LostColor pot = (LostColor)item;
                                if (pot.ColorType == ColorType.Green)
                                {
                                    if (pot.Active)
                                    {
                                        lostColorEmitter.ReleaseColour = Color.Green.ToVector3();
                                        lostColorEmitter.Trigger(item.itemBody.Position);
                                    }
                                    else
                                    {
                                        lostColorEmitter.ReleaseColour = Color.Gray.ToVector3();
                                        lostColorEmitter.Trigger(item.itemBody.Position);
                                    }
                                }
                                else if (pot.ColorType == ColorType.Orange)
                                {
                                    if (pot.Active)
                                    {
                                        lostColorEmitter.ReleaseColour = Color.Orange.ToVector3();
                                        lostColorEmitter.Trigger(item.itemBody.Position);
                                    }
                                    else
                                    {
                                        lostColorEmitter.ReleaseColour = Color.Gray.ToVector3();
                                        lostColorEmitter.Trigger(item.itemBody.Position);
                                    }
                                }
                                else if (pot.ColorType == ColorType.Purple)
                                {
                                    if (pot.Active)
                                    {
                                        lostColorEmitter.ReleaseColour = Color.Magenta.ToVector3();
                                        lostColorEmitter.Trigger(item.itemBody.Position);
                                    }
                                    else
                                    {
                                        lostColorEmitter.ReleaseColour = Color.Gray.ToVector3();
                                        lostColorEmitter.Trigger(item.itemBody.Position);
                                    }
                                }
                            }
                        }

                        // Picking up any lost color completes the level; the item then applies its
                        // pickup to the player and leaves the list.
                        if (item.Collected)
                        {
                            if (item.ItemType == ItemType.LostColor)
                            {
                                player.Waiting = true;
                                player.PlayerAction = PlayerAction.Dance;
                                levelComplete = true;
                            }
                            item.PickedUp(player);
                            items.Remove(item);
                        }
                    }
                }

                // Color layer from the pigment total, highest threshold first: with thresholds 5,
                // 15, 30 and 50, a total of 16 gives layer 2.
                if (player.TotalPigmentsCollected >= threshold4)
                {
                    colorLayer = 4;
                }
                else if (player.TotalPigmentsCollected >= threshold3)
                {
                    colorLayer = 3;
                }
                else if (player.TotalPigmentsCollected >= threshold2)
                {
                    colorLayer = 2;
                }
                else if (player.TotalPigmentsCollected >= threshold1)
                {
                    colorLayer = 1;
                }
                else
                {
                    colorLayer = 0;
                }

                // ColorIn runs once per rise and only with the new layer's value.
                if (colorLayer > previousColorLayer)
                {
                    ColorIn(gameTime);
                }

                previousColorLayer = colorLayer;

                // Every sprite updates each frame, on screen or not, so swaying and fades continue
                // out of view.
                for (int i = 0; i < sprites.Count; i++)
                {
                    Sprite sp = sprites[i];
                    sp.Update(gameTime);
                }

                // The vent emitter advances only in worlds "2" to "4"; Draw renders it in every
                // world.
                if (worldID == "2" || worldID == "3" || worldID == "4")
                {
                    ventEmitter.Update((float)gameTime.TotalGameTime.TotalSeconds, (float)gameTime.ElapsedGameTime.TotalSeconds);
                }

                for (int i = 0; i < worldObjects.Count; i++)
                {
                    IWorldObject worldObject = worldObjects[i];
                    worldObject.Update(gameTime);
                }

                // Moving objects update with the player; every fourth frame each on-screen Fan
                // triggers the vent emitter at its position.
                for (int i = 0; i < altWorldObjects.Count; i++)
                {
                    IAltWorldObject worldObject = altWorldObjects[i];
                    worldObject.Update(gameTime, player);

                    if (particleDelay % 4 == 0)
                    {
                        if (screenBounds4.Contains(worldObject.Position) && worldObject.GetType() == typeof(Fan))
                        {
                            ventEmitter.Trigger(worldObject.Position);
                        }
                    }
                }

                // Camera flip: while moving right, looking left for a second in total flips it to
                // moving left and mirrors the horizontal offset, while looking right resets the
                // timer. The world "3" level "2" vertical rule from LoadContent is applied again.
                // The branch below is the mirror image for moving left.
                if (camera.CameraState == CameraState.MovingRight)
                {
                    if (player.PlayerVision == PlayerVision.LookingLeft)
                    {
                        cameraTimer = cameraTimer - gameTime.ElapsedGameTime.TotalSeconds;
                    }
                    else if (player.PlayerVision == PlayerVision.LookingRight)
                    {
                        cameraTimer = 1;
                    }

                    if (cameraTimer <= 0)
                    {
                        camera.CameraState = CameraState.MovingLeft;
                        if (worldID == "3" && levelID == "2" && player.PlayerBody.Position.Y > 300)
                        {
                            camera._cameraOffset = new Vector2(ScreenManager.GraphicsDevice.Viewport.Width / 6, -ScreenManager.GraphicsDevice.Viewport.Height / 3);
                        }
                        else
                        {
                            camera._cameraOffset = new Vector2(ScreenManager.GraphicsDevice.Viewport.Width / 6, ScreenManager.GraphicsDevice.Viewport.Height / 6);
                        }
                    }
                }
                else if (camera.CameraState == CameraState.MovingLeft)
                {
                    if (player.PlayerVision == PlayerVision.LookingRight)
                    {
                        cameraTimer = cameraTimer - gameTime.ElapsedGameTime.TotalSeconds;
                    }
                    else if (player.PlayerVision == PlayerVision.LookingLeft)
                    {
                        cameraTimer = 1;
                    }

                    if (cameraTimer <= 0)
                    {
                        camera.CameraState = CameraState.MovingRight;
                        if (worldID == "3" && levelID == "2" && player.PlayerBody.Position.Y > 300)
                        {
                            camera._cameraOffset = new Vector2(-ScreenManager.GraphicsDevice.Viewport.Width / 6, -ScreenManager.GraphicsDevice.Viewport.Height / 3);
                        }
                        else
                        {
                            camera._cameraOffset = new Vector2(-ScreenManager.GraphicsDevice.Viewport.Width / 6, ScreenManager.GraphicsDevice.Viewport.Height / 6);
                        }
                    }
                }

                // The camera update runs after any flip so the new offset takes effect this frame.
                cameraInput.Update();
                camera.Update(cameraInput);

                // Parallax culling: with the camera at X 1000, boxes 3, 2 and 1 are centred at X
                // 850, 700 and 550, in step with the slower layers.
                screenBounds4.Position = camera.Position;
                screenBounds3.Position = new Vector2(camera.Position.X * .85f, camera.Position.Y);
                screenBounds2.Position = new Vector2(camera.Position.X * .7f, camera.Position.Y);
                screenBounds1.Position = new Vector2(camera.Position.X * .55f, camera.Position.Y);

                // Refreshed after the camera moves, for the particle renderers in Draw.
                cameraMatrix = camera.CameraMatrix;

                // The music layer is one above the color layer for the same total, from 1 to 5.
                if (player.TotalPigmentsCollected >= threshold4)
                {
                    musicLayer = 5;
                }
                else if (player.TotalPigmentsCollected >= threshold3)
                {
                    musicLayer = 4;
                }
                else if (player.TotalPigmentsCollected >= threshold2)
                {
                    musicLayer = 3;
                }
                else if (player.TotalPigmentsCollected >= threshold1)
                {
                    musicLayer = 2;
                }
                else
                {
                    musicLayer = 1;
                }

                // A rise starts a fade; FadeMusicIn then runs every frame until that layer reaches
                // full volume.
                if (musicLayer > previousMusicLayer)
                {
                    FadeMusicInActive = true;
                }

                if (FadeMusicInActive)
                {
                    FadeMusicIn(gameTime);
                }

                previousMusicLayer = musicLayer;
                // The audio engine is pumped once per frame, after any volume change.
                audioEngine.Update();

                // A shade pulse starts when the total equals a threshold exactly; the flags let
                // each threshold fire once, and the else-if chain allows only one start per frame.
                if (!shade1 && player.TotalPigmentsCollected == threshold1)
                {
                    shade1 = true;
                    ShadeInActive = true;
                }
                else if (!shade2 && player.TotalPigmentsCollected == threshold2)
                {
                    shade2 = true;
                    ShadeInActive = true;
                }
                else if (!shade3 && player.TotalPigmentsCollected == threshold3)
                {
                    shade3 = true;
                    ShadeInActive = true;
                }
                else if (!shade4 && player.TotalPigmentsCollected == threshold4)
                {
                    shade4 = true;
                    ShadeInActive = true;
                }

                // Shade-in plays the color-in sound on each of its frames and raises a by 0.0025
                // and v by 0.025 per frame for defaultShadeTime seconds; shade-out lowers them at
                // the same rates for the same time and then sets both to zero. At 60 updates a
                // second a climbs to about 0.15 and v to about 1.5.
                if (ShadeInActive)
                {
                    sfxColorIn.Play(.015f, 0.0f, 0.0f);
                    aValue = aValue + .0025f;
                    vValue = vValue + .025f;
                    shadeInTime = shadeInTime - gameTime.ElapsedGameTime.TotalSeconds;
                    if (shadeInTime <= 0)
                    {
                        shadeInTime = defaultShadeTime;
                        ShadeInActive = false;
                        ShadeOutActive = true;
                    }
                }
                else if (ShadeOutActive)
                {
                    aValue = aValue - .0025f;
                    vValue = vValue - .025f;
                    shadeOutTime = shadeOutTime - gameTime.ElapsedGameTime.TotalSeconds;
                    if (shadeOutTime <= 0)
                    {
                        shadeOutTime = defaultShadeTime;
                        aValue = 0;
                        vValue = 0;
                        ShadeOutActive = false;
                    }
                }

                levelEmitter.Update((float)gameTime.TotalGameTime.TotalSeconds, (float)gameTime.ElapsedGameTime.TotalSeconds);

                // Raised once per Update; the level emitter fires on every fourth value.
                this.particleDelay++;
                if (this.particleDelay % 4 == 0)
                {
                    levelEmitter.Trigger(new Vector2(player.PlayerBody.Position.X + 1000, player.PlayerBody.Position.Y - 550));
                }

                // The physics step is a fixed 0.02 seconds per Update, independent of the frame's
                // elapsed time.
                Physics.Simulator.Update(.02f);

                // Each award follows the same steps: its flag must still be false, it is set, the
                // flags are copied back to ScreenManager so UnloadContent saves them, and an Award
                // built from the matching index of ScreenManager's award textures and names joins
                // the queue. This one needs 100 pigments counting the global total and this run.
                if (globalPigmentCount + player.TotalPigmentsCollected >= 100 && !saveAwards.Pigments100)
                {
                    saveAwards.Pigments100 = true;
                    this.ScreenManager.SaveAwards = saveAwards;
                    newAward = new Award(this.ScreenManager.AwardTextures[0], this.ScreenManager.AwardNames[0], this.ScreenManager.SmallFont, this.sfxAward);
                    newAward.MessageActive = true;
                    awardMessages.Add(newAward);
                }

                // The same with 250 pigments.
                if (globalPigmentCount + player.TotalPigmentsCollected >= 250 && !saveAwards.Pigments250)
                {
                    saveAwards.Pigments250 = true;
                    this.ScreenManager.SaveAwards = saveAwards;
                    newAward = new Award(this.ScreenManager.AwardTextures[1], this.ScreenManager.AwardNames[1], this.ScreenManager.SmallFont, this.sfxAward);
                    newAward.MessageActive = true;
                    awardMessages.Add(newAward);
                }

                // Needs the global lost color total to equal 26 exactly at a completed level.
                if (globalLostColorCount == 26 && levelComplete && !saveAwards.LostColorsAll)
                {
                    saveAwards.LostColorsAll = true;
                    this.ScreenManager.SaveAwards = saveAwards;
                    newAward = new Award(this.ScreenManager.AwardTextures[2], this.ScreenManager.AwardNames[2], this.ScreenManager.SmallFont, this.sfxAward);
                    newAward.MessageActive = true;
                    awardMessages.Add(newAward);
                }

                // 100 enemies counting the global total and this run.
                if (globalEnemiesKilled + enemiesKilled >= 100 && !saveAwards.Save100Enemies)
                {
                    saveAwards.Save100Enemies = true;
                    this.ScreenManager.SaveAwards = saveAwards;
                    newAward = new Award(this.ScreenManager.AwardTextures[3], this.ScreenManager.AwardNames[3], this.ScreenManager.SmallFont, this.sfxAward);
                    newAward.MessageActive = true;
                    awardMessages.Add(newAward);
                }

                // Completing a level while enemiesKilled is still 0.
                if (enemiesKilled == 0 && levelComplete && !saveAwards.NoEnemiesSaved)
                {
                    saveAwards.NoEnemiesSaved = true;
                    this.ScreenManager.SaveAwards = saveAwards;
                    newAward = new Award(this.ScreenManager.AwardTextures[4], this.ScreenManager.AwardNames[4], this.ScreenManager.SmallFont, this.sfxAward);
                    newAward.MessageActive = true;
                    awardMessages.Add(newAward);
                }

                // Completing a level while usedPowers is still false.
                if (!usedPowers && levelComplete && !saveAwards.NoPowersUsed)
                {
                    saveAwards.NoPowersUsed = true;
                    this.ScreenManager.SaveAwards = saveAwards;
                    newAward = new Award(this.ScreenManager.AwardTextures[5], this.ScreenManager.AwardNames[5], this.ScreenManager.SmallFont, this.sfxAward);
                    newAward.MessageActive = true;
                    awardMessages.Add(newAward);
                }

                // World "4" level "3" completed without any respawn.
                if (levelID == "3" && worldID == "4" && !playerDied && levelComplete && !saveAwards.SurvivedLastLevel)
                {
                    saveAwards.SurvivedLastLevel = true;
                    this.ScreenManager.SaveAwards = saveAwards;
                    newAward = new Award(this.ScreenManager.AwardTextures[6], this.ScreenManager.AwardNames[6], this.ScreenManager.SmallFont, this.sfxAward);
                    newAward.MessageActive = true;
                    awardMessages.Add(newAward);
                }

                // World "4" level "3" completed.
                if (levelID == "3" && worldID == "4" && levelComplete && !saveAwards.BeatGame)
                {
                    saveAwards.BeatGame = true;
                    this.ScreenManager.SaveAwards = saveAwards;
                    newAward = new Award(this.ScreenManager.AwardTextures[7], this.ScreenManager.AwardNames[7], this.ScreenManager.SmallFont, this.sfxAward);
                    newAward.MessageActive = true;
                    awardMessages.Add(newAward);
                }

                // Once all eight earlier flags are set, award index 8 is given once.
                if (saveAwards.Pigments100 && saveAwards.Pigments250 && saveAwards.LostColorsAll &&
                    saveAwards.Save100Enemies && saveAwards.NoEnemiesSaved &&
                    saveAwards.NoPowersUsed && saveAwards.SurvivedLastLevel &&
                    saveAwards.BeatGame && !saveAwards.AllAwards)
                {
                    saveAwards.AllAwards = true;
                    this.ScreenManager.SaveAwards = saveAwards;
                    newAward = new Award(this.ScreenManager.AwardTextures[8], this.ScreenManager.AwardNames[8], this.ScreenManager.SmallFont, this.sfxAward);
                    newAward.MessageActive = true;
                    awardMessages.Add(newAward);
                }

                // Celebrate runs on every Update from completion on.
                if (levelComplete)
                {
                    this.Celebrate(gameTime);
                }

                // While dancing the player is kept alive.
                if (player.PlayerAction == PlayerAction.Dance)
                {
                    player.Alive = true;
                }
            }
        }

        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            // Look up inputs for the active player profile.
            int playerIndex = (int)PlayerInput.GetPlayerIndex(PlayerInputController.One);

            KeyboardState keyboardState = input.CurrentKeyboardStates[playerIndex];
            GamePadState gamePadState = input.CurrentGamePadStates[playerIndex];

            bool gamePadDisconnected = !gamePadState.IsConnected && input.GamePadWasConnected[playerIndex];

            // The game pauses either if the user presses the pause button, or if
            // they unplug the active gamepad. This requires us to keep track of
            // whether a gamepad was ever plugged in, because we don't want to pause
            // on PC if they are playing with a keyboard and have no gamepad at all!
            if (input.IsPauseGame(PlayerInput.GetPlayerIndex(PlayerInputController.One)) || gamePadDisconnected)
            {
                // Plays the pause sound at volume 0.1 and adds the pause menu for the same player
                // one controller the input was read from.
                sfxPause.Play(0.1f, 0.0f, 0.0f);
                this.ScreenManager.AddScreen(new PauseMenuScreen(), PlayerInput.GetPlayerIndex(PlayerInputController.One));
            }
        }

        /// <summary>
        /// Sets specific sprites to their colored textures, there are 4 thresholds at which
        /// randomly chosen parts of the world are colored in as pigments are collected throughout the level.
        /// </summary>
        private void ColorIn(GameTime gameTime)
        {
            // Called once per rise with the new color layer. Layer 1 colors the whole dirt and sky
            // pool; later layers pick random members from the other pools and remove each picked
            // sprite, so it is colored only once.
            switch (colorLayer)
            {
                case (1):
                    for (int i = 0; i < threshold1Sprites.Count; i++)
                    {
                        Sprite sp = threshold1Sprites[i];
                        sp.Colored = true;
                        sp.FadeInActive = true;
                    }
                    break;
                // Layer 2 colors half the plants, a quarter of the trees and a quarter of the
                // objects, measured against load counts and rounded up by the loop: plantCount 20
                // colors 10, and treeCount 6 runs i = 0 and 1, so 2 trees. World "3" skips plants
                // and objects. The Count > 0 checks stop picking once a pool is empty.
                case (2):
                    if (this.worldID != "3")
                    {
                        for (int i = 0; i < plantCount * .5; i++)
                        {
                            if (uncoloredPlants.Count > 0)
                            {
                                int index = RandomInt(0, uncoloredPlants.Count - 1);
                                Sprite sp = uncoloredPlants[index];
                                sp.Colored = true;
                                sp.FadeInActive = true;
                                uncoloredPlants.Remove(sp);
                            }
                        }
                    }

                    for (int i = 0; i < treeCount * .25; i++)
                    {
                        if (uncoloredTrees.Count > 0)
                        {
                            int index = RandomInt(0, uncoloredTrees.Count - 1);
                            Sprite sp = uncoloredTrees[index];
                            sp.Colored = true;
                            sp.FadeInActive = true;
                            uncoloredTrees.Remove(sp);
                        }
                    }

                    if (this.worldID != "3")
                    {
                        for (int i = 0; i < spriteCount * .25f; i++)
                        {
                            if (uncoloredSprites.Count > 0)
                            {
                                int index = RandomInt(0, uncoloredSprites.Count - 1);
                                Sprite sp = uncoloredSprites[index];
                                sp.Colored = true;
                                sp.FadeInActive = true;
                                uncoloredSprites.Remove(sp);
                            }
                        }
                    }
                    break;
                // Layer 3 colors another quarter of the plants, half of the trees and every
                // remaining object; the object count is taken before the loop since each removal
                // shrinks the list.
                case (3):
                    if (this.worldID != "3")
                    {
                        for (int i = 0; i < plantCount * .25; i++)
                        {
                            if (uncoloredPlants.Count > 0)
                            {
                                int index = RandomInt(0, uncoloredPlants.Count - 1);
                                Sprite sp = uncoloredPlants[index];
                                sp.Colored = true;
                                sp.FadeInActive = true;
                                uncoloredPlants.Remove(sp);
                            }
                        }
                    }

                    for (int i = 0; i < treeCount * .5; i++)
                    {
                        if (uncoloredTrees.Count > 0)
                        {
                            int index = RandomInt(0, uncoloredTrees.Count - 1);
                            Sprite sp = uncoloredTrees[index];
                            sp.Colored = true;
                            sp.FadeInActive = true;
                            uncoloredTrees.Remove(sp);
                        }
                    }

                    if (this.worldID != "3")
                    {
                        int spritesToColor = uncoloredSprites.Count;
                        for (int i = 0; i < spritesToColor; i++)
                        {
                            if (uncoloredSprites.Count > 0)
                            {
                                int index = RandomInt(0, uncoloredSprites.Count - 1);
                                Sprite sp = uncoloredSprites[index];
                                sp.Colored = true;
                                sp.FadeInActive = true;
                                uncoloredSprites.Remove(sp);
                            }
                        }
                    }
                    break;
                // Layer 4 colors every remaining plant, again outside world "3", and another half
                // of the trees, limited by how many remain.
                case (4):
                    if (this.worldID != "3")
                    {
                        int plantsToColor = uncoloredPlants.Count;
                        for (int i = 0; i < plantsToColor; i++)
                        {
                            if (uncoloredPlants.Count > 0)
                            {
                                int index = RandomInt(0, uncoloredPlants.Count - 1);
                                Sprite sp = uncoloredPlants[index];
                                sp.Colored = true;
                                sp.FadeInActive = true;
                                uncoloredPlants.Remove(sp);
                            }
                        }
                    }

                    for (int i = 0; i < treeCount * .5; i++)
                    {
                        if (uncoloredTrees.Count > 0)
                        {
                            int index = RandomInt(0, uncoloredTrees.Count - 1);
                            Sprite sp = uncoloredTrees[index];
                            sp.Colored = true;
                            sp.FadeInActive = true;
                            uncoloredTrees.Remove(sp);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Fades in the music instruments until the cue is at full volume
        /// </summary>
        private void FadeMusicIn(GameTime gameTime)
        {
            // Counts fadeDelay down; each time it runs out it restarts at 0.02 seconds and steps
            // the current layer up by fadeIncrement. Lower layers are set to full volume, so a
            // jump over several thresholds still ends with every lower layer audible. Example:
            // layer 3 starting at 0 reaches 1 after ten steps, and the fade then stops. Layer 1
            // has no case because it starts at full.
            fadeDelay = fadeDelay - gameTime.ElapsedGameTime.TotalSeconds;

            if (fadeDelay <= 0)
            {
                fadeDelay = deafultFadeDelay;
                switch (musicLayer)
                {
                    case (2):
                        layer2Vol = MathHelper.Clamp(layer2Vol + fadeIncrement, 0, 1);
                        layer2.SetVolume(layer2Vol);
                        if (layer2Vol >= 1)
                        {
                            FadeMusicInActive = false;
                        }
                        break;
                    case (3):
                        layer2.SetVolume(1);
                        layer3Vol = MathHelper.Clamp(layer3Vol + fadeIncrement, 0, 1);
                        layer3.SetVolume(layer3Vol);
                        if (layer3Vol >= 1)
                        {
                            FadeMusicInActive = false;
                        }
                        break;
                    case (4):
                        layer2.SetVolume(1);
                        layer3.SetVolume(1);
                        layer4Vol = MathHelper.Clamp(layer4Vol + fadeIncrement, 0, 1);
                        layer4.SetVolume(layer4Vol);
                        if (layer4Vol >= 1)
                        {
                            FadeMusicInActive = false;
                        }
                        break;
                    case (5):
                        layer2.SetVolume(1);
                        layer3.SetVolume(1);
                        layer4.SetVolume(1);
                        layer5Vol = MathHelper.Clamp(layer5Vol + fadeIncrement, 0, 1);
                        layer5.SetVolume(layer5Vol);
                        if (layer5Vol >= 1)
                        {
                            FadeMusicInActive = false;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Random.Next excludes max, so RandomInt(10, 40) returns 10 to 39, and equal bounds such
        /// as RandomInt(0, 0) return min.
        /// </summary>
        private int RandomInt(int min, int max)
        {
            return random.Next(min, max);
        }

        //Celebration routine for level completion
        private void Celebrate(GameTime gameTime)
        {
            // Keeps the player dancing every frame. Once celebrateTime, 1.5 seconds, runs out,
            // each frame raises the black overlay by 0.005, reaching full after 200 frames, and
            // lowers the music by fadeIncrement, silent after about ten frames, with layers 2 to 5
            // set to layer 1's volume.
            player.Waiting = true;
            player.PlayerAction = PlayerAction.Dance;
            celebrateTime = celebrateTime - gameTime.ElapsedGameTime.TotalSeconds;

            if (celebrateTime <= 0)
            {
                endingScreenAlpha += .005f;
                layer1Vol = MathHelper.Clamp(layer1Vol - fadeIncrement, 0, 1);
                layer1.SetVolume(layer1Vol);
                if (layer2Vol >= 0)
                    layer2.SetVolume(layer1Vol);
                if (layer3Vol >= 0)
                    layer3.SetVolume(layer1Vol);
                if (layer4Vol >= 0)
                    layer4.SetVolume(layer1Vol);
                if (layer5Vol >= 0)
                    layer5.SetVolume(layer1Vol);

                if (endingScreenAlpha >= 1)
                {
                    // Once the screen is black, the three color flags for the end screen come from
                    // the lost colors still in the item list; world "4" shows all three.
                    bool hasGreen = false, hasOrange = false, hasPurple = false;
                    foreach (Item item in items)
                    {
                        if (item.ItemType == ItemType.LostColor)
                        {
                            LostColor pot = (LostColor)item;
                            if (pot.ColorType == ColorType.Purple)
                                hasPurple = pot.Active;
                            else if (pot.ColorType == ColorType.Green)
                                hasGreen = pot.Active;
                            else if (pot.ColorType == ColorType.Orange)
                                hasOrange = pot.Active;
                        }
                    }

                    if (worldID == "4")
                    {
                        hasGreen = true;
                        hasOrange = true;
                        hasPurple = true;
                    }

                    // Final level: the save is written here with the same fields LevelComplete
                    // writes, then the credits screen opens; its Accepted event calls
                    // LevelComplete, which writes the save again and loads the next screen.
                    if (this.worldID == "4" && levelID == "3")
                    {
                        this.sg.Level = this.worldID + this.levelID;
                        this.sg.PigmentsCollected = this.player.TotalPigmentsCollected + this.previousPigments;
                        this.sg.EnemiesKilled = this.enemiesKilled + this.previousEnemies;
                        this.sg.LayersFilled = this.layersFilled;
                        this.sg.UsedPowers = this.usedPowers;
                        this.sg.Survived = !this.playerDied;
                        this.sg.LostColor1 = false;
                        this.sg.LostColor2 = false;
                        this.sg.LostColor3 = false;
                        this.sg.CapacityUpgrade = false;
                        if (!this.sg.LevelCompleted)
                        {
                            this.sg.LevelCompleted = this.completed;
                        }

                        foreach (Item item in items)
                        {
                            if (item.ItemType == ItemType.LostColor)
                            {
                                LostColor potion = (LostColor)item;
                                if (potion.ColorType == ColorType.Purple)
                                {
                                    this.sg.LostColor1 = potion.Active;
                                }
                                else if (potion.ColorType == ColorType.Green)
                                {
                                    this.sg.LostColor2 = potion.Active;
                                }
                                else if (potion.ColorType == ColorType.Orange)
                                {
                                    this.sg.LostColor3 = potion.Active;
                                }
                            }
                            else if (item.ItemType == ItemType.PigmentUpgrade)
                            {
                                PigmentUpgrade pigUp = (PigmentUpgrade)item;
                                this.sg.CapacityUpgrade = pigUp.Active;
                            }
                        }

                        if (this.worldID == "4")
                        {
                            this.sg.LostColor1 = true;
                            this.sg.LostColor2 = true;
                            this.sg.LostColor3 = true;
                        }

                        this.ScreenManager.SaveDevice.Save("level" + WorldID + LevelID + ".xml", this.SaveGame);
                        
                        CreditsScreen credScreen = new CreditsScreen();
                        credScreen.Accepted += new EventHandler<PlayerIndexEventArgs>(EndLevelAccepted);
                        this.ScreenManager.AddScreen(credScreen, null);
                        return;
                    }

                    // Other levels: the end screen receives 4, the three color flags, this run's
                    // pigment total and the level's pigment count; accepting it calls
                    // LevelComplete.
                    EndLevelScreen endScreen = new EndLevelScreen(4, hasGreen, hasOrange, hasPurple, player.TotalPigmentsCollected, pigmentCount);
                    endScreen.Accepted += new EventHandler<PlayerIndexEventArgs>(EndLevelAccepted);
                    this.ScreenManager.AddScreen(endScreen, null);
                }
            }
        }

        /// <summary>
        /// Writes this level's totals into the save. Pigments and enemies are added to the counts
        /// loaded at start. LevelCompleted never goes back to false once set. Lost colours and the
        /// capacity upgrade are cleared and then set from the items still in the list. World 4
        /// marks all three colours.
        /// </summary>
        private void LevelComplete()
        {
            this.sg.Level = this.worldID + this.levelID;
            this.sg.PigmentsCollected = this.player.TotalPigmentsCollected + this.previousPigments;
            this.sg.EnemiesKilled = this.enemiesKilled + this.previousEnemies;
            this.sg.LayersFilled = this.layersFilled;
            this.sg.UsedPowers = this.usedPowers;
            this.sg.Survived = !this.playerDied;
            this.sg.LostColor1 = false;
            this.sg.LostColor2 = false;
            this.sg.LostColor3 = false;
            this.sg.CapacityUpgrade = false;
            if (!this.sg.LevelCompleted)
            {
                this.sg.LevelCompleted = this.completed;
            }

            foreach (Item item in items)
            {
                if (item.ItemType == ItemType.LostColor)
                {
                    LostColor potion = (LostColor)item;
                    if (potion.ColorType == ColorType.Purple)
                    {
                        this.sg.LostColor1 = potion.Active;
                    }
                    else if (potion.ColorType == ColorType.Green)
                    {
                        this.sg.LostColor2 = potion.Active;
                    }
                    else if (potion.ColorType == ColorType.Orange)
                    {
                        this.sg.LostColor3 = potion.Active;
                    }
                }
                else if (item.ItemType == ItemType.PigmentUpgrade)
                {
                    PigmentUpgrade pigUp = (PigmentUpgrade)item;
                    this.sg.CapacityUpgrade = pigUp.Active;
                }
            }

            if (this.worldID == "4")
            {
                this.sg.LostColor1 = true;
                this.sg.LostColor2 = true;
                this.sg.LostColor3 = true;
            }

            this.ScreenManager.SaveDevice.Save("level" + WorldID + LevelID + ".xml", this.SaveGame);
            // After saving, the full game returns to the map screen, while trial mode loads the
            // end-of-trial screen instead.
            if (!Guide.IsTrialMode)
            {
                LoadingScreen.Load(this.ScreenManager, true, null, new MapScreen());
            }
            else
            {
                LoadingScreen.Load(this.ScreenManager, false, null, new EndTrialScreen());
            }
        }

        /// <summary>
        /// Shared handler for both the end level screen and the credits screen.
        /// </summary>
        private void EndLevelAccepted(object sender, PlayerIndexEventArgs e)
        {
            LevelComplete();            
        }

        /// <summary>
        /// Draws things that are specific to the world in layer order
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime)
        {
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            // During a shade pulse the world layers render into mainTarget for bloom; otherwise
            // they go straight to the back buffer. The sky blue clear shows wherever no layer
            // covers it.
            if (ShadeInActive || ShadeOutActive)
            {
                ScreenManager.GraphicsDevice.SetRenderTarget(this.mainTarget);
            }
            else
            {
                ScreenManager.GraphicsDevice.SetRenderTarget(null);
            }
            ScreenManager.GraphicsDevice.Clear(Color.SkyBlue);

            // Layer 0 is drawn without culling; layers 1 to 4 follow far to near, each with its
            // own parallax matrix and culled by its own box.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, camera.Layer0Matrix);
            for (int i = 0; i < layer0Sprites.Count; i++)
            {
                Sprite sp = layer0Sprites[i];
                sp.Draw(spriteBatch);
            }
            spriteBatch.End();

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, camera.Layer1Matrix);
            for (int i = 0; i < layer1Sprites.Count; i++)
            {
                Sprite sp = layer1Sprites[i];
                if (screenBounds1.Contains(sp.Position))
                {
                    sp.Draw(spriteBatch);
                }
            }
            spriteBatch.End();

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, camera.Layer2Matrix);
            for (int i = 0; i < layer2Sprites.Count; i++)
            {
                Sprite sp = layer2Sprites[i];
                if (screenBounds2.Contains(sp.Position))
                {
                    sp.Draw(spriteBatch);
                }
            }
            spriteBatch.End();

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, camera.Layer3Matrix);
            for (int i = 0; i < layer3Sprites.Count; i++)
            {
                Sprite sp = layer3Sprites[i];
                if (screenBounds3.Contains(sp.Position))
                {
                    sp.Draw(spriteBatch);
                }
            }
            spriteBatch.End();

            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, camera.Layer4Matrix);
            for (int i = 0; i < layer4Sprites.Count; i++)
            {
                Sprite sp = layer4Sprites[i];
                if (screenBounds4.Contains(sp.Position))
                {
                    sp.Draw(spriteBatch);
                }
            }
            spriteBatch.End();

            if (ShadeInActive || ShadeOutActive)
            {
                // Bloom: the scene is shrunk into the 128 and 256 targets through the bloom
                // effect, with v = (i + 1) * 0.01 * (cos(vValue) * 0.25 + 0.7); when vValue is 0
                // that gives 0.0095 and then 0.019.
                for (int i = 0; i < 2; i++)
                {
                    ScreenManager.GraphicsDevice.SetRenderTarget(this.bloomTarget[i]);
                    bloom.Parameters["a"].SetValue(aValue);
                    bloom.Parameters["v"].SetValue((i + 1) * .01f * ((float)Math.Cos(vValue) * .25f + .7f));
                    spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque, null, null, null, bloom);
                    spriteBatch.Draw(mainTarget,
                                        new Rectangle(0, 0, 128 * (i + 1), 128 * (i + 1)),
                                        Color.White);
                    spriteBatch.End();
                }
                
                // Composite: the scene is copied opaque into gameTarget, both bloom targets are
                // stretched over it additively, then gameTarget is copied onto the back buffer,
                // where the rest of Draw continues.
                ScreenManager.GraphicsDevice.SetRenderTarget(this.gameTarget);
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque);

                spriteBatch.Draw(mainTarget, Vector2.Zero, Color.White);

                spriteBatch.End();

                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Additive);

                for (int i = 0; i < 2; i++)
                {
                    spriteBatch.Draw(bloomTarget[i],
                                        new Rectangle(0, 0, ScreenManager.GraphicsDevice.Viewport.Width, ScreenManager.GraphicsDevice.Viewport.Height),
                                        Color.White);
                }
                spriteBatch.End();
                
                ScreenManager.GraphicsDevice.SetRenderTarget(null);
                spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.Opaque);
                spriteBatch.Draw(gameTarget, Vector2.Zero, Color.White);
                spriteBatch.End();
                
            }

            // The particle renderers use cameraMatrix as refreshed in Update; drawn before the
            // main sprite pass, these particles sit beneath it.
            renderer.RenderEmitter(player.emitter, ref cameraMatrix);
            renderer.RenderEmitter(player.ringEmitter, ref cameraMatrix);
            renderer2.RenderEmitter(ventEmitter, ref cameraMatrix);
            renderer.RenderEmitter(redEmitter, ref cameraMatrix);
            renderer.RenderEmitter(yellowEmitter, ref cameraMatrix);
            renderer.RenderEmitter(blueEmitter, ref cameraMatrix);
            renderer.RenderEmitter(lostColorEmitter, ref cameraMatrix);

            // Main pass with the camera matrix; each later group draws over the earlier ones:
            // world objects, moving objects, dirt, items, characters, the player, then lights.
            // Characters and the player are drawn without culling.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, null, null, null, null, camera.CameraMatrix);
            for (int i = 0; i < worldObjects.Count; i++)
            {
                IWorldObject worldObject = worldObjects[i];
                if (screenBounds4.Contains(worldObject.Position))
                {
                    worldObject.Draw(spriteBatch);
                }
            }

            for (int i = 0; i < altWorldObjects.Count; i++)
            {
                IAltWorldObject worldObject = altWorldObjects[i];
                if (screenBounds4.Contains(worldObject.Position))
                {
                    worldObject.Draw(spriteBatch);
                }
            }

            for (int i = 0; i < dirtSprites.Count; i++)
            {
                Sprite sp = dirtSprites[i];
                if (screenBounds4.Contains(sp.Position))
                {
                    sp.Draw(spriteBatch);
                }
            }

            for (int i = 0; i < items.Count; i++)
            {
                Item item = items[i];
                if (screenBounds4.Contains(item.Position))
                {
                    item.Draw(spriteBatch);
                }
            }

            for (int i = 0; i < characters.Count; i++)
            {
                ICharacter chara = characters[i];
                chara.Draw(spriteBatch);
            }

            player.Draw(spriteBatch);

            for (int i = 0; i < lights.Count; i++)
            {
                Light lite = lights[i];
                if (screenBounds4.Contains(lite.Position))
                {
                    lite.Draw(spriteBatch);
                }
            }
            spriteBatch.End();

            // The level emitter draws additively on top of the main pass.
            renderer2.RenderEmitter(levelEmitter, ref cameraMatrix);

            // HUD batch with no matrix, so positions are in screen pixels.
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);

            //Meter Draw Calls
            desiredRedHeight = redRatio * normalHeight;
            if (currentRedHeight > desiredRedHeight)
            {
                currentRedHeight--;
                redMeterPosition++;
            }
            else if (currentRedHeight < desiredRedHeight)
            {
                currentRedHeight++;
                redMeterPosition--;
            }

            desiredYellowHeight = yellowRatio * normalHeight;
            if (currentYellowHeight > desiredYellowHeight)
            {
                currentYellowHeight--;
                yellowMeterPosition++;
            }
            else if (currentYellowHeight < desiredYellowHeight)
            {
                currentYellowHeight++;
                yellowMeterPosition--;
            }

            desiredBlueHeight = blueRatio * normalHeight;
            if (currentBlueHeight > desiredBlueHeight)
            {
                currentBlueHeight--;
                blueMeterPosition++;
            }
            else if (currentBlueHeight < desiredBlueHeight)
            {
                currentBlueHeight++;
                blueMeterPosition--;
            }

            // Plates at x 20, 120 and 220 with the empty meter inset 7 pixels; the power texture
            // covers it from the current position down.
            spriteBatch.Draw(bluePlate, new Vector2(20, 20), Color.White);
            spriteBatch.Draw(blueMeter, new Vector2(27, 27), Color.White);
            spriteBatch.Draw(blueMeterPower, new Vector2(27, 27 + blueMeterPosition), new Rectangle(0, blueMeterPosition, 90, (int)currentBlueHeight), Color.White);

            spriteBatch.Draw(yellowPlate, new Vector2(120, 20), Color.White);
            spriteBatch.Draw(yellowMeter, new Vector2(127, 27), Color.White);
            spriteBatch.Draw(yellowMeterPower, new Vector2(127, 27 + yellowMeterPosition), new Rectangle(0, yellowMeterPosition, 90, (int)currentYellowHeight), Color.White);

            spriteBatch.Draw(redPlate, new Vector2(220, 20), Color.White);
            spriteBatch.Draw(redMeter, new Vector2(227, 27), Color.White);
            spriteBatch.Draw(redMeterPower, new Vector2(227, 27 + redMeterPosition), new Rectangle(0, redMeterPosition, 90, (int)currentRedHeight), Color.White);

            // Multipliers are shown doubled, so 1.5 reads "x3"; each is first drawn in black 2
            // pixels lower as a shadow.
            if (player.BlueMultiplier > 0)
            {
                double mult = player.BlueMultiplier * 2;
                spriteBatch.DrawString(this.ScreenManager.SmallFont, "x" + mult.ToString(), new Vector2(62, 122), Color.Black);
                Color blueMulti = new Color(50, 105, 250);
                spriteBatch.DrawString(this.ScreenManager.SmallFont, "x" + mult.ToString(), new Vector2(62, 120), blueMulti);
            }
            if (player.RedMultiplier > 0)
            {
                double mult = player.RedMultiplier * 2;
                spriteBatch.DrawString(this.ScreenManager.SmallFont, "x" + mult.ToString(), new Vector2(262, 122), Color.Black);
                Color redMulti = new Color(250, 80, 65);
                spriteBatch.DrawString(this.ScreenManager.SmallFont, "x" + mult.ToString(), new Vector2(262, 120), redMulti);
            }
            if (player.YellowMultiplier > 0)
            {
                double mult = player.YellowMultiplier * 2;
                spriteBatch.DrawString(this.ScreenManager.SmallFont, "x" + mult.ToString(), new Vector2(162, 122), Color.Black);
                Color yellowMulti = new Color(250, 250, 90);
                spriteBatch.DrawString(this.ScreenManager.SmallFont, "x" + mult.ToString(), new Vector2(162, 120), yellowMulti);
            }

            

            for (int i = 0; i < hudMessages.Count; i++)
            {
                HUDMessage hudMess = hudMessages[i];
                if (hudMess.MessageActive)
                {
                    hudMess.Draw(spriteBatch);
                }
            }

            // Every active award is drawn, though only the head of the queue is updated.
            for (int i = 0; i < awardMessages.Count; i++)
            {
                Award award = awardMessages[i];
                if (award.MessageActive)
                {
                    award.Draw(spriteBatch);
                }
            }

            // Once the title ends the bars shrink 2 pixels per frame from 80 until the height
            // drops below zero, which takes 41 frames.
            if (!hudMessages[0].MessageActive && wideScreenHeight > -1)
            {
                wideScreenHeight -= 2;
            }

            if (wideScreenHeight > -1)
            {
                // The top bar's bottom edge sits at wideScreenHeight, and the bottom bar starts
                // that far above the bottom of the viewport.
                spriteBatch.Draw(blackScreenTex, new Rectangle(0, wideScreenHeight - this.ScreenManager.GraphicsDevice.Viewport.Height,
                                this.ScreenManager.GraphicsDevice.Viewport.Width, this.ScreenManager.GraphicsDevice.Viewport.Height), Color.White);
                spriteBatch.Draw(blackScreenTex, new Rectangle(0, this.ScreenManager.GraphicsDevice.Viewport.Height - wideScreenHeight,
                                this.ScreenManager.GraphicsDevice.Viewport.Width, this.ScreenManager.GraphicsDevice.Viewport.Height), Color.White);
            }

            // The intro ends here in Draw, when the title message is done; Update then releases
            // the player.
            if (!hudMessages[0].MessageActive && !introOver)
            {
                introOver = true;
            }

            if (levelComplete)
            {
                // The ending overlay is drawn last, at endingScreenAlpha opacity, so it also
                // covers the HUD.
                spriteBatch.Draw(blackScreenTex, Vector2.Zero, Color.White * endingScreenAlpha);
            }

            spriteBatch.End();
        }
        #endregion
    }
}
