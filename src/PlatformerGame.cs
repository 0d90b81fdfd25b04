using System;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using EasyStorage;
using LevelPipelineContent.Stubs;

namespace LevelPipelineContent
{
    /// <summary>
    /// The game: a 1280x720 window whose screens are run by the ScreenManager, starting at the
    /// main menu over its background.
    /// </summary>
    public class PlatformerGame : Game
    {
        #region Fields

        /// <summary>
        /// Points the save folder somewhere else (tests and tries); unset, saves go to a folder of
        /// the user's own.
        /// </summary>
        public const string SaveFolderVariable = "PLATFORMER_SAVE_DIR";

        GraphicsDeviceManager graphics;
        ScreenManager screenManager;

        #endregion

        #region Initialization

        /// <summary>
        /// Sets up the window, the save device and the first screens.
        /// </summary>
        public PlatformerGame()
        {
            // Every screen is laid out for 1280x720.
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;

            Content.RootDirectory = "Content";

            screenManager = new ScreenManager(this, graphics);
            Components.Add(screenManager);

            Start();
        }

        /// <summary>
        /// Opens the save device, reads the earned awards and shows the main menu over its
        /// background.
        /// </summary>
        internal void Start()
        {
            // The main menu asks the save device for level11.xml as it loads, so the device comes
            // first.
            screenManager.SaveDevice = new FolderSaveDevice(SaveFolder());

            // Nothing else reads the awards back, and every level writes them when it unloads.
            screenManager.SaveAwards = new SaveAwards();
            screenManager.SaveDevice.Load("awards_save.xml", LoadAwards);

            screenManager.AddScreen(new BackgroundScreen(), null);
            screenManager.AddScreen(new MainMenuScreen(), null);
        }

        /// <summary>
        /// Adds the gamepad stand-in when no gamepad is connected, since the player moves only
        /// through the gamepad.
        /// </summary>
        protected override void Initialize()
        {
            if (!GamePad.GetState(PlayerIndex.One).IsConnected)
            {
                Components.Add(new VirtualGamePad(this));
            }

            base.Initialize();
        }

        #endregion

        #region Saving

        /// <summary>
        /// The folder the saves go to: the setting when it is set, else one under the user's data.
        /// </summary>
        static string SaveFolder()
        {
            string folder = Environment.GetEnvironmentVariable(SaveFolderVariable);

            if (string.IsNullOrEmpty(folder))
            {
                folder = Path.Combine(Environment.GetFolderPath(
                    Environment.SpecialFolder.LocalApplicationData), "platformer", "saves");
            }

            return folder;
        }

        /// <summary>
        /// Reads the earned awards into the screen manager.
        /// </summary>
        void LoadAwards(Stream stream)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(SaveAwards));
            screenManager.SaveAwards = (SaveAwards)serializer.Deserialize(stream);
        }

        #endregion
    }
}
