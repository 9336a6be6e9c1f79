/*
 * Holds inspector references for a player row: background and join buttons, texts, four colours
 * and a settable UserId, with no behaviour defined here.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Util;

namespace Assets.Scripts.UI.Popup.Tournament
{
    public class ItemPlayerView : MonoBehaviour
    {
        public Guid UserId { get; set; }

        public Button Bg1;
        public Button Bg2;
        public TextExtension Rank;
        public TextExtension Player;
        public TextExtension Chips;
        public Color LocalColor;
        public Color DefaultColor;
        public Color DroppedOutColor;
        public Color InTheMoneyColor;
        public Button JoinTableButton;
        public TextExtension JoinTableText;
    }
}
