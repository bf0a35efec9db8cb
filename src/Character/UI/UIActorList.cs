/*
 * Lists the slot indices 0..workers.Length-1 of buildingEntity, acting as its own data source and
 * handler. Each cell's icon is bound to the building and slot, and the progress bar is enabled for
 * crafting buildings. buildingEntity must be set before the list is shown.
 */
using System.Collections;
using System.Collections.Generic;
using ZalneLia.Buildings;
using ZalneLia.Character;
using ZalneLia.Crafting;
using ZalneLia.SerialEssence;
using ZalneLia.UI;
using UnityEngine;
using UnityEngine.UI;

namespace ZalneLia.Character.UI
{
	public class UIActorList : UIListController<int>, IDataHandler<int>, IDataSource<int>
	{
		public BuildingEntity buildingEntity;

		protected override void Awake()
		{
			base.Awake();
			this.dataHandler = this;
			this.dataSource = this;
		}

		public int Preprocess(int data)
		{ return data; }

		public void Handle(int slot, GameObject go)
		{
			var icon = go.GetComponent<UIActorIcon>();
			icon.buildingEntity = buildingEntity;
			icon.slot = slot;

			// For non-crafting buildings the TP bar is left as it is and craftingBuilding stays
			// unset.
			var crafter = buildingEntity as CraftingBuilding;
			if (crafter != null)
			{
				icon.TP.enabled = true;
				icon.craftingBuilding = crafter;
			}
		}

		public IEnumerable<int> EnumerableData()
		{
			for (int i = 0; i < buildingEntity.workers.Length; i++)
			{ yield return i;}
		}
	}
}
