/*
 * Defines in-app purchase entries, each with an identifier, a store product type, an icon and
 * rewards, plus a ScriptableObject asset that holds them and finds one by identifier. Granting an
 * entry runs each of its rewards in array order.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using System;
using ZalneLia.Objectives;

namespace ZalneLia.IAP
{
    [Serializable]
    public class PurchasableItem
    {
        public string Identifier;
        public ProductType ProductType;
        public Sprite Icon;
        public Reward[] Rewards;

        public void ActivateRewards()
        {
            foreach (Reward reward in Rewards)
            {
                reward.ActivateReward();
            }
        }
    }

    [CreateAssetMenu(fileName = "IAPs", menuName = "IAPs/Purchasables")]
    public class PurchasableItemsStore : ScriptableObject 
    {
		public PurchasableItem[] PurchasableItems;

        /// <summary>
        /// Scans the array in order using an ordinal, case-sensitive comparison. The first matching
        /// entry wins, so a later duplicate is never returned, and null comes back when nothing
        /// matches.
        /// </summary>
        public PurchasableItem this[string identifier]
        {
            get 
            {
                foreach (PurchasableItem item in PurchasableItems)
                {
                    if (string.Equals(item.Identifier, identifier, StringComparison.Ordinal))
                    {
                        return item;
                    }
                }
                return null;
            }
        }
    }
}
