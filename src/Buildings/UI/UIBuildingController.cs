/*
 * Shows a panel for one selected building: its title, its worker slots through the actor list, and
 * a sell button. Awake publishes the instance through the static `shared` field. ShowView stores
 * the building, which EnumerableData reads later, so ShowView must run before enumeration.
 */
using System.Collections;
using System.Collections.Generic;
using ZalneLia.Buildings;
using ZalneLia.Character;
using ZalneLia.Crafting;
using ZalneLia.Game;
using ZalneLia.SerialEssence;
using ZalneLia.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ZalneLia.Buildings.UI
{
  public class UIBuildingController : UIController, IDataSource<Actor>
  {
    public static volatile UIBuildingController shared;

		public Text titleText;
    public Button sellButton;
    public ZalneLia.Character.UI.UIActorList actorList;

    BuildingEntity _building;

		protected override void Awake()
		{
			base.Awake();
			shared = this;
		}

		public void ShowView(bool animated, BuildingEntity building)
		{
			_building = building;

			// A LocalizationText on the title takes cardName as a key; without one, cardName is
			// shown as raw text.
			var locText = titleText.GetComponent<ZalneLia.Localization.LocalizationText>();
			if (locText != null)
			{
				locText.LocalizationKey = building.cardName;
				locText.UpdateText();
			}
			else
			{ titleText.text = building.cardName; }
			actorList.buildingEntity = building;
			actorList.ShowView(false);

			// Clearing earlier listeners keeps repeated ShowView calls from stacking sell
			// handlers. The panel hides before the building is sold.
			sellButton.onClick.RemoveAllListeners();
			sellButton.onClick.AddListener(delegate {
					HideView(true);
					_building.SellBuilding();
					});
			base.ShowView(animated);
		}

		public override void HideView(bool animated)
		{
			// The actor list is hidden without animation before the panel itself hides.
			actorList.HideView(false);
			base.HideView(animated);
		}

		public IEnumerable<Actor> EnumerableData()
		{
			foreach (Actor actor in _building.workers)
			{ yield return actor; }
		}
  }
}
