/*
 * Stores the pool of generated hire candidates. Personnel is a serializable record of an id, a
 * card title, a given name and a level. PersonnelFiles publishes itself in Awake and builds random
 * candidates from a names text asset and the personnel deck. It removes candidates by Guid,
 * enumerates them, and saves the list through the aspect dictionary. GetCard resolves through
 * PersonnelFiles.shared, so that must be set first.
 */
using System;
using System.Collections.Generic;
using ZalneLia.SerialEssence;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ZalneLia.Character
{
	[Serializable]
	public class Personnel
	{
		public Guid identifier;
		public string cardName;
		public string givenName;
		public int level;

		public Personnel(Guid identifier, string cardName, string givenName, int level)
		{
			this.identifier = identifier;
			this.cardName = cardName;
			this.givenName = givenName;
			this.level = level;
		}

		/// <summary>
		/// A linear search returns the first card whose title equals cardName, or null when none
		/// matches.
		/// </summary>
		public CharacterCard GetCard()
		{
			var cards = PersonnelFiles.shared.personnelDeck.cards;
			foreach (var card in cards)
			{
				if (card.title == cardName)
				{ return card; }
			}
			return null;
		}
	}

	public class PersonnelFiles : Eidolon, IDataSource<Personnel>
	{
		public static PersonnelFiles shared;
		public TextAsset firstNames;
		public CharacterDeck personnelDeck;

		List<Personnel> _personnel = new List<Personnel>();

		void Awake()
		{
			shared = this;
		}

		/// <summary>
		/// Replaces the whole list. The null separator splits names on whitespace, and empty
		/// entries are dropped. Levels fall in 0..19 because Next's upper bound is exclusive. An
		/// empty name list or deck makes Next(0,0) return 0, and indexing then throws
		/// IndexOutOfRangeException.
		/// </summary>
		public void NewPersonnel(int number)
		{
			this._personnel = new List<Personnel>();

			string raw = firstNames.text;
			var names = raw.Split((string[])null, StringSplitOptions.RemoveEmptyEntries);

			var cards = personnelDeck.cards;

			int nameCount = names.Length;

			System.Random rand = new System.Random();

			for (int i = 0; i < number; i++)
			{
				int nameIndex = rand.Next(0, nameCount);
				int cardIndex = rand.Next(0, cards.Length);
				int level = rand.Next(0, 20);
				this._personnel.Add(new Personnel(System.Guid.NewGuid(), cards[cardIndex].title, names[nameIndex], level));
			}
		}

		/// <summary>
		/// Removes only the first entry with that Guid; an unknown Guid leaves the list unchanged.
		/// </summary>
		public void RemoveFromFile(Guid guid)
		{
			for (int i = 0; i < _personnel.Count; i++)
			{
				if (_personnel[i].identifier == guid)
				{
					_personnel.RemoveAt(i);
					return;
				}
			}
		}

		public IEnumerable<Personnel> EnumerableData()
		{
			foreach (var person in this._personnel)
			{ yield return person; }
		}

		public override Dictionary<string, string> ToAspectDictionary()
		{
			Dictionary<string, string> dict = base.ToAspectDictionary();
			dict["personnel"] = Serializer.SerializeObject(this._personnel);

			return dict;
		}

		public override void FromAspectDictionary(Dictionary<string, string> aspectDictionary)
		{
			base.FromAspectDictionary(aspectDictionary);

			// The stored list replaces the current one outright.
			this._personnel = (List<Personnel>)Serializer.DeserializeObject(aspectDictionary["personnel"]);
		}
	}
}
