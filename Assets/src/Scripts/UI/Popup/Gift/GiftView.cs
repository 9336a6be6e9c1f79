/*
 * Holds Inspector references for the gift popup: close and take-all buttons, a reusable list and a
 * text, with no behaviour.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Util;
using Assets.Scripts.Util.Display;

namespace Assets.Scripts.UI.Popup.Gift
{
    public class GiftView : MonoBehaviour
    {
        public Button ButtonClose;
        public Button ButtonTakeAll;
        public ReuseComponent GiftList;
        public TextExtension NothingText;
    }
}
