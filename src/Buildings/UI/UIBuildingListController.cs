/*
 * Runs the build menu, which lists cards from the building deck. Cards whose requirements are met
 * get a click that buys and spawns the building. Other cards are greyed out. ConstructPrefab
 * charges through Finance, instantiates the prefab under the building controller and hands it the
 * cost for placement. Any screen tap hides the menu.
 */
using System;
using ZalneLia.Buildings;
using ZalneLia.Crafting;
using ZalneLia.Game;
using ZalneLia.SerialEssence;
using ZalneLia.UI;
using UnityEngine;
using UnityEngine.UI;

namespace ZalneLia.Buildings.UI
{
	public class UIBuildingListController : UIListController<BuildingCard>, IDataHandler<BuildingCard>
	{
		public BuildingDeck buildingDeck;

		/// <summary>
		/// Cards that are not playerBuildable map to null instead of being passed on.
		/// </summary>
		public BuildingCard Preprocess(BuildingCard card)
		{
			if (card.playerBuildable)
			{ return card; }
			else
			{ return null; }
		}

		public void Handle(BuildingCard card, GameObject cell)
		{
			UIBuildingListItem entry = cell.GetComponent<UIBuildingListItem>();
			if (entry == null)
			{ return; }

			entry.previewImage.sprite = card.icon;
			entry.locTitleText.LocalizationKey = card.title;
			entry.locTitleText.UpdateText();
			entry.locDescriptionText.LocalizationKey = card.description;
			entry.locDescriptionText.UpdateText();
			// The cost is copied onto the item so its Update can colour the price by current
			// funds.
			entry.priceText.text = string.Format("¥ {0}", card.cost);
			entry.cost = card.cost;

			Button button = entry.GetComponent<Button>();
			// Listeners are cleared before the requirement check, so a greyed-out entry ends with
			// no click action.
			button.onClick.RemoveAllListeners();
			if (card.RequirementsMet())
			{ button.onClick.AddListener(delegate { ConstructPrefab(card.prefab, card.cost);}); }
			else 
			{ entry.GreyOut(); }
		}


		protected override void Awake()
		{
			base.Awake();
			dataHandler = this;
			dataSource = this.buildingDeck;

			// Subscribing to a static event here is paired with removal in OnDestroy; otherwise
			// the event would keep calling a destroyed controller.
			TouchScreenController.OnTap += Hide;
		}

		void Hide(object sender, EventArgs e)
		{ HideView(true); }

		protected override void OnDestroy()
		{
			TouchScreenController.OnTap -= Hide;
			base.OnDestroy();
		}

		void ConstructPrefab(GameObject buildingPrefab, int cost)
		{
			// A null prefab or a refused transaction does nothing, and the menu stays open.
			if (buildingPrefab != null && Finance.StartTransaction(cost))
			{
				// Spawned at the world origin under the building controller. StartPlacement then
				// receives the paid cost, and the path cache is invalidated afterwards.
				GameObject obj = GameObject.Instantiate(buildingPrefab, Vector3.zero, Quaternion.identity, BuildingController.SharedTransform());
				BuildingEntity building = obj.GetComponent<BuildingEntity>();
				if (building != null)
				{
					building.StartPlacement(cost);
				}

				HideView(true);
				AStar.AStarFinder.InvalidateCache();
			}
		}
	}
}
