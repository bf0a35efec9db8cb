/*
 * Deck of EntityCard entries, creatable through the Decks/Entity asset menu entry.
 */
using UnityEngine;

namespace ZalneLia.SerialEssence
{
    [CreateAssetMenu(fileName = "Deck", menuName = "Decks/Entity")]
    public class EntityDeck : Deck<EntityCard>
    {
    }
}
