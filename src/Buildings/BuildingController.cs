/*
 * The one parent of all buildings, reachable through Shared once its Awake has run. The static
 * queries look through its children for buildings whose placement is Built. Each returns the first
 * match in hierarchy order, or null when none matches.
 */
using System;
using System.Linq;
using ZalneLia.Character;
using ZalneLia.Crafting;
using UnityEngine;

namespace ZalneLia.Buildings
{
	/// <summary>
	/// Parent of every building; the queries look at its built child buildings only.
	/// </summary>
	public class BuildingController : MonoBehaviour
	{
		private static BuildingController _shared;
		public static BuildingController Shared
		{
			get {
				if (_shared == null)
				{ throw new NullReferenceException("Building controller not present in scene"); }

				return _shared;
			}
		}

		void Awake()
		{ _shared = this; }

		public static Transform SharedTransform()
		{ return Shared.transform; }

		static T[] Built<T>() where T : BuildingEntity
		{ return Shared.GetComponentsInChildren<T>().Where(building => building.placement == Placement.Built).ToArray(); }

		/// <summary>
		/// A slot is vacant when it is null; a building with no slots never has a vacancy.
		/// </summary>
		static bool HasVacancy(BuildingEntity building)
		{ return building.workers.Any(worker => worker == null); }

		public static CraftingBuilding BuildingWithCommodity(string title, int amount)
		{
			// The commodity entry must exist and hold at least amount; amount 0 matches any
			// building that holds an entry for title.
			return Built<CraftingBuilding>().FirstOrDefault(building =>
					building.inventory[title] != null && building.inventory[title].count >= amount);
		}

		public static RestBuilding BuildingWithStat(StatTypes stat)
		{ return Built<RestBuilding>().FirstOrDefault(building => building.regenStat == stat && HasVacancy(building)); }

		public static CraftingBuilding CraftingBuildingWithVacancy()
		{ return Built<CraftingBuilding>().FirstOrDefault(HasVacancy); }
	}
}
