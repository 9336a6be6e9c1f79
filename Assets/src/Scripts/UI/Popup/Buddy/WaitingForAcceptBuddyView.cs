/*
 * Holds inspector references for the pending buddy requests screen: back button, a reusable list
 * and an empty-list text.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Util.Display;
using Assets.Scripts.Config;

namespace Assets.Scripts.UI.Popup.Buddy
{
    public class WaitingForAcceptBuddyView : MonoBehaviour
    {
        public Button BackButton;
        public ReuseComponent WaitingBuddyReuseComponent;
        public Text NothingText;
    }
}
