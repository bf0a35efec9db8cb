/*
 * Cards grouped into decks, which are ScriptableObject assets, and banks that find a card by deck
 * name and card title. Each bank type closes CardBank over itself, and statics in a generic type
 * are kept per closed type, so each bank type has its own Shared. Lookups scan linearly and throw
 * UnknownCardException when a deck or card is missing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZalneLia.SerialEssence
{
    [Serializable]
    public class Card
    {
        public string title;
    }

    /// <summary>
    /// An asset of cards; banks find a deck by its asset name.
    /// </summary>
    public class Deck<T> : ScriptableObject, IDataSource<T> where T : Card
    {
        public T[] cards;

        public IEnumerable<T> EnumerableData()
        {
            // Yields the cards lazily, in array order.
            foreach (T card in cards)
            {
                yield return card;
            }
        }
    }

    public abstract class BaseCardBank : MonoBehaviour
    {
    }

    /// <summary>
    /// Shared is set in Awake and stays null while no bank of this kind has woken.
    /// </summary>
    public class CardBank<TCard, TDeck, TBank> : BaseCardBank
        where TCard : Card
        where TDeck : Deck<TCard>
        where TBank : CardBank<TCard, TDeck, TBank>
    {
        public static TBank Shared;

        public TDeck[] decks;

        void Awake()
        {
            // When several banks of one type wake, the last one to wake is Shared.
            Shared = (TBank)this;
        }

        TDeck Deck(string deck)
        {
            foreach (TDeck candidate in decks)
            {
                // Matches the asset name exactly; the first deck with that name wins.
                if (candidate.name == deck)
                {
                    return candidate;
                }
            }

            throw new UnknownCardException($"unknown deck {deck}");
        }

        public TCard this[string deck, string card]
        {
            get
            {
                foreach (TCard candidate in Deck(deck).cards)
                {
                    if (candidate.title == card)
                    {
                        return candidate;
                    }
                }

                throw new UnknownCardException($"unknown card {card} in deck {deck}");
            }
        }

        public List<TCard> CardsInDeck(string deck)
        {
            // A new list, so changing it leaves the deck's array alone; the card objects in it are
            // the same ones.
            return new List<TCard>(Deck(deck).cards);
        }
    }
}
