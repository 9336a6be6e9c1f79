/*
 * Holds inspector references for one payout row: two backgrounds, plus rank and prize texts.
 */
using UnityEngine;
using Assets.Scripts.Util;

namespace Assets.Scripts.UI.Popup.Tournament
{
    public class ItemPayoutsView : MonoBehaviour
    {
        public GameObject Bg1;
        public GameObject Bg2;
        public TextExtension Rank;
        public TextExtension Prize;
    }
}
