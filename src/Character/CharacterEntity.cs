/*
 * Serves as the base for characters that walk between buildings with an AStarNavigator, tracking
 * the building they are in and the one they head for. PathToBuilding builds a route ending at the
 * target's inner entrance. The navigator's start and end callbacks then move the character out of
 * and into buildings and toggle rendering. Saving stores the buildings, any path in progress and
 * the inventory. Loading resumes navigation when a target exists.
 */
using System;
using System.Collections.Generic;
using ZalneLia.Buildings;
using ZalneLia.AStar;
using ZalneLia.Crafting;
using ZalneLia.SerialEssence;
using UnityEngine;

namespace ZalneLia.Character
{
	[RequireComponent(typeof(AStarNavigator))]
	public class CharacterEntity : Entity
	{
		/// <summary>
		/// Cached in Awake; RequireComponent guarantees the component exists on the same object.
		/// </summary>
		AStarNavigator _navigator;

		public Buildings.BuildingEntity insideBuilding;

		public Buildings.BuildingEntity targetBuilding;

		public Crafting.Inventory inventory = new Crafting.Inventory();

		void Awake()
		{
			_navigator = this.GetComponent<AStarNavigator>();
		}

		/// <summary>
		/// Inside a building the walk starts at its inner and then outer entrance; otherwise it
		/// starts at the current cell. The last element is the search origin.
		/// </summary>
		Vector2Int[] StartingWaypoints
		{
			get
			{
				if (this.insideBuilding != null)
				{ return new Vector2Int[]{insideBuilding.WorldInnerEntrance, insideBuilding.WorldOuterEntrance}; }
				else
				{ return new Vector2Int[]{AStarFinder.shared.grid.CellPosition(transform.position)}; }
			}
		}

		public void PathToBuilding(BuildingEntity buildingEntity)
		{
			this.targetBuilding = buildingEntity;

			Vector2Int[] pathPrepend = StartingWaypoints;
			Vector2Int origin = pathPrepend[pathPrepend.Length - 1];

			// The A* search only covers origin to the target's outer entrance. The callback wraps
			// the result, e.g. [inner A, outer A] + found path + [inner B].
			_navigator.RequestNavigation(origin, buildingEntity.WorldOuterEntrance, delegate(AStarPath path)
				{
				AStarPath appended = new AStarPath(pathPrepend) + path + new AStarPath(new Vector2Int[] {buildingEntity.WorldInnerEntrance});
				return appended;
				});

			// Callbacks are reassigned on every call, so only the latest target's handlers stay
			// attached.
			_navigator.callbackNavigationDidStart = delegate{ WillPathToBuilding();};
			_navigator.callbackNavigationDidEnd = delegate{ DidPathToBuilding();};
		}

		public virtual void WillPathToBuilding()
		{
			this.insideBuilding = null;
			EnableRender();
		}

		public virtual void DidPathToBuilding()
		{
			this.insideBuilding = this.targetBuilding;
			this.targetBuilding = null;
			DisableRender();
		}

		/// <summary>
		/// The Animator is optional, but a missing Renderer throws. Only the first renderer found
		/// is toggled.
		/// </summary>
		internal void EnableRender()
		{
			Animator animator = GetComponentInChildren<Animator>();
			if (animator != null)
			{ animator.enabled = true; }

			Renderer renderer = GetComponentInChildren<Renderer>();
			renderer.enabled = true;
		}

		internal void DisableRender()
		{
			Animator animator = GetComponentInChildren<Animator>();
			if (animator != null)
			{ animator.enabled = false; }

			Renderer renderer = GetComponentInChildren<Renderer>();
			renderer.enabled = false;
		}

		public override Dictionary<string, string> ToAspectDictionary()
		{
			Dictionary<string, string> dict = base.ToAspectDictionary();

			// Keys are written only for non-null values; loading checks ContainsKey for them.
			if (insideBuilding != null)
			{ dict["insideBuilding"] = insideBuilding.Identifier().ToString(); }

			if (targetBuilding != null)
			{ dict["targetBuilding"] = targetBuilding.Identifier().ToString(); }

			// The waypoint index is saved with the path so navigation can resume mid-route.
			if (_navigator.currentPath != null)
			{
				dict["currentPath"] = Serializer.SerializeObject(this._navigator.currentPath);
				dict["currentWaypointIndex"] = this._navigator.currentWaypointIndex.ToString();
			}

			dict["inventory"] = Serializer.SerializeObject(this.inventory);

			return dict;
		}

		public override void FromAspectDictionary(Dictionary<string, string> aspectDictionary)
		{
			base.FromAspectDictionary(aspectDictionary);

			// A restored inside building hides the character at once.
			if (aspectDictionary.ContainsKey("insideBuilding"))
			{
				this.insideBuilding = (BuildingEntity)Serializer.entityCache[new Guid(aspectDictionary["insideBuilding"])];
				if (insideBuilding != null)
				{ DisableRender();}
			}

			if (aspectDictionary.ContainsKey("targetBuilding"))
			{ this.targetBuilding = (BuildingEntity)Serializer.entityCache[new Guid(aspectDictionary["targetBuilding"])]; }

			// A saved path is used only when a target was also restored. Callbacks are rewired
			// because delegates are not stored.
			if (aspectDictionary.ContainsKey("currentPath") && targetBuilding != null)
			{
				this._navigator.currentPath = (AStarPath)Serializer.DeserializeObject(aspectDictionary["currentPath"]);
				this._navigator.currentWaypointIndex = Convert.ToInt32(aspectDictionary["currentWaypointIndex"]);
				this._navigator.ContinueNavigation();

				_navigator.callbackNavigationDidStart = delegate{ WillPathToBuilding();};
				_navigator.callbackNavigationDidEnd = delegate{ DidPathToBuilding();};
			}

			// The inventory key is read unconditionally; if it is absent, the Dictionary indexer
			// throws KeyNotFoundException.
			this.inventory = (Inventory)Serializer.DeserializeObject(aspectDictionary["inventory"]);
		}
	}
}
