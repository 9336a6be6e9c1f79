using System;
using Assets.Scripts.GameDataModels.Tourney;
using Assets.Scripts.ManageObject;
using Assets.Scripts.Util;
using UnityEngine;

namespace Assets.Scripts.UI.Item
{
    /// <summary>
    /// The electric clock of a tourney entry: time left to the start (hh:mm:ss, zero once
    /// started) and the prize line under it.
    /// </summary>
    public class UIItemTourneyEletricSet : MonoBehaviour
    {
        public TextExtension ClockText;
        public TextExtension PrizeText;

        public void Clear()
        {
            ClockText.text = string.Empty;
            PrizeText.text = string.Empty;
        }

        /// <summary>
        /// Called once a second (fromCallTick) and on every full refresh; both redraw the clock.
        /// </summary>
        public void UpdateEntryStatus(TourneyViewModel tourneyViewModel, bool fromCallTick)
        {
            var remain = ManageObjectFacade.TimeZoneService.GetTimeSpanByBetweenTime(tourneyViewModel.StartTime);
            if (remain < TimeSpan.Zero)
                remain = TimeSpan.Zero;
            ClockText.text = string.Format("{0:00}:{1:00}:{2:00}", (int)remain.TotalHours, remain.Minutes, remain.Seconds);
        }

        public void UpdateGuarantee(string text)
        {
            PrizeText.text = text;
        }

        public void UpdateTotalPrizePool(string text)
        {
            PrizeText.text = text;
        }
    }
}
