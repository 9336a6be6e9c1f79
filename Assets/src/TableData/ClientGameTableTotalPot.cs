/*
 * Shows the table's total pot as a contracted currency string and hides itself when there is no
 * pot.
 */
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.Util;
using UnityEngine;

namespace Assets.TableData
{
    public class ClientGameTableTotalPot : MonoBehaviour
    {
        public TextExtension LabelStack;

        /// <summary>
        /// 금액설정
        /// </summary>
        public void SetStack(long totalPot, bool isVitualChip)
        {
            // A zero or negative pot hides the object; otherwise virtual chips and real currency
            // use their own formatters.
            if (totalPot <= 0)
            {
                gameObject.SetActive(false);
                return;
            }

            gameObject.SetActive(true);

            LabelStack.text = isVitualChip
                ? StringTableHelper.VirtualCurrencyFormatString(totalPot, CurrencyFormat.Contraction)
                : StringTableHelper.CurrencyFormatString(totalPot, CurrencyFormat.Contraction);
        }


        public void SetColor(Color color)
        {
            LabelStack.color = color;
        }
    }
}
