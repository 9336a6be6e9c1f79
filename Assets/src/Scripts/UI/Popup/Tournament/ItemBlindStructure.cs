/*
 * Holds inspector references for one blind structure row: two backgrounds, a highlight, and texts
 * for level, blinds, ante and minutes.
 */
using UnityEngine;
using Assets.Scripts.Util;

namespace Assets.Scripts.UI.Popup.Tournament
{
    public class ItemBlindStructure : MonoBehaviour
    {
        public GameObject Bg1;
        public GameObject Bg2;
        public GameObject BgHighlight;
        public TextExtension Lv;
        public TextExtension Blinds;
        public TextExtension Ante;
        public TextExtension Minute;
    }
}
