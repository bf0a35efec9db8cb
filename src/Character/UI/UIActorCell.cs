/*
 * Shows one actor's row, refreshing the name, level, wage and location key each frame, with
 * "Walking" when outside a building. Fire disables the button, shows the overlay and calls
 * Actor.Fire, which destroys the actor.
 */
using ZalneLia.Character;
using UnityEngine;
using UnityEngine.UI;

namespace ZalneLia.Character.UI
{
	public class UIActorCell : MonoBehaviour
	{
		public Image icon;
		public Text nameText;
		public Text locationText;
		public ZalneLia.Localization.LocalizationText LocLocationText;
    public Button button;
    public GameObject fireOverlay;
		public Actor actor;

    void Update()
    {
      if (actor == null)
      { return; }
			
			nameText.text = string.Format("{0} (lv{1},${2})", actor.givenName, actor.experience.Level, actor.Wage);
			LocLocationText.LocalizationKey = actor.insideBuilding != null ? actor.insideBuilding.cardName : "Walking";
			LocLocationText.UpdateText();
    }

		public void Fire()
		{
			button.enabled = false;
			fireOverlay.SetActive(true);
			actor.Fire();
		}
	}
}
