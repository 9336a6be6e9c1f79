using Assets.Scripts.PrefabsSource;
using Assets.Scripts.Util;
using Weltador.Common;
using UnityEngine;

namespace Assets.TableData
{
    /// <summary>
    /// Amount label of one pot slot on the table.
    /// </summary>
    public class TablePot : MonoBehaviour
    {
        public TextExtension AmountText;

        /// <summary>
        /// An amount of 0 or less hides the label. Private and tourney tables play with virtual
        /// chips.
        /// </summary>
        public void SetAmountText(long amount, TableInformationType tableInformationType)
        {
            AmountText.gameObject.SetActive(amount > 0);
            if (amount <= 0)
                return;

            var isVirtualChip = tableInformationType == TableInformationType.Private || tableInformationType == TableInformationType.Tourney;
            AmountText.text = isVirtualChip
                ? StringTableHelper.VirtualCurrencyFormatString(amount, CurrencyFormat.Contraction)
                : StringTableHelper.CurrencyFormatString(amount, CurrencyFormat.Contraction);
        }
    }
}
