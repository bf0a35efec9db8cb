using ZalneLia.Character;
using ZalneLia.Crafting;
using UnityEngine;
using UnityEngine.UI;

namespace ZalneLia.Game
{
    /// <summary>
    /// Shows the cash and the number of actors, and a notice when the funds run out.
    /// </summary>
    public class HUDController : MonoBehaviour
    {
        public Text cashText;
        public Text actorsText;
        public GameObject noFundsNotice;

        void OnEnable()
        {
            Finance.FundsChangedEvent += ShowCash;
            Finance.NoFundsEvent += ShowNoFunds;
            CastController.NumberOfActorsChanged += ShowActors;
        }

        void OnDisable()
        {
            Finance.FundsChangedEvent -= ShowCash;
            Finance.NoFundsEvent -= ShowNoFunds;
            CastController.NumberOfActorsChanged -= ShowActors;
        }

        // The events fire only on changes, and a save loaded in play sets the cash without them,
        // so the values are shown here each frame too.
        void Update()
        {
            ShowCash(Finance.Cash);
            if (Finance.Cash <= 0)
            {
                ShowNoFunds();
            }
            ShowActors(CastController.NumberOfActors);
        }

        void ShowCash(int cash)
        {
            cashText.text = "¥ " + cash;
            if (cash > 0)
            {
                noFundsNotice.SetActive(false);
            }
        }

        void ShowNoFunds()
        {
            noFundsNotice.SetActive(true);
        }

        void ShowActors(int numberOfActors)
        {
            actorsText.text = numberOfActors.ToString();
        }
    }
}
