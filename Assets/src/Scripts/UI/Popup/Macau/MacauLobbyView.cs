/*
 * Writes a buy-in range and a blind pair from a MacauLobbyViewModel into two Text fields as
 * contracted currency strings. Null data leaves both fields unchanged, and a missing Text
 * component leaves only its own field unchanged.
 */
using Assets.Scripts.Util;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Popup.Macau
{
    public class MacauLobbyViewModel
    {
        public long SmallBlind;
        public long BigBlind;

        /// <summary>
        /// GameLevel and TargetGameType are not read by SetData.
        /// </summary>
        public long GameLevel;

        public long MinBuyIn;
        public long MaxBuyIn;

        public Weltador.Common.GameType TargetGameType;
    }

    public class MacauLobbyView : MonoBehaviour
    {
        public Text BlindText;
        public Text BuyInText;

        public void SetData(MacauLobbyViewModel data)
        {
            if (data != null)
            {
                if (BuyInText != null)
                {
                    // A MaxBuyIn of -1 shows the "LabelMax" string-table entry in place of an
                    // amount; the minimum is always formatted as currency.
                    BuyInText.text = string.Format("{0} ~ {1}",
                        StringTableHelper.CurrencyFormatString(data.MinBuyIn, CurrencyFormat.Contraction),
                        data.MaxBuyIn.Equals(-1)
                        ? StringTableHelper.FromStringTable("LabelMax")
                        : StringTableHelper.CurrencyFormatString(data.MaxBuyIn, CurrencyFormat.Contraction));
                }

                if (BlindText != null)
                {
                    // BigBlind uses the same -1 rule; SmallBlind is always shown as an amount.
                    BlindText.text = string.Format("{0} / {1}",
                        StringTableHelper.CurrencyFormatString(data.SmallBlind, CurrencyFormat.Contraction),
                        data.BigBlind.Equals(-1)
                        ? StringTableHelper.FromStringTable("LabelMax")
                        : StringTableHelper.CurrencyFormatString(data.BigBlind, CurrencyFormat.Contraction));
                }
            }
        }
    }
}
