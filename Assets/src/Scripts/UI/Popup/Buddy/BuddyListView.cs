/*
 * Holds the buddy list screen's inspector references and updates the badge that counts requests
 * waiting for acceptance.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Util.Display;
using Assets.Scripts.Config;

namespace Assets.Scripts.UI.Popup.Buddy
{
    public class BuddyListView : MonoBehaviour
    {
        public ScrollRect NormalScrollRect;
        public Text NormalNothingText;
        public ReuseComponent NormalListView;
        public Button SearchCancelButton;
        public Button SearchButton;
        public Button WaitingForAcceptButton;
        public Button AddBuddyButton;

        public GameObject WaitingCountObject;
        public Text WaitingCountText;
        public Text BuddyCountText;

        /// <summary>
        /// Zero or negative counts hide the badge but still write the number, so 0 hides it while 3
        /// shows 3.
        /// </summary>
        public void UpdateWaitingCount(int count) 
        {
            WaitingCountObject.SetActive(count > 0);
            WaitingCountText.text = count.ToString();
        }
    }
}
