/*
 * Holds the single scene instance that parents spawned characters, plus a static actor count.
 * Every write to the count raises NumberOfActorsChanged. Awake keeps the first instance and
 * destroys the game objects of later ones. Shared throws while no instance is registered.
 * SpawnCharacter instantiates a card's prefab at `spawnLocation`, converted through the A* grid.
 * The count is saved and loaded through the aspect dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using ZalneLia.Buildings;
using ZalneLia.AStar;
using ZalneLia.SerialEssence;

using UnityEngine;

namespace ZalneLia.Character
{
	public delegate void ActorsChangedEventHandler(int numberOfActors);

	public class CastController : Eidolon, IDataSource<Actor>
	{
		private static readonly object SyncRoot = new System.Object();
		private static volatile CastController _shared;
		public static CastController Shared
		{
			get {
				if (_shared == null)
				{ throw new NullReferenceException("Building controller not present in scene"); }

				return _shared;
			}
		}
		private static int _numberOfActors = 0;
		public static event ActorsChangedEventHandler NumberOfActorsChanged;

		public Vector2Int spawnLocation;

    /// <summary>
    /// The event fires even when the value is unchanged, and handlers receive the new total.
    /// </summary>
    public static int NumberOfActors
    {
      get { return _numberOfActors; }
      set
        {
        _numberOfActors = value;
        if (NumberOfActorsChanged != null)
        {  NumberOfActorsChanged(_numberOfActors); }
      }
    }

    /// <summary>
    /// The lock keeps the check and assignment of _shared together; a duplicate destroys its whole
    /// GameObject.
    /// </summary>
    void Awake()
		{
			lock (SyncRoot)
			{
				if (_shared != null)
				{ Destroy(this.gameObject); }
				else
				{ _shared = this; }
			}
		}

		/// <summary>
		/// Replaces the running total with the number of Actor components under this object, which
		/// can differ from SpawnCharacter's tally because that counts only cards with shouldCount.
		/// </summary>
		void OnEnable()
		{
			NumberOfActors = this.GetComponentsInChildren<Actor>().Length;
		}

		public static Transform SharedTransform()
		{ return CastController.Shared.transform; }

		/// <summary>
		/// A registered instance is needed, because both the spawn position and the parent come
		/// from it.
		/// </summary>
		public static GameObject SpawnCharacter(CharacterCard card)
		{
			if (card.shouldCount)
			{ NumberOfActors++; }

			return GameObject.Instantiate<GameObject>(card.prefab, AStarFinder.shared.grid.GlobalPosition(_shared.spawnLocation), Quaternion.identity, CastController.SharedTransform());
		}

		/// <summary>
		/// Children are gathered once when enumeration starts, so actors added later are not
		/// included.
		/// </summary>
		public IEnumerable<Actor> EnumerableData()
		{
			var actors = GetComponentsInChildren<Actor>();

			foreach(var actor in actors)
			{ yield return actor; }
		}

		public override Dictionary<string, string> ToAspectDictionary()
		{
			Dictionary<string, string> dict = base.ToAspectDictionary();
			dict["NumberOfActors"] = NumberOfActors.ToString();

			return dict;
		}

		public override void FromAspectDictionary(Dictionary<string, string> aspectDictionary)
		{
			base.FromAspectDictionary(aspectDictionary);
			// Loading writes through the property, so listeners are notified of the restored
			// count.
			NumberOfActors = Convert.ToInt32(aspectDictionary["NumberOfActors"]);
		}
	}
}
