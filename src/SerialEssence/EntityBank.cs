using UnityEngine;

namespace ZalneLia.SerialEssence
{
    public class EntityBank : CardBank<EntityCard, EntityDeck, EntityBank>, IEntityBank
    {
        public EntityCard GetEntityCard(string deck, string card)
        {
            return this[deck, card];
        }
    }
}
