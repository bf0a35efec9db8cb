/*
 * Represents one entry of the build menu. Every frame it colours the price with the theme's accept
 * or reject colour, depending on whether Finance can cover `cost`. GreyOut activates an overlay
 * object that nothing in this class turns off again.
 */
using ZalneLia.Crafting;
using ZalneLia.Game;
using ZalneLia.SerialEssence;
using ZalneLia.UI;
using UnityEngine;
using UnityEngine.UI;

namespace ZalneLia.Buildings.UI
{
	public class UIBuildingListItem : MonoBehaviour
	{
		public int cost;
		public Text titleText;
		public ZalneLia.Localization.LocalizationText locTitleText;
		public Image previewImage;
		public Text descriptionText;
		public ZalneLia.Localization.LocalizationText locDescriptionText;
		public Text priceText;
		public GameObject greyout;

		void Update()
		{
			if (Finance.FundsAvailable(cost))
			{ priceText.color = ZalneLia.UI.Theme.Shared.acceptColor; }
			else
			{ priceText.color = ZalneLia.UI.Theme.Shared.rejectColor; }
		}

		public void GreyOut()
		{ this.greyout.SetActive(true); }
	}
}
