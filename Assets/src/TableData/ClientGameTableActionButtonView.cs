/*
 * Holds the table's action bar controls, grouped into community, betting, reserve and sub-action
 * sets. On Awake it fills the button labels from the string table, which picks different show-card
 * text on PC, and shows the betting and sub-action groups while hiding the reserve toggles. The
 * helpers write label and amount text by looking up children named "ActionText" and "AmountText".
 */
using UnityEngine;
using Assets.Scripts.Common;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.Util;
using UnityEngine.UI;

namespace Assets.TableData
{
    public class ClientGameTableActionButtonView : MonoBehaviour
    {
        [Header("[ Community ]")]
        public GameObject Communitys;
        
        public Button Emoji;
        public Image ShoutOut;
        public Button Chatting;

        [Header("[ Action ]")]
        public GameObject Actions;

        public Button Fold;
        public Button Call;
        public Button Check;
        public Button Raise;
        public Button AllIn;

        public Assets.Scripts.UI.Popup.GameTable.RaiseBar RaiseBar;
        public GameObject BG;

        [Header("[ Reserve Action ]")]
        public GameObject ReserveActionToggles;
        public Toggle ReserveFoldToggle;
        public Toggle ReserveCheckToggle;

        [Header("[ Sub Action ]")]
        public GameObject SubActions;

        public Button DealMeIn;
        public Toggle WaitForBigBlindToggle;
        public Button ShowMuckButton;
        public Button DumpTableInvite;

        void Awake ()
        {
            SetText();

            Actions.SetActive(true);
            ReserveActionToggles.SetActive(false);
            SubActions.SetActive(true);
        }

        private void SetText()
        {
            ActionText(Check, StringTableHelper.FromStringTable("MyTurnBetCheckText"));
            ActionText(Call, StringTableHelper.FromStringTable("MyTurnBetCallText"));
            ActionText(AllIn, StringTableHelper.FromStringTable("MyTurnBetAllInOrFoldAllInText"));
            ActionText(DealMeIn, StringTableHelper.FromStringTable("ButtonReJoin"));
            ActionText(WaitForBigBlindToggle, StringTableHelper.FromStringTable("LabelWaitForBigBlind"));
            if(ServiceProvider.Instance.ProjectVersion.Equals(ProjectVersion.TwoacePc))
                ActionText(ShowMuckButton, StringTableHelper.FromStringTable("PcButtonShowCard"));
            else
                ActionText(ShowMuckButton, StringTableHelper.FromStringTable("ButtonShowCard"));
            ActionText(DumpTableInvite, StringTableHelper.FromStringTable("ButtonDumpInvite"));
        }

        /// <summary>
        /// Turning the reserve fold toggle off also unchecks it, so a hidden toggle does not keep a
        /// pending fold.
        /// </summary>
        public void FoldToggleSet(bool isOn, string text=null)
        {
            if (isOn)
            {
                ReserveFoldToggle.gameObject.SetActive(true);
                ReserveFoldToggle.GetComponentInChildren<TextExtension>().text = text;
            }
            else
            {
                ReserveFoldToggle.gameObject.SetActive(false);
                ReserveFoldToggle.isOn = false;
            }
        }

        /// <summary>
        /// Hides both reserve toggles and clears their checked state, so no reserved fold or check
        /// carries over.
        /// </summary>
        public void ReserveReset()
        {
            ReserveFoldToggle.gameObject.SetActive(false);
            ReserveCheckToggle.gameObject.SetActive(false);

            ReserveFoldToggle.isOn = false;
            ReserveCheckToggle.isOn = false;
        }

        /// <summary>
        /// Takes any Component, so it works for both Buttons and Toggles. A null or empty text
        /// leaves the current label unchanged. A control without an "ActionText" child is skipped.
        /// </summary>
        public void ActionText(Component actionButton, string text = null)
        {        
            if (string.IsNullOrEmpty(text))
                return;

            var textTransform = actionButton.transform.FindChild("ActionText");
            if (textTransform != null)
            {
                textTransform.GetComponent<TextExtension>().text = text;
            }
        }

        /// <summary>
        /// Unlike ActionText, there is no empty check, so a null or empty amount clears the label.
        /// </summary>
        public void AmountText(Button actionButton, string amountStr)
        {
            var textTransform = actionButton.transform.FindChild("AmountText");
            if (textTransform != null)
            {
                textTransform.GetComponent<TextExtension>().text = amountStr;
            }
        }
    }
}
