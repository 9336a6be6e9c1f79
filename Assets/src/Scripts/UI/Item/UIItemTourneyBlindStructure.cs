/*
 * Shows one row of a tourney blind structure: level, small and big blind, ante and level duration.
 * A null item blanks all four texts instead of leaving old values behind.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Util;
using Norsatix.Services.Protocol;

namespace Assets.Scripts.UI.Item
{
    public class UIItemTourneyBlindStructure : MonoBehaviour
    {
        public Text LevelText;
        public Text BlindText;
        public Text AnteText;
        public Text MinuteText;

        public void SetData(TourneyBlindStructureItem data)
        {
            if (data == null)
            {
                ClearView();
                return;
            }

            UpdateView(data);
        }

        private void ClearView()
        {
            LevelText.text = string.Empty;
            BlindText.text = string.Empty;
            AnteText.text = string.Empty;
            MinuteText.text = string.Empty;
        }

        public void UpdateView(TourneyBlindStructureItem data)
        {
            LevelText.text = data.Level.ToString();
            // Each blind is formatted separately with the virtual-currency formatter and joined as
            // small/big.
            BlindText.text = string.Format("{0}/{1}", StringTableHelper.VirtualCurrencyFormatString(data.SmallBlind, CurrencyFormat.Contraction), StringTableHelper.VirtualCurrencyFormatString(data.BigBlind, CurrencyFormat.Contraction));
            AnteText.text = StringTableHelper.VirtualCurrencyFormatString(data.Ante, CurrencyFormat.Contraction);
            // Uses the Minutes component of the duration TimeSpan.
            MinuteText.text = data.Duration.Minutes.ToString();
        }
    }
}
