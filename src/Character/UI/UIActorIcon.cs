/*
 * Shows one worker slot of a building: an icon and stamina and happyness bars, plus crafting
 * progress when craftingBuilding is set. Update compares the slot's actor with the cached one. An
 * empty slot hides the icon and bars, a new actor loads its icon from CharacterBank, and the same
 * actor resizes the bars.
 */
using UnityEngine;
using UnityEngine.UI;

using ZalneLia.Buildings;
using ZalneLia.Character;
using ZalneLia.SerialEssence;
using ZalneLia.Crafting;

namespace ZalneLia.Character.UI
{
	public class UIActorIcon : MonoBehaviour
	{
		public int slot;
		public Image icon;
		public BuildingEntity buildingEntity;
		public CraftingBuilding craftingBuilding;
		public Image HP;
		public Image MP;
		public Image TP;
		Actor _actor;

		void Update()
		{
			var actor = buildingEntity.workers[slot];
			if (actor == null)
			{
				this._actor = null;

				this.icon.enabled = false;
				this.HP.enabled = false;
				this.MP.enabled = false;
			}
			else if (actor != this._actor)
			{
				this._actor = actor;

				this.icon.enabled = true;
				icon.sprite = CharacterBank.Shared[actor.cardDeck, actor.cardName].icon;
				this.HP.enabled = true;
				this.MP.enabled = true;
			}
			else
			{
				// Integer math maps current to a 0..32 width, e.g. 50 of 100 gives 16. Bars resize
				// only on frames after the actor was first seen.
				HP.rectTransform.sizeDelta = new Vector2(actor.stamina.current * 32/actor.stamina.Max, 5);
				MP.rectTransform.sizeDelta = new Vector2(actor.happyness.current * 32/actor.happyness.Max, 5);
			}

			if (craftingBuilding != null)
			{
				var recipeProc = craftingBuilding.processes[slot];
				float total = craftingBuilding.recipe.requiredTicks;
				float current = recipeProc.remainingTicks;
				// The fraction is the share of ticks remaining, and 0 remaining counts as 1.
				// Lerp(44,0,fraction) then gives width 0 at 0 or full remaining; requiredTicks 10
				// with 4 remaining gives 0.4, i.e. 26.4.
				float fraction = recipeProc.remainingTicks == 0 ? 1 : current / total;
				TP.rectTransform.sizeDelta = new Vector2(Mathf.Lerp(44, 0, fraction), 10);
			}
		}
	}
}
