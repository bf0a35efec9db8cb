/*
 * Commodity card bank whose lookups come from the generic CardBank base.
 */
using UnityEngine;
using ZalneLia.SerialEssence;

namespace ZalneLia.Crafting
{
    public class CommodityBank : CardBank<CommodityCard, CommodityDeck, CommodityBank>
    {

    }
}
