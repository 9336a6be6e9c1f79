/*
 * Holds inspector references for the buddy chat screen: back button, title and chat content.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Config;

namespace Assets.Scripts.UI.Popup.Buddy
{
    public class BuddyChattingView : MonoBehaviour
    {
        public Button BackButton;
        public Text TitleText;
        public Transform ChattingViewTransform;
    }
}
