using System;
using ZalneLia.Crafting;

namespace ZalneLia.Objectives
{
    /// <summary>
    /// What a purchase or an objective grants.
    /// </summary>
    [Serializable]
    public class Reward
    {
        public int cash;

        public void ActivateReward()
        {
            Finance.Cash += cash;
        }
    }
}
