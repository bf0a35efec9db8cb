/*
 * An Eidolon that also records the deck and card it was built from, so the loader instantiates a
 * fresh copy of that card's prefab instead of looking for the object in the scene.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ZalneLia.SerialEssence
{
    public abstract class Entity : Eidolon
    {
        [HideInInspector] public string cardName;
        [HideInInspector] public string cardDeck;

        private EntityCard _entityCard;

        public EntityCard EntityCard
        {
            get
            {
                // Resolved lazily through the shared bank and then cached; while either name is
                // empty it returns null without caching.
                if (_entityCard == null)
                {
                    if (string.IsNullOrEmpty(cardName) || string.IsNullOrEmpty(cardDeck))
                    {
                        return null;
                    }
                    _entityCard = CardBank<EntityCard, EntityDeck, EntityBank>.Shared[cardDeck, cardName];
                }
                return _entityCard;
            }
        }

        public override Dictionary<string, string> ToAspectDictionary()
        {
            var dictionary = base.ToAspectDictionary();
            dictionary["card"] = cardName;
            dictionary["deck"] = cardDeck;
            return dictionary;
        }
    }
}
