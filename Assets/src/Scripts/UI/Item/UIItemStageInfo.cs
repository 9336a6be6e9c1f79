/*
 * Shows one blind-structure level with its chip amount. The selected row turns the text and icons
 * white, and other rows use fixed greys, with the icons darker than the text.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Util;

namespace Assets.Scripts.UI.Item
{
    public class UIItemStageInfo : MonoBehaviour
    {
        public TextExtension LevelText;
        public TextExtension ChipText;
        public Image ChipIcon;
        public Image UpIcon;
        public Image LevelSelected;

        public void SetSelected(bool isSelected, int level, long chipValue)
        {
            LevelSelected.gameObject.SetActive(isSelected);
            if (isSelected)
            {
                var upIcon = UpIcon;
                LevelText.color = ChipText.color = ChipIcon.color = upIcon.color = Color.white;
            }
            else
            {
                LevelText.color = new Color(0.5411765f, 0.5411765f, 0.5411765f);
                ChipIcon.color = UpIcon.color = new Color(0.2666667f, 0.2666667f, 0.2666667f);
                ChipText.color = new Color(0.5058824f, 0.5058824f, 0.5058824f);
            }
            // The texts are rewritten on every call whatever the selection, so one call fully sets
            // up the row.
            ChipText.text = StringTableHelper.CurrencyFormatString(chipValue, CurrencyFormat.Contraction);
            LevelText.text = string.Format("{0} {1}", StringTableHelper.FromStringTable("TourneyBlindStructureLv"), level);
        }
    }
}
