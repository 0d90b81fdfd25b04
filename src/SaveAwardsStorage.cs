using System;
using Microsoft.Xna.Framework.Storage;
using System.IO;
using System.Xml.Serialization;

namespace LevelPipelineContent
{
    // Saves, loads and resets the awards save file
    public class SaveAwardsStorage
    {
        /// <summary>
        /// Replaces awards_save.xml in the KaleidoscopeStorage container with the serialized
        /// awards. The file closes before the container is disposed, so the data is written before
        /// the container is released.
        /// </summary>
        public void Save(SaveAwards awards, StorageDevice device)
        {
            // Open a storage container
            using StorageContainer container = device.OpenContainer("KaleidoscopeStorage");

            string filename = Path.Combine(container.Path, "awards_save.xml");

            // Create the file
            using FileStream file = File.Create(filename);

            // Convert the object to XML data and put it in the stream
            XmlSerializer serializer = new XmlSerializer(typeof(SaveAwards));
            serializer.Serialize(file, awards);

            file.Close();

            // Close the storage container so it flushes the changes to the disk and releases the resources
            container.Dispose();
        }

        /// <summary>
        /// If no save exists, writes a file of all-false awards first, then reads it back. The
        /// returned object therefore always comes from the file.
        /// </summary>
        public SaveAwards Load(StorageDevice device)
        {
            SaveAwards awards = new SaveAwards();

            // Open the storage container
            using StorageContainer container = device.OpenContainer("KaleidoscopeStorage");

            string filename = Path.Combine(container.Path, "awards_save.xml");

            //Check to see if the save exists
            if(!File.Exists(filename))
            {
                //Create the file if it doesn't exist
                using FileStream fileD = File.Create(filename);

                // Create a set of unearned awards, convert the object to XML and save it to the file
                awards.Pigments100 = false;
                awards.Pigments250 = false;
                awards.LostColorsAll = false;
                awards.Save100Enemies = false;
                awards.NoEnemiesSaved = false;
                awards.NoPowersUsed = false;
                awards.SurvivedLastLevel = false;
                awards.BeatGame = false;
                awards.AllAwards = false;

                // XmlSerializer needs SaveAwards to be public with a parameterless constructor and
                // public settable members.
                XmlSerializer serializer = new XmlSerializer(typeof(SaveAwards));
                serializer.Serialize(fileD, awards);
                fileD.Close();
            }

            // Open the file
            using FileStream file = File.Open(filename, FileMode.Open, FileAccess.Read);

            // Convert the XML file to an object
            XmlSerializer serializer2 = new XmlSerializer(typeof(SaveAwards));
            // This replaces the default object created above with whatever the file holds.
            awards = (SaveAwards)serializer2.Deserialize(file);

            file.Close();

            // Close the storage container
            container.Dispose();

            // Return the serialized class
            return awards;
        }

        // Starts a new game
        public SaveAwards NewGame(StorageDevice device)
        {
            SaveAwards awards = new SaveAwards();

            // Open a storage container
            using StorageContainer container = device.OpenContainer("KaleidoscopeStorage");

            // This is the same file name used by Save and Load. FileMode.Create below empties any
            // existing save, so every earned award is reset.
            string filename = Path.Combine(container.Path, "awards_save.xml");
            
            // Begin the write operation
            using FileStream file = File.Open(filename, FileMode.Create);

            // Create a set of unearned awards
            awards.Pigments100 = false;
            awards.Pigments250 = false;
            awards.LostColorsAll = false;
            awards.Save100Enemies = false;
            awards.NoEnemiesSaved = false;
            awards.NoPowersUsed = false;
            awards.SurvivedLastLevel = false;
            awards.BeatGame = false;
            awards.AllAwards = false;

            // Convert the object to XML data and put it in the stream
            XmlSerializer serializer = new XmlSerializer(typeof(SaveAwards));
            serializer.Serialize(file, awards);

            // End the write operation
            file.Close();

            container.Dispose();

            // The returned object matches what was just written.
            return awards;
        }
    }
}
