/*
 * Card holding a commodity's icon and its unit price for buying and selling.
 */
using System;
using UnityEngine;
using ZalneLia.SerialEssence;

namespace ZalneLia.Crafting
{
    [Serializable]
    public class CommodityCard : Card
    {
        public Sprite icon;
        public int value;
    }
}
