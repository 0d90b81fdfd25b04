/*
 * Runs the level-select map screen. The constructor builds twelve level entries in
 * world-then-level order and wires each one to a handler that loads that level. LoadContent starts
 * four map music cues, loads the textures and reads one XML save per entry into savedGames, whose
 * index matches levelEntries. It then totals recovered colours, pigments and kills, and opens the
 * last two entries from completion flags. Update highlights the selected entry and picks a music
 * layer from the selection, HandleInput moves the selection and toggles help, and Draw renders the
 * map, the selected level's name and icons, and the lock badges. Every exit path stops, disposes
 * and recreates the four map cues before leaving.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using System.IO;
using EasyStorage;
using System.Xml.Serialization;
using KaleidoscopeShared;

namespace LevelPipelineContent
{
    class MapScreen : GameScreen
    {
        #region Fields

        /// <summary>
        /// Created on the first LoadContent call and used for every texture, sound and Level asset
        /// this screen loads, including the levels loaded in the select handlers.
        /// </summary>
        ContentManager content;
        /// <summary>
        /// Read from the master player's pad in Update. HandleInput compares its Y button with
        /// lastPadState to detect a fresh press.
        /// </summary>
        GamePadState currentPadState;
        /// <summary>
        /// Holds the pad state from the previous HandleInput call, so holding Y down toggles help
        /// only once.
        /// </summary>
        GamePadState lastPadState;
        Texture2D mapTexture;
        Texture2D trialTexture;
        /// <summary>
        /// Index 0 to 11 follows world then level (1_1, 1_2, ... 4_3). The same index selects the
        /// save in savedGames, the music layer in Update and the icons drawn in Draw.
        /// </summary>
        List<LevelEntry> levelEntries = new List<LevelEntry>(12);
        SoundEffect sfxUnlockLevel;
        SoundEffect sfxLevelLocked;
        /// <summary>
        /// Filled in LoadContent in the same order as levelEntries.
        /// </summary>
        List<SaveGame> savedGames = new List<SaveGame>(12);
        /// <summary>
        /// Scratch target shared by the load loop and LoadGame: the loop resets it, the callback
        /// overwrites it, and the loop then stores whatever it holds.
        /// </summary>
        SaveGame sg = new SaveGame();
        /// <summary>
        /// Layer requested from FadeMusicIn. Values 1 to 4 follow the world of the selected entry,
        /// and 0 is used once the screen is leaving.
        /// </summary>
        int musicLayer = 1;

        Texture2D helpTex;
        Texture2D signTex;

        Texture2D aquaLostColor;
        Texture2D magentaLostColor;
        Texture2D orangeLostColor;
        Texture2D lostColorIcon;
        Texture2D blackHoleIcon;

        /// <summary>
        /// Half the viewport size, set in LoadContent. The level name and the colour or black-hole
        /// icons are laid out at offsets from this point.
        /// </summary>
        Vector2 centerPosition;

        /// <summary>
        /// Index into both levelEntries and savedGames. HandleInput keeps it between 0 and Count -
        /// 1 and moves it forward only onto entries that pass the unlock checks.
        /// </summary>
        int selectedEntry;
        /// <summary>
        /// Count of colour flags that are false across all loaded saves. It gates which entries can
        /// be selected and sets the numbers on the lock badges.
        /// </summary>
        int totalLostColors;

        /// <summary>
        /// Angle in radians that grows by 0.01 per Update, spinning the recovered colour and
        /// black-hole icons.
        /// </summary>
        float rotation;

        /// <summary>
        /// Set by every level handler and by OnCancel, after which Update requests music layer 0.
        /// </summary>
        bool leavingMap = false;
        /// <summary>
        /// Toggled by a fresh Y press. When it is true, Draw lays the help texture over the map.
        /// </summary>
        bool showHelp;

        /// <summary>
        /// Layer chosen on the previous Update. It starts at 0 while musicLayer starts at 1, so the
        /// first Update begins a fade.
        /// </summary>
        int previousMusicLayer;
        #endregion

        /// <summary>
        /// Pulls in all game files and draws the map, along with a help screen
        /// </summary>
        public MapScreen()
        {
            // Entries are created in world order. The list position they get below, not their
            // variable names, decides which save and which music layer they pair with.
            LevelEntry level1_1 = new LevelEntry(1, 1, new Vector2(200, 220), 0, false);
            LevelEntry level1_2 = new LevelEntry(1, 2, new Vector2(325, 135), 2, false);
            LevelEntry level1_3 = new LevelEntry(1, 3, new Vector2(500, 110), 4, false);

            LevelEntry level2_1 = new LevelEntry(2, 1, new Vector2(930, 185), 7, false);
            LevelEntry level2_2 = new LevelEntry(2, 2, new Vector2(1105, 235), 10, false);
            LevelEntry level2_3 = new LevelEntry(2, 3, new Vector2(975, 330), 12, false);

            LevelEntry level3_1 = new LevelEntry(3, 1, new Vector2(1055, 485), 15, false);
            LevelEntry level3_2 = new LevelEntry(3, 2, new Vector2(875, 555), 18, false);
            LevelEntry level3_3 = new LevelEntry(3, 3, new Vector2(735, 635), 20, false);

            LevelEntry level4_1 = new LevelEntry(4, 1, new Vector2(395, 590), 21, false);
            // LoadContent clears LevelLocked on indices 10 and 11, the positions these two entries
            // take in the list. It does so only when the save of the level before each one reports
            // LevelCompleted.
            LevelEntry level4_2 = new LevelEntry(4, 2, new Vector2(210, 540), 0, true);
            LevelEntry level4_3 = new LevelEntry(4, 3, new Vector2(210, 440), 0, true);

            // Each entry's Selected event is wired to the handler that loads the same world and
            // level, e.g. level2_3 to Leve23Selected and the asset Level/Level_2_3.
            level1_1.Selected += Level1Selected;
            level1_2.Selected += Level2Selected;
            level1_3.Selected += Level3Selected;

            level2_1.Selected += Leve21Selected;
            level2_2.Selected += Leve22Selected;
            level2_3.Selected += Leve23Selected;

            level3_1.Selected += Leve31Selected;
            level3_2.Selected += Leve32Selected;
            level3_3.Selected += Leve33Selected;

            level4_1.Selected += Leve41Selected;
            level4_2.Selected += Leve42Selected;
            level4_3.Selected += Leve43Selected;

            // Adding order fixes the indices: 0-2 are world 1, 3-5 world 2, 6-8 world 3 and 9-11
            // world 4. This matches the save files level11 to level43 read in LoadContent.
            levelEntries.Add(level1_1);
            levelEntries.Add(level1_2);
            levelEntries.Add(level1_3);

            levelEntries.Add(level2_1);
            levelEntries.Add(level2_2);
            levelEntries.Add(level2_3);

            levelEntries.Add(level3_1);
            levelEntries.Add(level3_2);
            levelEntries.Add(level3_3);

            levelEntries.Add(level4_1);
            levelEntries.Add(level4_2);
            levelEntries.Add(level4_3);

            // One second to fade in or out. Draw darkens the back buffer while TransitionPosition
            // is above 0.
            TransitionOnTime = TimeSpan.FromSeconds(1.0);
            TransitionOffTime = TimeSpan.FromSeconds(1.0);
        }

        /// <summary>
        /// Loads the save game, then tallies the resulting lost colors
        /// </summary>
        public override void LoadContent()
        {
            base.LoadContent();

            // The ContentManager is created once per screen instance, so a second LoadContent call
            // reuses it and the assets it has already loaded.
            if (content == null)
            {
                content = new ContentManager(ScreenManager.Game.Services, "Content");
            }

            // All four map layers start together, and Update later hands FadeMusicIn the layer
            // that matches the selected world.
            ScreenManager.MapLayer1Cue.Play();
            ScreenManager.MapLayer2Cue.Play();
            ScreenManager.MapLayer3Cue.Play();
            ScreenManager.MapLayer4Cue.Play();

            // HandleInput stores the chosen index in ScreenManager.CurrentEntry on select, so a
            // MapScreen loaded later starts with the cursor on that level.
            selectedEntry = ScreenManager.CurrentEntry;



            sfxLevelLocked = content.Load<SoundEffect>("Audio/sfxLevelLocked");
            sfxUnlockLevel = content.Load<SoundEffect>("Audio/sfxUnlockLevel");

            mapTexture = content.Load<Texture2D>("Textures/global_screen_map");
            trialTexture = content.Load<Texture2D>("Textures/global_screen_trialMap");

            aquaLostColor = content.Load<Texture2D>("Textures/map_lostcolor_aqua");
            magentaLostColor = content.Load<Texture2D>("Textures/map_lostcolor_magenta");
            orangeLostColor = content.Load<Texture2D>("Textures/map_lostcolor_orange");
            lostColorIcon = content.Load<Texture2D>("Textures/map_lostcolor_icon");
            blackHoleIcon = content.Load<Texture2D>("Textures/global_physics_blackhole_outer");

            helpTex = content.Load<Texture2D>("Textures/global_sign_maphelp");
            signTex = content.Load<Texture2D>("Textures/global_sign_help");

            // Integer halves of the viewport, e.g. a 1280 by 720 viewport gives (640, 360).
            centerPosition = new Vector2(ScreenManager.GraphicsDevice.Viewport.Width / 2, ScreenManager.GraphicsDevice.Viewport.Height / 2);

            foreach (LevelEntry le in levelEntries)
            {
				// Each entry loads its own assets through this screen's ContentManager.
				le.LoadContent(content);
            }

            //load save files to see how many lost colors have been recovered
            int worldBase = 10;

		    // Loops exactly savedGames.Capacity times, which is 12 from the initialiser, one per
		    // level entry. The file name steps through level11..level13, level21..level23,
		    // level31..level33, level41..level43: j counts 1 to 3 within a world and worldBase rises by
		    // 10 after every third file. Changing the list capacity changes how many files are
		    // read.
		    for (int i = 1, j = 1; i <= savedGames.Capacity; i++)
		    {
			    int filenumber = worldBase + j;
			    // LoadGame replaces the sg field with a new deserialised object, so each list slot
			    // gets that load's result. A level without a file keeps the state New Game writes:
			    // all three colours lost and the level not completed.
			    sg = new SaveGame { LostColor1 = true, LostColor2 = true, LostColor3 = true };
			    // Load receives the file name and LoadGame as the callback that reads the stream.
			    // The Add on the next line stores sg as it stands when Load returns, so if the
			    // callback has not run, the defaults set just above are kept.
			    ScreenManager.SaveDevice.Load("level" + filenumber + ".xml", LoadGame);
			    savedGames.Add(sg);
			    j++;
			    // After i = 3, 6, 9 and 12, worldBase goes 10, 20, 30, 40 and j resets, e.g. i = 4 gives
			    // filenumber 21.
			    if ((i % 3) == 0)
			    {
				    worldBase += 10;
				    j = 1;
			    }
            }

		    // Both global totals are reset before summing, so they reflect only the twelve saves
		    // read above.
		    ScreenManager.GlobalPigmentCount = 0;
            ScreenManager.GlobalEnemiesKilled = 0;

            foreach (SaveGame g in savedGames)
            {
                // Each false colour flag counts as one recovered colour, so a save adds 0 to 3.
                // For example, LostColor1 false with the other two true adds 1, and twelve saves
                // can reach 36.
                if (!g.LostColor1)
                {
                    totalLostColors++;
                } 
                if (!g.LostColor2)
                {
                    totalLostColors++;
                }
                if (!g.LostColor3)
                {
                    totalLostColors++;
                }

                // Pigments and kills are summed over every save, including the default objects
                // stored for levels with no file.
                ScreenManager.GlobalPigmentCount += g.PigmentsCollected;
                ScreenManager.GlobalEnemiesKilled += g.EnemiesKilled;
            }
            // Published to ScreenManager so other screens can read the same count.
            ScreenManager.GlobalLostColorCount = totalLostColors;

            // Index 9 is level 4_1 (file level41), and completing it opens entry 10, level 4_2.
            // The fixed indices rely on savedGames holding at least 11 items, which the
            // twelve-pass loop above provides.
            if (savedGames[9].LevelCompleted)
            {
                levelEntries[10].LevelLocked = false;
            }
           
            // Likewise, completing level 4_2 at index 10 opens entry 11, level 4_3.
            if (savedGames[10].LevelCompleted)
            {
                levelEntries[11].LevelLocked = false;
            }

        }

        /// <summary>
        /// Pulls save information based on the slot selected
        /// </summary>
        /// <param name="stream"></param>
        public void LoadGame(Stream stream)
		{
            // Crank up the decoding cone
            XmlSerializer serializer = new XmlSerializer(typeof(SaveGame));

            // Read from the player's save file
            sg = (SaveGame)serializer.Deserialize(stream);
		}

        /// <summary>
        /// Pulls the angle of the game stick (not used)
        /// </summary>
        /// <param name="stick"></param>
        /// <returns></returns>
        public float GetAngle(Vector2 stick)
        {
            // Returned unchanged when the stick has no direction.
            float angle = 0;
            // Normalising a zero vector divides by a zero length, so both components become NaN.
            // Every comparison below is then false, and 0 is returned.
            stick.Normalize();
            if (stick.X > 0 || stick.X < 0 || stick.Y > 0 || stick.Y < 0)
            {
                // Acos of the normalised Y gives the angle measured from straight up, in the range
                // 0 to pi. For example, (0, 1) gives 0 and (1, 0) gives pi / 2.
                angle = (float)Math.Acos(stick.Y);
                // A leftward stick mirrors the angle into the range -pi to 0, so (-1, 0) gives -pi
                // / 2.
                if (stick.X < 0.0f)
                {
                    angle = -angle;
                }
            }
            return angle;
        }

        /// <summary>
        /// Update for the map screen
        /// that only updates the textures (like highlighting on the active one)
        /// and dims the screen when exiting
        /// </summary>
        /// <param name="gameTime"></param>
        /// <param name="otherScreenHasFocus"></param>
        /// <param name="coveredByOtherScreen"></param>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // The pad state is captured here and consumed later by HandleInput for the Y toggle.
            currentPadState = GamePad.GetState(PlayerInput.GetPlayerIndex(PlayerInputController.Master));

            // Update each entry.
            for (int i = 0; i < levelEntries.Count; i++)
            {
                LevelEntry levelEntry = levelEntries[i];

                // No entry is highlighted while IsActive is false, and at most one entry is
                // highlighted otherwise.
                levelEntry.IsSelected = IsActive && (i == selectedEntry);
            }

            // Grows without bound at 0.01 radians per update. Draw uses it directly as the sprite
            // rotation.
            rotation = rotation + .01f;

            if(!leavingMap)
            {
                // The thresholds follow the three-entries-per-world layout. For example,
                // selectedEntry 7 is level 3_2 and gives layer 3, while indices 9 to 11 give layer
                // 4.
                if (selectedEntry >= 9)
                {
                    musicLayer = 4;
                }
                else if (selectedEntry >= 6)
                {
                    musicLayer = 3;
                }
                else if (selectedEntry >= 3)
                {
                    musicLayer = 2;
                }
                else
                {
                    musicLayer = 1;
                }
            }
            else
            {
                // Requesting layer 0 starts a fade as soon as any level handler or OnCancel sets
                // leavingMap.
                musicLayer = 0;
            }

            // Any change of layer turns the fade flag on, including the first Update going from
            // previousMusicLayer 0 to musicLayer 1.
            if (musicLayer != previousMusicLayer)
            {
                ScreenManager.FadeMusicInActive = true;
            }
            // FadeMusicIn is called on every frame the flag stays on, not only on the frame the
            // layer changed.
            if (ScreenManager.FadeMusicInActive)
            {
                ScreenManager.FadeMusicIn(musicLayer, gameTime);
            }

            // Remembered so the next Update can detect a change.
            previousMusicLayer = musicLayer;
        }

        /// <summary>
        /// Listens for user input from the game controller, and checks for the locked levels
        /// </summary>
        /// <param name="input"></param>
        public override void HandleInput(InputState input)
        {
            // For input tests we pass in our ControllingPlayer, which may
            // either be null (to accept input from any player) or a specific index.
            // If we pass a null controlling player, the InputState helper returns to
            // us which player actually provided the input. We pass that through to
            // OnSelectEntry and OnCancel, so they can tell which player triggered them.         
            if (!Guide.IsTrialMode)
            {
                // Move to the previous menu entry?
                if (input.IsMenuUp(PlayerInput.GetPlayerIndex(PlayerInputController.Master)))
                {
                    // IsMenuUp moves to the next index. It succeeds only when an entry exists
                    // there, its Unlock is at most totalLostColors, and its LevelLocked is false.
                    // For example, with totalLostColors 5 and a next Unlock of 7, the cursor stays
                    // put and the locked sound plays.
                    if (selectedEntry + 1 < levelEntries.Count)
                    {
                        if (levelEntries[selectedEntry + 1].Unlock <= totalLostColors &&
                            levelEntries[selectedEntry + 1].LevelLocked == false)
                        {
                            selectedEntry++;
                        }
                        else
                        {
                            // Played at volume 0.1 with no pitch or pan change.
                            sfxLevelLocked.Play(.1f, 0f, 0f);
                        }
                    }
                    else
                    {
                        // Reached on the last entry, index 11, where there is no further entry to
                        // move to.
                        sfxLevelLocked.Play(.1f, 0f, 0f);
                    }
                }
                // Move to the next menu entry?
                if (input.IsMenuDown(PlayerInput.GetPlayerIndex(PlayerInputController.Master)))
                {
                    // IsMenuDown steps back with no lock check and no sound.
                    selectedEntry--;
                    // Clamps the selection so index 0 stays the lowest.
                    if (selectedEntry < 0)
                    {
                        selectedEntry = 0;
                    }
                }
            }

            PlayerIndex playerIndex;

            // The Y toggle is read outside the trial-mode check, so the help overlay can be shown
            // in trial mode too.
            GamePadButtons currentButtons = currentPadState.Buttons;

            if (currentButtons.Y == ButtonState.Pressed)
            {
                // Only a press that was not already held on the previous call toggles help.
                if (lastPadState.Buttons.Y != ButtonState.Pressed)
                {
                    showHelp = !showHelp;
                }
            }

            // Stored on every call so the next call compares against this frame's buttons.
            lastPadState = currentPadState;

            // Accept or cancel the menu? We pass in our ControllingPlayer, which may
            // either be null (to accept input from any player) or a specific index.
            // If we pass a null controlling player, the InputState helper returns to
            // us which player actually provided the input. We pass that through to
            // OnSelectEntry and OnCancel, so they can tell which player triggered them.
            if (input.IsMenuSelect(PlayerInput.GetPlayerIndex(PlayerInputController.Master), out playerIndex))
            {
                // Forwards the choice to the LevelEntry at selectedEntry, whose Selected event had
                // a level handler attached in the constructor.
                OnSelectEntry(selectedEntry, playerIndex);
                // Saved for the LoadContent of a later MapScreen. This happens on every select
                // press, whichever entry is chosen.
                ScreenManager.CurrentEntry = selectedEntry;
            }
            else if (input.IsMenuCancel(PlayerInput.GetPlayerIndex(PlayerInputController.Master), out playerIndex))
            {
                // Cancel is checked only when select was not pressed on this call.
                OnCancel(playerIndex);
            }
        }

        /// <summary>
        /// Load the levels
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Level1Selected(object sender, PlayerIndexEventArgs e)
        {
            // Setting leavingMap drops the music layer to 0 in Update. The cues are then stopped,
            // disposed and replaced with fresh ones from the sound bank so they can be played
            // again when the map reloads. The same steps repeat in every level handler and in
            // OnCancel.
            leavingMap = true;
            ScreenManager.MapLayer1Cue.Stop(AudioStopOptions.Immediate);
            ScreenManager.MapLayer2Cue.Stop(AudioStopOptions.Immediate);
            ScreenManager.MapLayer3Cue.Stop(AudioStopOptions.Immediate);
            ScreenManager.MapLayer4Cue.Stop(AudioStopOptions.Immediate);

            ScreenManager.MapLayer1Cue.Dispose();
            ScreenManager.MapLayer2Cue.Dispose();
            ScreenManager.MapLayer3Cue.Dispose();
            ScreenManager.MapLayer4Cue.Dispose();

            ScreenManager.MapLayer1Cue = ScreenManager.SoundBank.GetCue("Kaleidoscope - Map World 1");
            ScreenManager.MapLayer2Cue = ScreenManager.SoundBank.GetCue("Kaleidoscope - Map World 2");
            ScreenManager.MapLayer3Cue = ScreenManager.SoundBank.GetCue("Kaleidoscope - Map World 3");
            ScreenManager.MapLayer4Cue = ScreenManager.SoundBank.GetCue("Kaleidoscope - Map World 4");

            // The Level asset is loaded through this screen's ContentManager and handed to
            // LoadingScreen as the only screen to bring up.
            LoadingScreen.Load(ScreenManager, true, e.PlayerIndex, new GameScreen[]
                {
                    content.Load<Level>("Level/Level_1_1")
                });
        }

        void Level2Selected(object sender, PlayerIndexEventArgs e)
        {
            // Same audio teardown as Level1Selected, for levelEntries index 1 and the asset
            // Level_1_2.
            leavingMap = true;

            ScreenManager.MapLayer1Cue.Stop(AudioStopOptions.Immediate);
            ScreenManager.MapLayer2Cue.Stop(AudioStopOptions.Immediate);
            ScreenManager.MapLayer3Cue.Stop(AudioStopOptions.Immediate);
            ScreenManager.MapLayer4Cue.Stop(AudioStopOptions.Immediate);

            ScreenManager.MapLayer1Cue.Dispose();
            ScreenManager.MapLayer2Cue.Dispose();
            ScreenManager.MapLayer3Cue.Dispose();
            ScreenManager.MapLayer4Cue.Dispose();

            ScreenManager.MapLayer1Cue = ScreenManager.SoundBank.GetCue("Kaleidoscope - Map World 1");
            ScreenManager.MapLayer2Cue = ScreenManager.SoundBank.GetCue("Kaleidoscope - Map World 2");
            ScreenManager.MapLayer3Cue = ScreenManager.SoundBank.GetCue("Kaleidoscope - Map World 3");
            ScreenManager.MapLayer4Cue = ScreenManager.SoundBank.GetCue("Kaleidoscope - Map World 4");

            LoadingScreen.Load(ScreenManager, true, e.PlayerIndex, new GameScreen[]
                {
                    content.Load<Level>("Level/Level_1_2")
                });
        }

        void Level3Selected(object sender, PlayerIndexEventArgs e)
        {
            // Same teardown, for index 2, the last world 1 entry, and the asset Level_1_3.
            leavingMap = true;

            ScreenManager.MapLayer1Cue.Stop(AudioStopOptions.Immediate);
            ScreenManager.MapLayer2Cue.Stop(AudioStopOptions.Immediate);
            ScreenManager.MapLayer3Cue.Stop(AudioStopOptions.Immediate);
            ScreenManager.MapLayer4Cue.Stop(AudioStopOptions.Immediate);

            ScreenManager.MapLayer1Cue.Dispose();
            ScreenManager.MapLayer2Cue.Dispose();
            ScreenManager.MapLayer3Cue.Dispose();
            ScreenManager.MapLayer4Cue.Dispose();
            
            ScreenManager.MapLayer1Cue = ScreenManager.SoundBank.GetCue("Kaleidoscope - Map World 1");
            ScreenManager.MapLayer2Cue = ScreenManager.SoundBank.GetCue("Kaleidoscope - Map World 2");
            ScreenManager.MapLayer3Cue = ScreenManager.SoundBank.GetCue("Kaleidoscope - Map World 3");
            ScreenManager.MapLayer4Cue = ScreenManager.SoundBank.GetCue("Kaleidoscope - Map World 4");

            LoadingScreen.Load(ScreenManager, true, e.PlayerIndex, new GameScreen[]
                {
                    content.Load<Level>("Level/Level_1_3")
                });
        }

        void Leve21Selected(object sender, PlayerIndexEventArgs e)
        {
            // Same teardown, for index 3, the first entry that Update maps to music layer 2.
            leavingMap = true;

            ScreenManager.MapLayer1Cue.Stop(AudioStopOptions.Immediate);
            ScreenManager.MapLayer2Cue.Stop(AudioStopOptions.Immediate);
            ScreenManager.MapLayer3Cue.Stop(AudioStopOptions.Immediate);
            ScreenManager.MapLayer4Cue.Stop(AudioStopOptions.Immediate);

            ScreenManager.MapLayer1Cue.Dispose();
            ScreenManager.MapLayer2Cue.Dispose();
            ScreenManager.MapLayer3Cue.Dispose();
            ScreenManager.MapLayer4Cue.Dispose();

            ScreenManager.MapLayer1Cue = ScreenManager.SoundBank.GetCue("Kaleidoscope - Map World 1");
            ScreenManager.MapLayer2Cue = ScreenManager.SoundBank.GetCue("Kaleidoscope - Map World 2");
            ScreenManager.MapLayer3Cue = ScreenManager.SoundBank.GetCue("Kaleidoscope - Map World 3");
            ScreenManager.MapLayer4Cue = ScreenManager.SoundBank.GetCue("Kaleidoscope - Map World 4");

            LoadingScreen.Load(ScreenManager, true, e.PlayerIndex, new GameScreen[]
                {
                    content.Load<Level>("Level/Level_2_1")
                });
        }

        void Leve22Selected(object sender, PlayerIndexEventArgs e)
        {
            // Same teardown, for index 4 and the asset Level_2_2.
            leavingMap = true;

            ScreenManager.MapLayer1Cue.Stop(AudioStopOptions.Immediate);
            ScreenManager.MapLayer2Cue.Stop(AudioStopOptions.Immediate);
            ScreenManager.MapLayer3Cue.Stop(AudioStopOptions.Immediate);
            ScreenManager.MapLayer4Cue.Stop(AudioStopOptions.Immediate);

            ScreenManager.MapLayer1Cue.Dispose();
            ScreenManager.MapLayer2Cue.Dispose();
            ScreenManager.MapLayer3Cue.Dispose();
            ScreenManager.MapLayer4Cue.Dispose();

            ScreenManager.MapLayer1Cue = ScreenManager.SoundBank.GetCue("Kaleidoscope - Map World 1");
            ScreenManager.MapLayer2Cue = ScreenManager.SoundBank.GetCue("Kaleidoscope - Map World 2");
            ScreenManager.MapLayer3Cue = ScreenManager.SoundBank.GetCue("Kaleidoscope - Map World 3");
            ScreenManager.MapLayer4Cue = ScreenManager.SoundBank.GetCue("Kaleidoscope - Map World 4");

            LoadingScreen.Load(ScreenManager, true, e.PlayerIndex, new GameScreen[]
                {
                    content.Load<Level>("Level/Level_2_2")
                });
        }

        void Leve23Selected(object sender, PlayerIndexEventArgs e)
        {
            // Same teardown, for index 5, the last world 2 entry.
            leavingMap = true;
            ScreenManager.MapLayer1Cue.Stop(AudioStopOptions.Immediate);
            ScreenManager.MapLayer2Cue.Stop(AudioStopOptions.Immediate);
            ScreenManager.MapLayer3Cue.Stop(AudioStopOptions.Immediate);
            ScreenManager.MapLayer4Cue.Stop(AudioStopOptions.Immediate);

            ScreenManager.MapLayer1Cue.Dispose();
            ScreenManager.MapLayer2Cue.Dispose();
            ScreenManager.MapLayer3Cue.Dispose();
            ScreenManager.MapLayer4Cue.Dispose();

            ScreenManager.MapLayer1Cue = ScreenManager.SoundBank.GetCue("Kaleidoscope - Map World 1");
            ScreenManager.MapLayer2Cue = ScreenManager.SoundBank.GetCue("Kaleidoscope - Map World 2");
            ScreenManager.MapLayer3Cue = ScreenManager.SoundBank.GetCue("Kaleidoscope - Map World 3");
            ScreenManager.MapLayer4Cue = ScreenManager.SoundBank.GetCue("Kaleidoscope - Map World 4");

            LoadingScreen.Load(ScreenManager, true, e.PlayerIndex, new GameScreen[]
                {
                    content.Load<Level>("Level/Level_2_3")
                });
        }

        void Leve31Selected(object sender, PlayerIndexEventArgs e)
        {
            // Same teardown, for index 6, the first entry that Update maps to music layer 3.
            leavingMap = true;

            ScreenManager.MapLayer1Cue.Stop(AudioStopOptions.Immediate);
            ScreenManager.MapLayer2Cue.Stop(AudioStopOptions.Immediate);
            ScreenManager.MapLayer3Cue.Stop(AudioStopOptions.Immediate);
            ScreenManager.MapLayer4Cue.Stop(AudioStopOptions.Immediate);

            ScreenManager.MapLayer1Cue.Dispose();
            ScreenManager.MapLayer2Cue.Dispose();
            ScreenManager.MapLayer3Cue.Dispose();
            ScreenManager.MapLayer4Cue.Dispose();

            ScreenManager.MapLayer1Cue = ScreenManager.SoundBank.GetCue("Kaleidoscope - Map World 1");
            ScreenManager.MapLayer2Cue = ScreenManager.SoundBank.GetCue("Kaleidoscope - Map World 2");
            ScreenManager.MapLayer3Cue = ScreenManager.SoundBank.GetCue("Kaleidoscope - Map World 3");
            ScreenManager.MapLayer4Cue = ScreenManager.SoundBank.GetCue("Kaleidoscope - Map World 4");

            LoadingScreen.Load(ScreenManager, true, e.PlayerIndex, new GameScreen[]
                {
                    content.Load<Level>("Level/Level_3_1")
                });
        }

        void Leve32Selected(object sender, PlayerIndexEventArgs e)
        {
            // Same teardown, for index 7 and the asset Level_3_2.
            leavingMap = true;

            ScreenManager.MapLayer1Cue.Stop(AudioStopOptions.Immediate);
            ScreenManager.MapLayer2Cue.Stop(AudioStopOptions.Immediate);
            ScreenManager.MapLayer3Cue.Stop(AudioStopOptions.Immediate);
            ScreenManager.MapLayer4Cue.Stop(AudioStopOptions.Immediate);

            ScreenManager.MapLayer1Cue.Dispose();
            ScreenManager.MapLayer2Cue.Dispose();
            ScreenManager.MapLayer3Cue.Dispose();
            ScreenManager.MapLayer4Cue.Dispose();

            ScreenManager.MapLayer1Cue = ScreenManager.SoundBank.GetCue("Kaleidoscope - Map World 1");
            ScreenManager.MapLayer2Cue = ScreenManager.SoundBank.GetCue("Kaleidoscope - Map World 2");
            ScreenManager.MapLayer3Cue = ScreenManager.SoundBank.GetCue("Kaleidoscope - Map World 3");
            ScreenManager.MapLayer4Cue = ScreenManager.SoundBank.GetCue("Kaleidoscope - Map World 4");

            LoadingScreen.Load(ScreenManager, true, e.PlayerIndex, new GameScreen[]
                {
                    content.Load<Level>("Level/Level_3_2")
                });
        }

        void Leve33Selected(object sender, PlayerIndexEventArgs e)
        {
            // Same teardown, for index 8, the last entry whose details in Draw show the three
            // colour icons.
            leavingMap = true;

            ScreenManager.MapLayer1Cue.Stop(AudioStopOptions.Immediate);
            ScreenManager.MapLayer2Cue.Stop(AudioStopOptions.Immediate);
            ScreenManager.MapLayer3Cue.Stop(AudioStopOptions.Immediate);
            ScreenManager.MapLayer4Cue.Stop(AudioStopOptions.Immediate);

            ScreenManager.MapLayer1Cue.Dispose();
            ScreenManager.MapLayer2Cue.Dispose();
            ScreenManager.MapLayer3Cue.Dispose();
            ScreenManager.MapLayer4Cue.Dispose();

            ScreenManager.MapLayer1Cue = ScreenManager.SoundBank.GetCue("Kaleidoscope - Map World 1");
            ScreenManager.MapLayer2Cue = ScreenManager.SoundBank.GetCue("Kaleidoscope - Map World 2");
            ScreenManager.MapLayer3Cue = ScreenManager.SoundBank.GetCue("Kaleidoscope - Map World 3");
            ScreenManager.MapLayer4Cue = ScreenManager.SoundBank.GetCue("Kaleidoscope - Map World 4");

            LoadingScreen.Load(ScreenManager, true, e.PlayerIndex, new GameScreen[]
                {
                    content.Load<Level>("Level/Level_3_3")
                });
        }

        void Leve41Selected(object sender, PlayerIndexEventArgs e)
        {
            // Same teardown, for index 9. Completing this level is what lets LoadContent open
            // index 10.
            leavingMap = true;

            ScreenManager.MapLayer1Cue.Stop(AudioStopOptions.Immediate);
            ScreenManager.MapLayer2Cue.Stop(AudioStopOptions.Immediate);
            ScreenManager.MapLayer3Cue.Stop(AudioStopOptions.Immediate);
            ScreenManager.MapLayer4Cue.Stop(AudioStopOptions.Immediate);

            ScreenManager.MapLayer1Cue.Dispose();
            ScreenManager.MapLayer2Cue.Dispose();
            ScreenManager.MapLayer3Cue.Dispose();
            ScreenManager.MapLayer4Cue.Dispose();

            ScreenManager.MapLayer1Cue = ScreenManager.SoundBank.GetCue("Kaleidoscope - Map World 1");
            ScreenManager.MapLayer2Cue = ScreenManager.SoundBank.GetCue("Kaleidoscope - Map World 2");
            ScreenManager.MapLayer3Cue = ScreenManager.SoundBank.GetCue("Kaleidoscope - Map World 3");
            ScreenManager.MapLayer4Cue = ScreenManager.SoundBank.GetCue("Kaleidoscope - Map World 4");

            LoadingScreen.Load(ScreenManager, true, e.PlayerIndex, new GameScreen[]
                {
                    content.Load<Level>("Level/Level_4_1")
                });
        }

        void Leve42Selected(object sender, PlayerIndexEventArgs e)
        {
            // Same teardown, for index 10, which can be selected only after LoadContent clears its
            // LevelLocked flag.
            leavingMap = true;

            ScreenManager.MapLayer1Cue.Stop(AudioStopOptions.Immediate);
            ScreenManager.MapLayer2Cue.Stop(AudioStopOptions.Immediate);
            ScreenManager.MapLayer3Cue.Stop(AudioStopOptions.Immediate);
            ScreenManager.MapLayer4Cue.Stop(AudioStopOptions.Immediate);

            ScreenManager.MapLayer1Cue.Dispose();
            ScreenManager.MapLayer2Cue.Dispose();
            ScreenManager.MapLayer3Cue.Dispose();
            ScreenManager.MapLayer4Cue.Dispose();

            ScreenManager.MapLayer1Cue = ScreenManager.SoundBank.GetCue("Kaleidoscope - Map World 1");
            ScreenManager.MapLayer2Cue = ScreenManager.SoundBank.GetCue("Kaleidoscope - Map World 2");
            ScreenManager.MapLayer3Cue = ScreenManager.SoundBank.GetCue("Kaleidoscope - Map World 3");
            ScreenManager.MapLayer4Cue = ScreenManager.SoundBank.GetCue("Kaleidoscope - Map World 4");

            LoadingScreen.Load(ScreenManager, true, e.PlayerIndex, new GameScreen[]
                {
                    content.Load<Level>("Level/Level_4_2")
                });
        }

        void Leve43Selected(object sender, PlayerIndexEventArgs e)
        {
            // Same teardown, for index 11, the last entry in the list.
            leavingMap = true;

            ScreenManager.MapLayer1Cue.Stop(AudioStopOptions.Immediate);
            ScreenManager.MapLayer2Cue.Stop(AudioStopOptions.Immediate);
            ScreenManager.MapLayer3Cue.Stop(AudioStopOptions.Immediate);
            ScreenManager.MapLayer4Cue.Stop(AudioStopOptions.Immediate);

            ScreenManager.MapLayer1Cue.Dispose();
            ScreenManager.MapLayer2Cue.Dispose();
            ScreenManager.MapLayer3Cue.Dispose();
            ScreenManager.MapLayer4Cue.Dispose();

            ScreenManager.MapLayer1Cue = ScreenManager.SoundBank.GetCue("Kaleidoscope - Map World 1");
            ScreenManager.MapLayer2Cue = ScreenManager.SoundBank.GetCue("Kaleidoscope - Map World 2");
            ScreenManager.MapLayer3Cue = ScreenManager.SoundBank.GetCue("Kaleidoscope - Map World 3");
            ScreenManager.MapLayer4Cue = ScreenManager.SoundBank.GetCue("Kaleidoscope - Map World 4");

            LoadingScreen.Load(ScreenManager, true, e.PlayerIndex, new GameScreen[]
                {
                    content.Load<Level>("Level/Level_4_3")
                });
        }
        /// <summary>
        /// Selects the entry and gets the corresponding level
        /// </summary>
        /// <param name="entryIndex"></param>
        /// <param name="playerIndex"></param>
        protected virtual void OnSelectEntry(int entryIndex, PlayerIndex playerIndex)
        {
            // Passes the player index on to the LevelEntry at selectedEntry.
            levelEntries[selectedEntry].OnSelectEntry(playerIndex);
        }

        /// <summary>
        /// Exits screen and returns to the main menu
        /// </summary>
        /// <param name="playerIndex"></param>
        protected virtual void OnCancel(PlayerIndex playerIndex)
        {
            // The main theme starts before the map cues are stopped, so menu music is already
            // running when the map layers cut off.
            ScreenManager.MainThemeCue.Play();
            leavingMap = true;
            ScreenManager.MapLayer1Cue.Stop(AudioStopOptions.Immediate);
            ScreenManager.MapLayer2Cue.Stop(AudioStopOptions.Immediate);
            ScreenManager.MapLayer3Cue.Stop(AudioStopOptions.Immediate);
            ScreenManager.MapLayer4Cue.Stop(AudioStopOptions.Immediate);

            ScreenManager.MapLayer1Cue.Dispose();
            ScreenManager.MapLayer2Cue.Dispose();
            ScreenManager.MapLayer3Cue.Dispose();
            ScreenManager.MapLayer4Cue.Dispose();


            ScreenManager.MapLayer1Cue = ScreenManager.SoundBank.GetCue("Kaleidoscope - Map World 1");
            ScreenManager.MapLayer2Cue = ScreenManager.SoundBank.GetCue("Kaleidoscope - Map World 2");
            ScreenManager.MapLayer3Cue = ScreenManager.SoundBank.GetCue("Kaleidoscope - Map World 3");
            ScreenManager.MapLayer4Cue = ScreenManager.SoundBank.GetCue("Kaleidoscope - Map World 4");

            // ExitScreen is called on this screen before the loading screen is asked to show a
            // BackgroundScreen and a MainMenuScreen. The null argument passes no controlling
            // player.
            ExitScreen();
            LoadingScreen.Load(ScreenManager, false, null, new BackgroundScreen(), new MainMenuScreen());
        }

        /// <summary>
        /// Helper overload makes it easy to use OnCancel as a MenuEntry event handler.
        /// </summary>
        protected void OnCancel(object sender, PlayerIndexEventArgs e)
        {
            // Unwraps the player index from the event arguments.
            OnCancel(e.PlayerIndex);
        }

        /// <summary>
        /// Draw the maps, textures, and sprites for the help screen, etc.
        /// </summary>
        /// <param name="gameTime"></param>
        public override void Draw(GameTime gameTime)
        {
            // A single Begin/End pair wraps every draw below, so later calls paint over earlier
            // ones. The order is map, counter, entries, detail icons, badges, then help and sign.
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

            spriteBatch.Begin();
            // Trial mode swaps in the trial map texture and, further down, skips the lock badges.
            if (!Guide.IsTrialMode)
            {
                spriteBatch.Draw(mapTexture, Vector2.Zero, Color.White);
            }
            else
            {
                spriteBatch.Draw(trialTexture, Vector2.Zero, Color.White);
            }
            // Top-left counter of recovered colours, with its icon drawn at (20, 20) and sized 50
            // by 50.
            spriteBatch.Draw(lostColorIcon, new Rectangle(20, 20, 50, 50), Color.White);
            // The text is drawn twice, black first and then white 2 pixels lower, to give an
            // outlined look.
            spriteBatch.DrawString(ScreenManager.SmallFont, "x" + totalLostColors.ToString(), 
                new Vector2(70, 20), Color.Black);
            spriteBatch.DrawString(ScreenManager.SmallFont, "x" + totalLostColors.ToString(), 
                new Vector2(70, 22), Color.White);

            // Entries draw in list order, so a later entry overlaps an earlier one wherever they
            // touch.
            for (int i = 0; i < levelEntries.Count; i++)
            {
                LevelEntry levelEntry = levelEntries[i];
                levelEntry.Draw(gameTime, spriteBatch);
            }

            double time = gameTime.TotalGameTime.TotalSeconds;

            // Sin(t * 6) + 1 swings between 0 and 2 about once a second, with a period of 2pi / 6,
            // roughly 1.05 s.
            float pulsate = (float)Math.Sin(time * 6) + 1;

            // The scale therefore runs from 0.75 to 0.82. For example, a pulsate of 1 gives 0.785.
            float scale = 0.75f + pulsate * 0.035f;

            // The caption comes from the save loaded for the selected index, not from the
            // LevelEntry.
            string selectedLevelName = savedGames[selectedEntry].Name;

            Vector2 nameSize = ScreenManager.MediumFont.MeasureString(selectedLevelName);

            // The name is centred on a point 65 pixels left of screen centre and 20 pixels below
            // it. For example, a 200-pixel-wide name with the centre at (640, 360) starts at x
            // 475.
            spriteBatch.DrawString(ScreenManager.MediumFont, selectedLevelName, new Vector2
                (centerPosition.X - 65 - nameSize.X / 2, centerPosition.Y + 20), 
                    new Color(106, 90,64, 255)); 

            // Indices 0 to 8, worlds 1 to 3, show the three colour icons. World 4 shows four
            // black-hole icons instead.
            if (selectedEntry < 9)
            {
                // A true flag means the colour is still lost, and the icon is drawn still and half
                // transparent at 40 by 40. A false flag draws it at full colour, spinning by
                // rotation and pulsing by scale. The three icon centres sit 60 pixels apart, at x
                // offsets -120, -60 and 0 from screen centre.
                if (savedGames[selectedEntry].LostColor1)
                {
                    spriteBatch.Draw(magentaLostColor, new Rectangle((int)centerPosition.X - 120,
                    (int)centerPosition.Y + 100, 40, 40), null, Color.White * 0.5f, 0, 
                    new Vector2(32f, 32f), SpriteEffects.None, 0); 
                }
                else
                {
                    spriteBatch.Draw(magentaLostColor, new Vector2((int)centerPosition.X - 120, 
                    (int)centerPosition.Y + 100), null, Color.White, rotation, 
                    new Vector2(32f, 32f), scale, SpriteEffects.None, 0); 
                }
                if (savedGames[selectedEntry].LostColor2)
                {
                    spriteBatch.Draw(aquaLostColor, new Rectangle((int)centerPosition.X - 60, 
                    (int)centerPosition.Y + 100, 40, 40), null, Color.White * 0.5f, 0, 
                    new Vector2(32f, 32f), SpriteEffects.None, 0); 
                }
                else
                {
                    spriteBatch.Draw(aquaLostColor, new Vector2((int)centerPosition.X - 60, 
                    (int)centerPosition.Y + 100), null, Color.White, rotation, 
                    new Vector2(32f, 32f), scale, SpriteEffects.None, 0); 
                }
                if (savedGames[selectedEntry].LostColor3)
                {
                    spriteBatch.Draw(orangeLostColor, new Rectangle((int)centerPosition.X, 
                    (int)centerPosition.Y + 100, 40, 40), null, Color.White * 0.5f, 0, 
                    new Vector2(32f, 32f), SpriteEffects.None, 0); 
                }
                else
                {
                    spriteBatch.Draw(orangeLostColor, new Vector2((int)centerPosition.X, 
                    (int)centerPosition.Y + 100), null, Color.White, rotation, 
                    new Vector2(32f, 32f), scale, SpriteEffects.None, 0); 
                }
            }
            else if (savedGames[selectedEntry].LevelCompleted)
            {
                // A completed world 4 level shows four spinning black-hole icons at x offsets
                // -160, -100, -40 and +20. Each is scaled to 0.3 times the pulse, which is 0.225
                // to 0.246 of the texture size.
                spriteBatch.Draw(blackHoleIcon, new Vector2((int)centerPosition.X - 160, 
                    (int)centerPosition.Y + 100), null, Color.White, rotation, 
                    new Vector2(blackHoleIcon.Width / 2, blackHoleIcon.Height / 2), scale * 0.3f, 
                    SpriteEffects.None, 0);
                spriteBatch.Draw(blackHoleIcon, new Vector2((int)centerPosition.X - 100,
                    (int)centerPosition.Y + 100), null, Color.White, rotation, 
                    new Vector2(blackHoleIcon.Width / 2, blackHoleIcon.Height / 2), scale * 0.3f, 
                    SpriteEffects.None, 0);
                spriteBatch.Draw(blackHoleIcon, new Vector2((int)centerPosition.X - 40,
                    (int)centerPosition.Y + 100), null, Color.White, rotation, 
                    new Vector2(blackHoleIcon.Width / 2, blackHoleIcon.Height / 2), scale * 0.3f, 
                    SpriteEffects.None, 0);
                spriteBatch.Draw(blackHoleIcon, new Vector2((int)centerPosition.X + 20, 
                    (int)centerPosition.Y + 100), null, Color.White, rotation, 
                    new Vector2(blackHoleIcon.Width / 2, blackHoleIcon.Height / 2), scale * 0.3f, 
                    SpriteEffects.None, 0);
            }
            else
            {
                // An uncompleted world 4 level shows the same four positions still and half
                // transparent, at 40 by 40.
                spriteBatch.Draw(blackHoleIcon, new Rectangle((int)centerPosition.X - 160, 
                (int)centerPosition.Y + 100, 40, 40), null, Color.White * 0.5f, 0,
                new Vector2(blackHoleIcon.Width / 2, blackHoleIcon.Height / 2), SpriteEffects.None, 0);
                spriteBatch.Draw(blackHoleIcon, new Rectangle((int)centerPosition.X - 100,
                (int)centerPosition.Y + 100, 40, 40), null, Color.White * 0.5f, 0,
                new Vector2(blackHoleIcon.Width / 2, blackHoleIcon.Height / 2), SpriteEffects.None, 0);
                spriteBatch.Draw(blackHoleIcon, new Rectangle((int)centerPosition.X - 40, 
                (int)centerPosition.Y + 100, 40, 40), null, Color.White * 0.5f, 0,
                new Vector2(blackHoleIcon.Width / 2, blackHoleIcon.Height / 2), SpriteEffects.None, 0);

                spriteBatch.Draw(blackHoleIcon, new Rectangle((int)centerPosition.X + 20, 
                (int)centerPosition.Y + 100, 40, 40), null, Color.White * 0.5f, 0,
                new Vector2(blackHoleIcon.Width / 2, blackHoleIcon.Height / 2), SpriteEffects.None, 0);
            }

            if (!Guide.IsTrialMode)
            {
                foreach (LevelEntry l in levelEntries)
                {
                    // An entry that still needs more colours gets a 50 by 50 icon drawn above its
                    // position, with the shortfall written on it.
                    if (l.Unlock > totalLostColors)
                    {
                        spriteBatch.Draw(lostColorIcon, new Rectangle((int)l.Position.X - 15,
                            (int)l.Position.Y - 50, 50, 50), Color.White);
                        // The shortfall, e.g. an Unlock of 7 with totalLostColors 4 shows 3.
                        string s = (l.Unlock - totalLostColors).ToString();
                        Vector2 textSize = ScreenManager.SmallFont.MeasureString(s);
                        // Centres the text within the 50-pixel badge. With a 10-pixel-wide string,
                        // x is Position.X - 15 + 20; the result is cast to int so the text lands
                        // on whole pixels.
                        Vector2 textPosition = new Vector2((int)(l.Position.X - 15 + ((50 - textSize.X) / 2)), (int)l.Position.Y -35);
                        // Drawn black and then white 2 pixels higher, the reverse of the offset
                        // used for the top-left counter.
                        spriteBatch.DrawString(ScreenManager.SmallFont, s, textPosition, Color.Black);
                        spriteBatch.DrawString(ScreenManager.SmallFont, s, new Vector2(textPosition.X, (textPosition.Y - 2)), 
                            Color.White);
                    }
                    // A locked entry gets a black-hole image over the same square. It is drawn
                    // afterwards, so it sits on top of any colour badge.
                    if (l.LevelLocked)
                    {
                        spriteBatch.Draw(blackHoleIcon, new Rectangle((int)l.Position.X - 15,
                                (int)l.Position.Y - 50, 50, 50), Color.White);
                    }
                }
            }

            // Help covers the map from the origin and is drawn after everything except the sign.
            if (showHelp)
            {
                spriteBatch.Draw(helpTex, Vector2.Zero, Color.White);
            }
            // The help sign is drawn on every frame, at half size with its top-left at (1030,
            // 585), so it also sits above the help overlay.
            spriteBatch.Draw(signTex, new Vector2(1030, 585), null, Color.White, 0, Vector2.Zero, .5f, SpriteEffects.None, 0);

            spriteBatch.End();

            // Fade the popup alpha during transitions.
            if (TransitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack(255 - TransitionAlpha);
        }
    }
}
