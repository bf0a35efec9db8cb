/*
 * Holds the game's cash as static state, plus a pending amount for purchases in progress.
 * StartTransaction deducts a cost and records it as pending, EndTransaction confirms it by
 * clearing the pending part, and CancelTransaction refunds it. The Cash setter raises NoFundsEvent
 * at zero or below, tracks the highest balance in maxCash and raises FundsChangedEvent on every
 * assignment. Saving stores cash, pending and the maximum, and loading refunds any pending amount
 * into cash.
 */
using System;
using System.Collections.Generic;
using ZalneLia.SerialEssence;

namespace ZalneLia.Crafting
{
    public delegate void NoFundsHandler();
    public delegate void FundsChangedHandler(int cash);

    public class Finance : Eidolon
    {
        public int startingCash;
        /// <summary>
        /// The balance is static, so all callers share one value, and a Finance instance's Awake
        /// resets it to startingCash.
        /// </summary>
        private static int cash = 0;
        private static int pending = 0;
        public static int maxCash;

        public static event NoFundsHandler NoFundsEvent;
        public static event FundsChangedHandler FundsChangedEvent;

        void Awake()
        {
            cash = startingCash;
            maxCash = cash;
            // Nothing is pending in a new scene: a stale amount would be refunded on the next load.
            pending = 0;
        }

        public static int Cash
        {
            get => cash;
            set
            {
                cash = value;

                if (cash <= 0 && NoFundsEvent != null)
                {
                    NoFundsEvent.Invoke();
                }

                if (cash > maxCash)
                {
                    maxCash = cash;
                }

                if (FundsChangedEvent != null)
                {
                    FundsChangedEvent.Invoke(cash);
                }
            }
        }

        public static bool StartTransaction(int amount)
        {
            // A purchase that leaves exactly zero passes. For example, cash 100 and cost 100
            // succeeds, sets cash to 0 and fires NoFundsEvent.
            if (FundsAvailable(amount))
            {
                Cash -= amount;
                pending += amount;
                return true;
            }

            return false;
        }

        public static void EndTransaction(int amount)
        {
            // Only pending is lowered, because StartTransaction already took the cash.
            pending -= amount;
        }

        public static void CancelTransaction(int amount)
        {
            pending -= amount;
            Cash += amount;
        }

        public static bool FundsAvailable(int amount)
        {
            if (Cash - amount >= 0)
            {
                return true;
            }
            else return false;
        }

        public override Dictionary<string, string> ToAspectDictionary()
        {
            Dictionary<string, string> aspects = base.ToAspectDictionary();
            aspects["cash"] = cash.ToString();
            aspects["pending"] = pending.ToString();
            aspects["max"] = maxCash.ToString();
            return aspects;
        }

        public override void FromAspectDictionary(Dictionary<string, string> aspectDictionary)
        {
            base.FromAspectDictionary(aspectDictionary);
            cash = Convert.ToInt32(aspectDictionary["cash"]);
            pending = Convert.ToInt32(aspectDictionary["pending"]);
            // A transaction still open at save time is rolled back, so saved cash 80 with pending
            // 20 loads as 100.
            cash += pending;
            pending = 0;
            maxCash = Convert.ToInt32(aspectDictionary["max"]);
        }
    }
}
