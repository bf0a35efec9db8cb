/*
 * A list of commodity stacks, holding at most one stack per title when it is filled through Add.
 * The indexer finds a stack by title with a linear search and returns null when none matches. Add
 * merges an incoming stack into the existing one by moving its whole count, which leaves the
 * incoming object at zero, or stores the object itself when the title is new. Value sums the
 * valuation of each stack at current card prices.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ZalneLia.Crafting
{
    [System.Serializable]
    public class Inventory : IEnumerable<Commodity>
    {
        public List<Commodity> commodities = new List<Commodity>();

        public Commodity this[string key]
        {
            get
            {
                foreach (Commodity commodity in commodities)
                {
                    if (commodity.title == key)
                    {
                        return commodity;
                    }
                }
                return null;
            }
        }

        public int Count
        {
            // Counts stacks, not items.
            get => commodities.Count;
        }

        public float Value
        {
            get
            {
                float total = 0f;
                foreach (Commodity commodity in this)
                {
                    total += commodity.Valuation;
                }
                return total;
            }
        }

        public void Add(Commodity commodity)
        {
            // Matching is by title only, so commodities with the same title from different decks
            // share one stack.
            Commodity commodityInInventory = this[commodity.title];
            if (commodityInInventory != null)
            {
                // The caller's object is emptied rather than copied, so a caller that still holds
                // it sees count 0.
                commodityInInventory.Pull(commodity, commodity.count);
            }
            else
            {
                commodities.Add(commodity);
            }
        }

        /// <summary>
        /// Fails without moving anything when either side lacks the title or the other side holds
        /// fewer than amount. This side must already have a stack, because none is created here.
        /// </summary>
        public bool Pull(Inventory other, string commodityName, int amount)
        {
            Commodity thisCommodity = this[commodityName];
            Commodity otherCommodity = other[commodityName];

            if (thisCommodity == null || otherCommodity == null)
            {
                return false;
            }

            if (otherCommodity.count < amount)
            {
                return false;
            }

            thisCommodity.Pull(otherCommodity, amount);
            return true;
        }

        #region IEnumerable<Commodity>

        public IEnumerator<Commodity> GetEnumerator()
        {
            foreach (Commodity commodity in commodities)
            {
                yield return commodity;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }
}
