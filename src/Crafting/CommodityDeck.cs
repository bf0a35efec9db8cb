/*
 * Asset type for a deck of commodity cards, created from the Decks/Commodity menu.
 */
using UnityEngine;
using ZalneLia.SerialEssence;

namespace ZalneLia.Crafting
{
    [CreateAssetMenu(fileName = "Deck", menuName = "Decks/Commodity")]
    public class CommodityDeck : Deck<CommodityCard>
    {
    }
}
