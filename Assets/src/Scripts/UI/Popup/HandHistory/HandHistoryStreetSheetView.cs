/*
 * Holds the hand-history sheet's street lists and its template row. Init hides the template, then
 * has each street list pool MaxRow hidden copies of it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Assets.Scripts.Util;
using Assets.Scripts.Util.Display;

namespace Assets.Scripts.UI.Popup.HandHistory
{
    public class HandHistoryStreetSheetView : MonoBehaviour
    {
        public int MaxRow;
        public HandHistoryStreetView HandHistoryStreetPlayer;
        public RectTransform SheetContent;
        public ScrollbarEx ScrollBarVertical;
        public List<HandHistoryStreetListView> ListStreetViews;

        public List<TextExtension> TotalPots;

        public void Init()
        {
            HandHistoryStreetPlayer.gameObject.SetActive(false);

            foreach (var m in ListStreetViews)
            {
                // Every street list gets the same template, so all streets clone one row layout.
                m.Init(this.MaxRow, HandHistoryStreetPlayer.gameObject);
            }
        }
    }
}
