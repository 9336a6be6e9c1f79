using Assets.Scripts.ManageObject;
using Assets.Scripts.Util;
using UniRx;
using UnityEngine;

namespace Assets.Scripts.UI.Popup
{
    /// <summary>
    /// Shows the hero's available chips (the balance not sitting on a table) while active.
    /// </summary>
    public class AvailableBalanceComponent : MonoBehaviour
    {
        public TextExtension BalanceText;

        private void Start()
        {
            ManageObjectFacade.HeroModel.Balance.Subscribe(balance =>
            {
                BalanceText.text = StringTableHelper.CurrencyFormatString(balance, CurrencyFormat.All);
            }).AddTo(gameObject);
        }
    }
}
