/*
 * Defines the character card types. CharacterCard adds an icon and the shouldCount flag read when
 * spawning. CharacterDeck is a creatable asset. CharacterBank returns a card by deck and card name
 * through IEntityBank.
 */
using System;
using ZalneLia.SerialEssence;
using UnityEngine;

namespace ZalneLia.Character
{
  [Serializable]
	public class CharacterCard : EntityCard
	{
		public Sprite icon;
    public bool shouldCount = true;
	}

	[CreateAssetMenu(fileName = "Deck", menuName = "Decks/Character")]
	public class CharacterDeck : Deck<CharacterCard>
	{
	}

	public class CharacterBank : CardBank<CharacterCard, CharacterDeck, CharacterBank>, IEntityBank
	{
		public EntityCard GetEntityCard(string deck, string card)
		{
			return this[deck, card];
		}
	}
}
