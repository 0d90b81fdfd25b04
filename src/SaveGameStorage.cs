/*
 * Stores one SaveGame per level as an XML file named from the level id inside the
 * "KaleidoscopeStorage" container. Save fills in Name from a fixed table of level ids and then
 * overwrites the file. Load, with an int or a string id, first writes a default record if the file
 * is missing, then reads the file back. NewGame always overwrites the file with that default and
 * returns it. Each method opens and disposes its own container, so the files are the only state
 * the methods share.
 */
using System;
using Microsoft.Xna.Framework.Storage;
using System.IO;
using System.Xml.Serialization;
using KaleidoscopeShared;
using Microsoft.Xna.Framework;

namespace LevelPipelineContent
{
    /// <summary>
    /// The id-to-name table and the default record are repeated in Save, both Load overloads and
    /// NewGame, so any change to them must be made in all four.
    /// </summary>
    public class SaveGameStorage
    {
        public void Save(SaveGame sg, StorageDevice device)
        {
            using StorageContainer container = device.OpenContainer("KaleidoscopeStorage");
            // Example: Level "12" gives "level12save.xml". A null Level concatenates as empty and
            // gives "levelsave.xml".
            string path = Path.Combine(container.Path, "level" + sg.Level + "save.xml");

            // An id missing from this table leaves Name as the caller passed it.
            switch (sg.Level)
            {
                case "11":
                    sg.Name = "Greenwood Breach";
                    break;
                case "12":
                    sg.Name = "Brightmeadow Bank";
                    break;
                case "13":
                    sg.Name = "Silverspring Thicket";
                    break;
                case "21":
                    sg.Name = "Windyridge Harvest";
                    break;
                case "22":
                    sg.Name = "Fallriver Ascent";
                    break;
                case "23":
                    sg.Name = "Orangevalley Whisk";
                    break;
                case "31":
                    sg.Name = "Murkwood Creep";
                    break;
                case "32":
                    sg.Name = "Darkthorn Decent";
                    break;
                case "33":
                    sg.Name = "Whispervale Haunt";
                    break;
                case "41":
                    sg.Name = "Nostalgic Heights";
                    break;
                case "42":
                    sg.Name = "Unforgotten Forest";
                    break;
                case "43":
                    sg.Name = "Memory Lane";
                    break;
            }

            using FileStream myWriter = File.Create(path);
            // The file was just created or truncated by File.Create, so this record replaces any
            // earlier save for the level.
            XmlSerializer mySerializer = new XmlSerializer(typeof(SaveGame));

            mySerializer.Serialize(myWriter, sg);
            myWriter.Close();

            // The container is disposed only after the stream is closed; an exception thrown
            // before this line leaves both to their using declarations, which close them too.
            container.Dispose();
        }


        /// <summary>
        /// The id goes through ToString for both the path and Level, so 12 uses the same
        /// "level12save.xml" as the string overload with "12".
        /// </summary>
        public SaveGame Load(int levelID, StorageDevice device)
        {
            SaveGame sg = new SaveGame();

            using StorageContainer container = device.OpenContainer("KaleidoscopeStorage");
            string path = Path.Combine(container.Path, "level" + levelID + "save.xml");

            // A missing file is first written with the default record, then read back like any
            // existing file, so every return value comes from deserializing the file.
            if (!File.Exists(path))
            {
                using FileStream myWriter = File.Create(path);

                // Ids not in the table leave Name null in the default record.
                switch (levelID)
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

                // New records start with zero counters, UsedPowers, Survived and LevelCompleted
                // false, and LostColor1 to 3 and CapacityUpgrade true.
                sg.Level = levelID.ToString();
                sg.PigmentsCollected = 0;
                sg.EnemiesKilled = 0;
                sg.LayersFilled = 0;
                sg.UsedPowers = false;
                sg.Survived = false;

                sg.LostColor1 = true;
                sg.LostColor2 = true;
                sg.LostColor3 = true;
                sg.CapacityUpgrade = true;
                sg.LevelCompleted = false;

                XmlSerializer myNewSerializer = new XmlSerializer(typeof(SaveGame));

                myNewSerializer.Serialize(myWriter, sg);
                // The writer belongs to this if block, so it is closed before the file is reopened
                // for reading below.
                myWriter.Close();
            }
            
            using FileStream myReader = File.Open(path, FileMode.Open, FileAccess.Read);
            XmlSerializer mySerializer = new XmlSerializer(typeof(SaveGame));

            // XmlSerializer throws InvalidOperationException if the file is empty or not a valid
            // SaveGame document, and the exception is not caught here.
            sg = (SaveGame)mySerializer.Deserialize(myReader);
            myReader.Close();
            container.Dispose();
            return sg;
        }

        /// <summary>
        /// The string is used as given, so "012" and "12" name different files, "level012save.xml"
        /// and "level12save.xml".
        /// </summary>
        public SaveGame Load(string levelIDString, StorageDevice device)
        {
            SaveGame sg = new SaveGame();
           
            using StorageContainer container = device.OpenContainer("KaleidoscopeStorage");
            string path = Path.Combine(container.Path, "level" + levelIDString + "save.xml");

            if (!File.Exists(path))
            {
                using FileStream myWriter = File.Create(path);

                // Unknown strings leave Name null in the default record.
                switch (levelIDString)
                {
                    case "11":
                        sg.Name = "Greenwood Breach";
                        break;
                    case "12":
                        sg.Name = "Brightmeadow Bank";
                        break;
                    case "13":
                        sg.Name = "Silverspring Thicket";
                        break;
                    case "21":
                        sg.Name = "Windyridge Harvest";
                        break;
                    case "22":
                        sg.Name = "Fallriver Ascent";
                        break;
                    case "23":
                        sg.Name = "Orangevalley Whisk";
                        break;
                    case "31":
                        sg.Name = "Murkwood Creep";
                        break;
                    case "32":
                        sg.Name = "Darkthorn Decent";
                        break;
                    case "33":
                        sg.Name = "Whispervale Haunt";
                        break;
                    case "41":
                        sg.Name = "Nostalgic Heights";
                        break;
                    case "42":
                        sg.Name = "Unforgotten Forest";
                        break;
                    case "43":
                        sg.Name = "Memory Lane";
                        break;
                }

                // Level keeps the caller's exact string, matching the file name built above.
                sg.Level = levelIDString;
                sg.PigmentsCollected = 0;
                sg.EnemiesKilled = 0;
                sg.LayersFilled = 0;
                sg.UsedPowers = false;
                sg.Survived = false;

                sg.LostColor1 = true;
                sg.LostColor2 = true;
                sg.LostColor3 = true;
                sg.CapacityUpgrade = true;
                sg.LevelCompleted = false;

                XmlSerializer myNewSerializer = new XmlSerializer(typeof(SaveGame));

                myNewSerializer.Serialize(myWriter, sg);
                myWriter.Close();
            }

            using FileStream myReader = File.Open(path, FileMode.Open, FileAccess.Read);
            XmlSerializer mySerializer = new XmlSerializer(typeof(SaveGame));

            sg = (SaveGame)mySerializer.Deserialize(myReader);
            myReader.Close();

            container.Dispose();
            return sg;
        }

        /// <summary>
        /// Resets a level regardless of any existing save, and returns the in-memory record without
        /// reading the file back.
        /// </summary>
        public SaveGame NewGame(string levelIDString, StorageDevice device)
        {
            SaveGame sg = new SaveGame();
            
            using StorageContainer container = device.OpenContainer("KaleidoscopeStorage");
            string path = Path.Combine(container.Path, "level" + levelIDString + "save.xml");

            using FileStream myWriter = File.Open(path, FileMode.Create);

            // FileMode.Create above has already emptied any existing file before the record is
            // built.
            XmlSerializer myNewSerializer;

            switch (levelIDString)
            {
                case "11":
                    sg.Name = "Greenwood Breach";
                    break;
                case "12":
                    sg.Name = "Brightmeadow Bank";
                    break;
                case "13":
                    sg.Name = "Silverspring Thicket";
                    break;
                case "21":
                    sg.Name = "Windyridge Harvest";
                    break;
                case "22":
                    sg.Name = "Fallriver Ascent";
                    break;
                case "23":
                    sg.Name = "Orangevalley Whisk";
                    break;
                case "31":
                    sg.Name = "Murkwood Creep";
                    break;
                case "32":
                    sg.Name = "Darkthorn Decent";
                    break;
                case "33":
                    sg.Name = "Whispervale Haunt";
                    break;
                case "41":
                    sg.Name = "Nostalgic Heights";
                    break;
                case "42":
                    sg.Name = "Unforgotten Forest";
                    break;
                case "43":
                    sg.Name = "Memory Lane";
                    break;
            }

            sg.Level = levelIDString;
            sg.PigmentsCollected = 0;
            sg.EnemiesKilled = 0;
            sg.LayersFilled = 0;
            sg.UsedPowers = false;
            sg.Survived = false;

            // These defaults match the ones Load writes for a missing file, so a new game and a
            // first load start the same way.
            sg.LostColor1 = true;
            sg.LostColor2 = true;
            sg.LostColor3 = true;
            sg.CapacityUpgrade = true;
            sg.LevelCompleted = false;

            myNewSerializer = new XmlSerializer(typeof(SaveGame));

            // Serializing into the emptied file replaces the previous progress for this level.
            myNewSerializer.Serialize(myWriter, sg);
            myWriter.Close();

            container.Dispose();
            return sg;
        }
    }
}
