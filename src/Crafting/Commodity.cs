/*
 * A stack of one commodity type with a count, identified by title and deck; its price and icon are
 * read from the shared CommodityBank card on every access. BuyCommodity prices a purchase as card
 * value times amount and runs it through Finance, and it returns null when the bank is missing or
 * funds fall short. The operators build new stacks, while Pull, Pop and Sell change the counts of
 * existing stacks in place.
 */
using UnityEngine;

namespace ZalneLia.Crafting
{
    [System.Serializable]
    public class Commodity
    {
        public string title;
        public string deck;
        public int count;

        public Commodity(string title, string deck, int amount)
        {
            this.title = title;
            this.deck = deck;
            this.count = amount;
        }

        public static Commodity BuyCommodity(string title, string deck, int amount)
        {
            CommodityBank bank = CommodityBank.Shared;
            if (bank == null)
            {
                Debug.Log("bank is null");
                return null;
            }

            CommodityCard card = bank[deck, title];
            int value = card.value * amount;
            // The transaction is started and ended back to back: StartTransaction deducts the cost
            // and EndTransaction clears the pending amount at once. For example, value 5 and
            // amount 3 cost 15.
            if (Finance.StartTransaction(value))
            {
                Finance.EndTransaction(value);
                // The new stack takes its title from the card rather than from the argument.
                return new Commodity(card.title, deck, amount);
            }

            return null;
        }

        public int ItemValue
        {
            get
            {
                return Card.value;
            }
        }

        /// <summary>
        /// For example, count 4 at an item value of 5 gives 20.
        /// </summary>
        public int Valuation
        {
            get
            {
                return count * ItemValue;
            }
        }

        public CommodityCard Card
        {
            get
            {
                return CommodityBank.Shared[deck, title];
            }
        }

        public Sprite Icon
        {
            get
            {
                return Card.icon;
            }
        }

        public static Commodity operator+(Commodity lh, Commodity rh)
        {
            // Adding needs the same title and deck, and the result is a new object, so neither
            // operand changes.
            if (lh.title != rh.title || lh.deck != rh.deck)
            {
                throw new CommodityOperatorException("Cannot add items with different names.");
            }

            int amount = lh.count + rh.count;
            return new Commodity(lh.title, lh.deck, amount);
        }

        public static Commodity operator+(Commodity lh, int rh)
        {
            return new Commodity(lh.title, lh.deck, lh.count+rh);
        }

        public static Commodity operator-(Commodity lh, int rh)
        {
            return new Commodity(lh.title, lh.deck, lh.count-rh);
        }

        /// <summary>
        /// Only the title is compared, not the deck. The amount moves from other into this, so both
        /// objects change.
        /// </summary>
        public void Pull(Commodity other, int amount)
        {
            if (title != other.title)
            {
                throw new CommodityOperatorException("Cannot pull commodities with different names.");
            }

            if (amount > other.count)
            {
                throw new CommodityOperatorException("Cannot pull more items than available.");
            }

            count += amount;
            other.count -= amount;
        }

        /// <summary>
        /// Splits amount off into a new stack with the same title and deck, and popping the whole
        /// count leaves this stack at zero.
        /// </summary>
        public Commodity Pop(int amount)
        {
            if (amount > count)
            {
                throw new CommodityOperatorException("Cannot pop more items than available.");
            }

            count -= amount;

            return new Commodity(title, deck, amount);
        }

        /// <summary>
        /// Pops before valuing, so the cash added is amount times the current card value and this
        /// stack keeps count minus amount. When amount exceeds count it returns false and nothing
        /// changes.
        /// </summary>
        public bool Sell(int amount)
        {
            if (amount <= count)
            {
                Finance.Cash += Pop(amount).Valuation;
                return true;
            }

            return false;
        }
    }
}
