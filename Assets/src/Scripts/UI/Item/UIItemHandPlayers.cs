/*
 * Holds the player views of one hand-history entry.
 */
using System.Collections.Generic;
using Assets.Scripts.GameDataModels.Table;
using Assets.Scripts.UI.Popup.HandHistory;
using Assets.Scripts.Util;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Item
{
    public class UIItemHandPlayers: MonoBehaviour
    {
        public List<HandHistoryPlayerView> ListTablePlayerView;

        /// <summary>
        /// Reads the list directly, so the list must be assigned before Count is used.
        /// </summary>
        public int Count
        {
            get { return ListTablePlayerView.Count; }
        }
    }
}
