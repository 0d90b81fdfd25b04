/*
 * Serializable set of award flags, one Boolean per award; as struct fields all start false.
 */
using System;

namespace LevelPipelineContent
{
    [Serializable]
    public struct SaveAwards
    {
        public Boolean Pigments100;
        public Boolean Pigments250;
        public Boolean LostColorsAll;
        public Boolean Save100Enemies;
        public Boolean NoEnemiesSaved;
        public Boolean NoPowersUsed;
        public Boolean SurvivedLastLevel;
        public Boolean BeatGame;
        public Boolean AllAwards;
    }
}
