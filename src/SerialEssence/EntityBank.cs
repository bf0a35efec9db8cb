/*
 * Exposes the generic bank's deck-and-card indexer through IEntityBank, so Serializer can query
 * banks without knowing their generic types.
 */
using UnityEngine;

namespace ZalneLia.SerialEssence
{
    public interface IEntityBank
    {
        EntityCard GetEntityCard(string deck, string card);
    }

    public class EntityBank : CardBank<EntityCard, EntityDeck, EntityBank>, IEntityBank
    {
        public EntityCard GetEntityCard(string deck, string card)
        {
            return this[deck, card];
        }
    }
}
