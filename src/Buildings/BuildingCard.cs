using System;
using ZalneLia.Character;
using ZalneLia.SerialEssence;
using UnityEngine;

namespace ZalneLia.Buildings
{
	[Serializable]
	public class BuildingCard : EntityCard
	{
		public Sprite icon;
		public string description;
		public int cost;
		public bool playerBuildable = true;
		/// <summary>
		/// The card can be built once the town counts at least this many actors.
		/// </summary>
		public int requiredActors;

		public bool RequirementsMet()
		{ return CastController.NumberOfActors >= requiredActors; }
	}

	[CreateAssetMenu(fileName = "Deck", menuName = "Decks/Building")]
	public class BuildingDeck : Deck<BuildingCard>
	{
	}
}
