/*
 * Tests the save layer on disk: how a folder save device treats missing files and overwrites, and
 * how the game and award storage classes save, load and reset through a StorageDevice rooted in a
 * temporary folder. xUnit makes a new instance for each test, so each test gets its own GUID-named
 * folder, which Dispose deletes with everything under it.
 */
using System;
using System.IO;
using System.Text;
using EasyStorage;
using Microsoft.Xna.Framework.Storage;
using Xunit;

namespace LevelPipelineContent.Tests
{
    /// <summary>
    /// The save device's file rules, and the old storage classes saving through a StorageDevice.
    /// </summary>
    public class SaveDeviceTests : IDisposable
    {
        /// <summary>
        /// The GUID keeps runs and tests from sharing files.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "savetests-" + Guid.NewGuid());

        public void Dispose()
        {
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// Builds a save callback that writes the text's ASCII bytes to the stream it is given.
        /// </summary>
        private static FileAction Write(string text)
        {
            return stream => stream.Write(Encoding.ASCII.GetBytes(text));
        }

        [Fact]
        public void MissingFileIsNotLoadedAndSavingOverwrites()
        {
            ISaveDevice device = new FolderSaveDevice(Path.Combine(folder, "saves"));
            bool called = false;

            Assert.False(device.FileExists("level11.xml"));
            // A missing file must report false without ever calling the callback.
            Assert.False(device.Load("level11.xml", stream => called = true));
            Assert.False(called);

            Assert.True(device.Save("level11.xml", Write("longer text")));
            // Reading back "short" after "longer text" shows a save replaces the file rather than
            // leaving the old tail.
            Assert.True(device.Save("level11.xml", Write("short")));

            string read = null;
            Assert.True(device.FileExists("level11.xml"));
            Assert.True(device.Load("level11.xml", stream => read = new StreamReader(stream).ReadToEnd()));
            Assert.Equal("short", read);
        }

        [Fact]
        public void StorageClassesSaveLoadAndReset()
        {
            StorageDevice device = new StorageDevice(folder);
            SaveGameStorage games = new SaveGameStorage();
            SaveAwardsStorage awards = new SaveAwardsStorage();

            // A fresh device already yields a default record for "12", with its name filled in.
            SaveGame game = games.Load("12", device);
            Assert.Equal("Brightmeadow Bank", game.Name);
            game.PigmentsCollected = 7;
            games.Save(game, device);
            // Loading by the number 12 must reach the same record saved under "12".
            Assert.Equal(7, games.Load(12, device).PigmentsCollected);
            games.NewGame("12", device);
            Assert.Equal(0, games.Load("12", device).PigmentsCollected);

            SaveAwards earned = awards.Load(device);
            Assert.False(earned.BeatGame);
            earned.BeatGame = true;
            awards.Save(earned, device);
            Assert.True(awards.Load(device).BeatGame);
            awards.NewGame(device);
            Assert.False(awards.Load(device).BeatGame);

            // Saving and resetting awards must keep to one file named awards_save.xml.
            Assert.Single(Directory.GetFiles(folder, "awards_save.xml", SearchOption.AllDirectories));
        }
    }
}
