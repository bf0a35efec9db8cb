/*
 * Tracks an experience total in which each level costs baseLevelExp + growthLevelExp, offset by
 * growthLevelExp. With the defaults, Level = (exp+10)/110 truncated, so 100 exp is level 1 and 210
 * is level 2. The setter inverts this, and Grow returns the new level.
 */
using System;
using UnityEngine;

namespace ZalneLia.Character
{
    [Serializable]
    public class ExpTracking
    {
        public int exp;
        public int baseLevelExp = 100;
        public int growthLevelExp = 10;

        public int Level
        {
            get
            { return (int)((float)(exp + growthLevelExp)/(baseLevelExp + growthLevelExp)); }
            set
            { exp = value * (baseLevelExp + growthLevelExp) - growthLevelExp; }
        }

        public int Grow(int amount)
        {
            exp += amount;
            return this.Level;
        }
    }
}
