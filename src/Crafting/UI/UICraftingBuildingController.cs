/*
 * Panel for a selected crafting building, reached through the static shared reference set in
 * Awake. ShowView points the input, output and worker lists at the building and shows them without
 * animation. It sets the title from the building's card name, through localization when that
 * component is present, and rebinds the sell button. HideView hides the three lists before the
 * panel itself, and as a data source the panel yields the building's workers.
 */
using System.Collections;
using System.Collections.Generic;
using ZalneLia.Character;
using ZalneLia.Character.UI;
using ZalneLia.Localization;
using ZalneLia.UI;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ZalneLia.Crafting.UI
{
    public class UICraftingBuildingController : UIController, IDataSource<Actor>
    {
        public static volatile UICraftingBuildingController shared;
        public RecipeItemList inputItemList;
        public RecipeItemList outputItemList;
        public Text titleText;
        public Button sellButton;
        public UIActorList actorList;

        private CraftingBuilding _craftingBuilding;

        protected override void Awake()
        {
            base.Awake();

            shared = this;
        }

        public void ShowView(bool animated, CraftingBuilding craftingBuilding)
        {
            // The building is stored so that the sell button and EnumerableData act on the
            // building shown last.
            _craftingBuilding = craftingBuilding;

            LocalizationText locText = titleText.GetComponent<LocalizationText>();
            if (locText != null)
            {
                locText.LocalizationKey = craftingBuilding.cardName;
                locText.UpdateText();
            }
            else
            {
                titleText.text = craftingBuilding.cardName;
            }

            // The lists are assigned the building before their ShowView calls.
            inputItemList.craftingBuilding = craftingBuilding;
            outputItemList.craftingBuilding = craftingBuilding;
            actorList.buildingEntity = craftingBuilding;

            inputItemList.ShowView(false);
            outputItemList.ShowView(false);
            actorList.ShowView(false);

            // Clearing the listeners first leaves only one, so reopening the panel for another
            // building does not also sell buildings shown earlier.
            sellButton.onClick.RemoveAllListeners();
            sellButton.onClick.AddListener(() =>
            {
                // The panel hides before the sale is carried out.
                HideView(true);
                _craftingBuilding.SellBuilding();
            });

            base.ShowView(animated);
        }

        public override void HideView(bool animated)
        {
            inputItemList.HideView(false);
            outputItemList.HideView(false);
            actorList.HideView(false);

            base.HideView(animated);
        }

        public IEnumerable<Actor> EnumerableData()
        {
            foreach (Actor actor in _craftingBuilding.workers)
            {
                yield return actor;
            }
        }
    }
}
