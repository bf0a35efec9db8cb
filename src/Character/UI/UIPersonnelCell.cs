/*
 * Shows a hire-candidate row. Hire only disables the button and shows the hired overlay.
 */
using ZalneLia.UI;
using UnityEngine;
using UnityEngine.UI;

namespace ZalneLia.Character.UI
{
	public class UIPersonnelCell : MonoBehaviour
  {
    public Image icon;
    public Text nameText;
    public Button button;
    public GameObject hiredOverlay;

    public void Hire()
    {
      button.enabled = false;
      hiredOverlay.SetActive(true);
    }
  }
}
