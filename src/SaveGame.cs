/*
 * Serializable per-level progress record that SaveGameStorage writes and reads as XML. Level holds
 * the level id string that also forms the file name, and Name holds the display title.
 */
using System;

namespace LevelPipelineContent
{
    [Serializable]
    public struct SaveGame
    {
        public String Level;
        public String Name;
        
        public int PigmentsCollected;
        public int EnemiesKilled;
        public int LayersFilled;

        public Boolean LostColor1;
        public Boolean LostColor2;
        public Boolean LostColor3;
        public Boolean CapacityUpgrade;
        public Boolean UsedPowers;
        public Boolean Survived;
        public Boolean LevelCompleted;
    }
}
