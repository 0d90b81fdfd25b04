/*
 * Builds the game's main menu and handles what each entry does. LoadContent checks whether
 * level11.xml exists on the save device, which decides whether Resume Game is shown and whether
 * New Game asks for confirmation first. Starting a new game rewrites twelve level files and the
 * awards file through SaveDevice.Save, which calls back into SaveGame and SaveAwards to serialize
 * the shared sg and sa objects. Resume, new game and confirmed reset all swap in a fresh main
 * theme cue and push a MapScreen, while cancelling leads to an exit prompt or, in trial mode, a
 * sales pitch.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using System.IO;
using System.Xml.Serialization;
using EasyStorage;



namespace LevelPipelineContent
{
    /// <summary>
    /// The main menu screen is the first thing displayed when the game starts up.
    /// </summary>
    class MainMenuScreen : MenuScreen
    {
        /// <summary>
        /// Starts true and is cleared in LoadContent only when a save is found, so a fresh install
        /// skips the erase confirmation.
        /// </summary>
        bool firstPlay = true;

        // initializing saving and loading variables
        SaveGame sg = new SaveGame();
        /// <summary>
        /// Never modified in this class after construction, so each awards save writes this
        /// object's current state. sg above is one shared instance that the reset loops overwrite
        /// before every level save.
        /// </summary>
        SaveAwards sa = new SaveAwards();

        #region Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public MainMenuScreen()
            : base("")
        {
        }

        /// <summary>
        /// Load graphics content for the menu.
        /// </summary>
        public override void LoadContent()
        {
            base.LoadContent();
            // Create our menu entries.
            MenuEntry resumeGameMenuEntry = new MenuEntry("Resume Game", ScreenManager.MenuClick);
            // Entries are created up front but only the ones added to MenuEntries below appear, in
            // the order they are added.
            MenuEntry newGameMenuEntry = new MenuEntry("New Game", ScreenManager.MenuClick);
            MenuEntry controlsMenuEntry = new MenuEntry("Controls", ScreenManager.MenuClick);
            MenuEntry awardsMenuEntry = new MenuEntry("Awards", ScreenManager.MenuClick);
            MenuEntry exitMenuEntry = new MenuEntry("Exit", ScreenManager.MenuClick);
            MenuEntry purchaseMenuEntry = new MenuEntry("Purchase Now!", ScreenManager.MenuClick);

            // Hook up menu event handlers.
            resumeGameMenuEntry.Selected += ResumeGameMenuEntrySelected;
            newGameMenuEntry.Selected += NewGameMenuEntrySelected;
            controlsMenuEntry.Selected += HelpMenuEntrySelected;
            awardsMenuEntry.Selected += AwardsMenuEntrySelected;
            exitMenuEntry.Selected += OnCancel;
            purchaseMenuEntry.Selected += PurchaseMenuEntrySelected;


            // Add entries to the menu.
            // level11.xml is the first file the reset loops write, so its presence is taken to
            // mean a save exists. That enables Resume and makes New Game ask for confirmation.
            if (ScreenManager.SaveDevice.FileExists("level11.xml"))
            {
                MenuEntries.Add(resumeGameMenuEntry);
                firstPlay = false;
            }
            MenuEntries.Add(newGameMenuEntry);
            MenuEntries.Add(controlsMenuEntry);
            MenuEntries.Add(awardsMenuEntry);

            // The purchase entry is shown only while the game runs as a trial.
            if (Guide.IsTrialMode)
            {
                MenuEntries.Add(purchaseMenuEntry);
            }

            // Added last so Exit stays at the bottom whichever optional entries were included.
            MenuEntries.Add(exitMenuEntry);
        }

        #region awards 

        // writes the awards data to the save stream
        public void SaveAwards(Stream stream)
        {
            // XmlSerializer writes the public fields and properties of sa as XML into the stream
            // that the save device supplies.
            var serializer = new XmlSerializer(typeof(SaveAwards));
            serializer.Serialize(stream, sa);
            // Also hands the same object to ScreenManager, so the in-memory awards match what was
            // just written.
            ScreenManager.SaveAwards = sa;
        }
        #endregion

        #region saving
        // writes the level data to the save stream
        public void SaveGame(Stream stream)
        {
            // Serializes whatever sg holds at the moment of the call, so the loop must set Name
            // and the color flags before each Save.
            var serializer = new XmlSerializer(typeof(SaveGame));
            serializer.Serialize(stream, sg);
        }
        #endregion

        #endregion

        #region Handle Input


        /// <summary>
        /// Event handler for when the Resume Game menu entry is selected.
        /// </summary>
        void ResumeGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // A stopped cue is disposed and replaced with a new one from the sound bank, leaving
            // ScreenManager with a cue that can be played again later.
            ScreenManager.MainThemeCue.Stop(AudioStopOptions.Immediate);
            ScreenManager.MainThemeCue.Dispose();
            ScreenManager.MainThemeCue = ScreenManager.SoundBank.GetCue("Main Theme");

            
            // The map screen is added before this menu exits, so the screen stack is never empty.
            MapScreen mapScreen = new MapScreen();
            ScreenManager.AddScreen(mapScreen, e.PlayerIndex);

            ExitScreen();

        }


        /// <summary>
        /// Event handler for when the New Game menu entry is selected.
        /// </summary>
        void NewGameMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // With an existing save, only a confirmation box is shown and the method returns; the
            // files are rewritten only if the box is accepted.
            if(!firstPlay)
            {
                MessageBoxScreen confirmNewGame = new MessageBoxScreen("This will erase all of your saved data and awards! Are you sure?");
                confirmNewGame.Accepted += ConfirmNewGameMessageBoxAccepted;
                ScreenManager.AddScreen(confirmNewGame, null);
                return;
            }
            
           
            // Level numbers are built as world tens plus level ones: the twelve passes give 11,
            // 12, 13, then 21, 22, 23, up to 41, 42, 43.
            int WorldCount = 10;
            int LevelCount = 1;

            for (int i = 1; i <= 12; i++)
            {

                int levelNumber = WorldCount + LevelCount;                
                // Every level number the loop can produce has a case, so sg.Name is always set for
                // the file being written.
                switch (levelNumber)
                {
                    case 11:
                        sg.Name = "Greenwood Breach";
                        break;
                    case 12:
                        sg.Name = "Brightmeadow Bank";
                        break;
                    case 13:
                        sg.Name = "Silverspring Thicket";
                        break;
                    case 21:
                        sg.Name = "Windyridge Harvest";
                        break;
                    case 22:
                        sg.Name = "Fallriver Ascent";
                        break;
                    case 23:
                        sg.Name = "Orangevalley Whisk";
                        break;
                    case 31:
                        sg.Name = "Murkwood Creep";
                        break;
                    case 32:
                        sg.Name = "Darkthorn Decent";
                        break;
                    case 33:
                        sg.Name = "Whispervale Haunt";
                        break;
                    case 41:
                        sg.Name = "Nostalgic Heights";
                        break;
                    case 42:
                        sg.Name = "Unforgotten Forest";
                        break;
                    case 43:
                        sg.Name = "Memory Lane";
                        break;
                }

                // All three color flags are set to true on every level, putting each one back into
                // its starting state.
                sg.LostColor1 = true;
                sg.LostColor2 = true;
                sg.LostColor3 = true;
                // The file name comes from the level number, for example "level21.xml"; SaveGame
                // is passed as the callback that writes its contents.
                ScreenManager.SaveDevice.Save("level" + levelNumber + ".xml", SaveGame);
                LevelCount++;

                // After every third level the world advances by ten and the level restarts at 1,
                // so i = 3 moves 13 on to 21.
                if (i%3 == 0)
                {
                    WorldCount = WorldCount + 10;
                    LevelCount = 1;
                }
                
            }

            // reset memory
            ScreenManager.SaveDevice.Save("awards_save.xml", SaveAwards);

            // Same cue replacement as Resume, done after the files are written.
            ScreenManager.MainThemeCue.Stop(AudioStopOptions.Immediate);
            ScreenManager.MainThemeCue.Dispose();
            ScreenManager.MainThemeCue = ScreenManager.SoundBank.GetCue("Main Theme");

            // Opens the map for the controller that picked the entry.
            MapScreen mapScreen = new MapScreen();
            ScreenManager.AddScreen(mapScreen, e.PlayerIndex);


        }


        /// <summary>
        /// Event handler for when the Help menu entry is selected.
        /// </summary>
        void HelpMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Help is pushed on top of the menu, which stays underneath and returns when that
            // screen closes.
            HelpTipsScreen helpTipsScreen = new HelpTipsScreen();
            ScreenManager.AddScreen(helpTipsScreen, e.PlayerIndex);

        }


        /// <summary>
        /// Event handler for when the Awards menu entry is selected.
        /// </summary>
        void AwardsMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // The awards screen is also stacked over the menu rather than replacing it.
            AwardsScreen awardsScreen = new AwardsScreen();
            ScreenManager.AddScreen(awardsScreen, e.PlayerIndex);

        }


        /// <summary>
        /// Event handler for when the Purchase menu entry is selected.
        /// </summary>
        void PurchaseMenuEntrySelected(object sender, PlayerIndexEventArgs e)
        {
            // Reachable only in trial mode, since the purchase entry is added only then.
            PurchaseScreen purchaseScreen = new PurchaseScreen();
            ScreenManager.AddScreen(purchaseScreen, e.PlayerIndex);

        }


        /// <summary>
        /// When the user cancels the main menu, ask if they want to exit the game,
        /// or show the sales pitch in trial mode.
        /// </summary>
        protected override void OnCancel(PlayerIndex playerIndex)
        {
            // In the full game, cancelling asks for confirmation before quitting.
            if (Guide.IsTrialMode == false)
            {
                MessageBoxScreen confirmExitMessageBox = new MessageBoxScreen("Are you sure you want to exit?");

                confirmExitMessageBox.Accepted += ConfirmExitMessageBoxAccepted;

                ScreenManager.AddScreen(confirmExitMessageBox, playerIndex);
            }
            else
            {
                // In trial mode the sales pitch screen replaces the exit prompt, so no exit
                // confirmation is shown from this path.
                SalesPitchScreen salesPitchScreen = new SalesPitchScreen();
                ScreenManager.AddScreen(salesPitchScreen, playerIndex);
            }

           
        }


        /// <summary>
        /// Event handler for when the user selects ok on the "are you sure
        /// you want to exit" message box.
        /// </summary>
        void ConfirmExitMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            // Accepting the box ends the game through the XNA Game instance.
            ScreenManager.Game.Exit();
        }

        /// <summary>
        /// Runs only after the player accepts the erase warning, and performs the same twelve level
        /// writes and awards write as the first-play path of NewGameMenuEntrySelected.
        /// </summary>
        void ConfirmNewGameMessageBoxAccepted(object sender, PlayerIndexEventArgs e)
        {
            // Same numbering as the first-play path: passes 1 to 3 give 11 to 13, and the world
            // steps by ten after each third pass.
            int worldCount = 10;
            int levelCount = 1;

            for (int i = 1; i <= 12; i++)
            {

                int levelNumber = worldCount + levelCount;
                // Each level number gets the matching name that is stored into its file.
                switch (levelNumber)
                {
                    case 11:
                        sg.Name = "Greenwood Breach";
                        break;
                    case 12:
                        sg.Name = "Brightmeadow Bank";
                        break;
                    case 13:
                        sg.Name = "Silverspring Thicket";
                        break;
                    case 21:
                        sg.Name = "Windyridge Harvest";
                        break;
                    case 22:
                        sg.Name = "Fallriver Ascent";
                        break;
                    case 23:
                        sg.Name = "Orangevalley Whisk";
                        break;
                    case 31:
                        sg.Name = "Murkwood Creep";
                        break;
                    case 32:
                        sg.Name = "Darkthorn Decent";
                        break;
                    case 33:
                        sg.Name = "Whispervale Haunt";
                        break;
                    case 41:
                        sg.Name = "Nostalgic Heights";
                        break;
                    case 42:
                        sg.Name = "Unforgotten Forest";
                        break;
                    case 43:
                        sg.Name = "Memory Lane";
                        break;
                }

                // Every level is saved with all three color flags true.
                sg.LostColor1 = true;
                sg.LostColor2 = true;
                sg.LostColor3 = true;
                // The existing level file for this number is overwritten with the values just set
                // on sg.
                ScreenManager.SaveDevice.Save("level" + levelNumber + ".xml", SaveGame);

                levelCount++;

                // After levels 13, 23 and 33 the counters move on to the next world.
                if (i % 3 == 0)
                {
                    worldCount = worldCount + 10;
                    levelCount = 1;
                }

            }

            // reset memory
            ScreenManager.SaveDevice.Save("awards_save.xml", SaveAwards);


            // The menu is told to exit before the map is pushed, so the confirmed reset leaves the
            // map screen in its place.
            ExitScreen();
            ScreenManager.MainThemeCue.Stop(AudioStopOptions.Immediate);
            ScreenManager.MainThemeCue.Dispose();
            ScreenManager.MainThemeCue = ScreenManager.SoundBank.GetCue("Main Theme");

            // The map opens for the player who accepted the message box.
            MapScreen mapScreen = new MapScreen();
            ScreenManager.AddScreen(mapScreen, e.PlayerIndex);
        }


        #endregion





    }
}
