/*
 * Holds inspector references for the online players screen: back and search buttons, a search
 * input, a reusable result list and an empty-result text.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Util.Display;
using Assets.Scripts.Config;

namespace Assets.Scripts.UI.Popup.Buddy
{
    public class OnlinePlayersView : MonoBehaviour
    {
        public Button BackButton;
        public Button SearchButton;
        public Button SearchCancelButton;

        public InputFieldEx SearchInput;
        public ReuseComponent SearchPlayerReuseComponent;

        public Text NothingText;
    }
}
