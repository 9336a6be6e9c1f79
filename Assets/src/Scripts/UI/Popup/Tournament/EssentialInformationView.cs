/*
 * Drives the header of a tournament popup. Name, guarantee and buy-in are written once per
 * tournament id. Prize pool, player counts, status sprite and the two time lines are redrawn by
 * UpdateEntryStatus. UpdateTourney calls it once directly, then starts a one-second UniRx interval
 * that calls it again while the object is active in the hierarchy. The interval lives in a
 * CompositeDisposable, disposed when another tournament is shown or the view is destroyed.
 * UpdateEntryStatus branches on TourneyEntryStatus and converts server times to local time through
 * the time zone service before formatting them.
 */
using System;
using System.Linq;
using Norsatix.Services.Protocol;
using Weltador.Common;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.ManageObject;
using Assets.Scripts.Util;
using Assets.Scripts.GameDataModels.Tourney;

namespace Assets.Scripts.UI.Popup.Tournament
{
    public class EssentialInformationView : MonoBehaviour
    {
        [Header("[TourneyInformationGroup]")]
        public TextExtension NameText;
        public TextExtension GuaranteeText;
        public TextExtension MainTimeText;
        public TextExtension SubTimeText;
        /// <summary>
        /// The normal main and sub colours are restored on every UpdateEntryStatus call; the late
        /// registration and completed colours are applied only in those states.
        /// </summary>
        public Color MainTimeColor;
        public Color MainTimeLateRegColor;
        public Color MainTimeCompletedColor;
        public Color SubTimeColor;
        public Color SubTimeCompletedColor;

        [Header("[TourneyStatusGroup]")]
        public Image TourneyStatusImage;
        public Sprite TourneyStatusAnnounceSprite;
        public Sprite TourneyStatusRegistrationSprite;
        public Sprite TourneyStatusLateRegSprite;
        public Sprite TourneyStatusRunningSprite;
        public Sprite TourneyStatusCompletedSprite;

        [Header("[TourneyPrizePoolGroup]")]
        public TextExtension PrizePoolText;
        public TextExtension BuyInText;
        public TextExtension PlayersTitleText;
        public TextExtension PlayersText;

        /// <summary>
        /// Holds the one-second refresh subscription for the current tournament; null before the
        /// first UpdateTourney and after Dispose.
        /// </summary>
        CompositeDisposable _disposable;
        /// <summary>
        /// Last tournament shown; its TourneyId makes repeated UpdateTourney calls for the same
        /// tournament return early.
        /// </summary>
        TourneyViewModel _tourneyViewModel;

        void OnDestroy()
        {
            // Stops the interval so ticks do not touch a destroyed view.
            Dispose();
        }

        /// <summary>
        /// 대회 정보
        /// </summary>
        public void SetData(TourneyViewModel data)
        {
            UpdateTourney(data);
        }

        public void UpdateTourney(TourneyViewModel tourneyViewModel)
        {
            if (tourneyViewModel == null)
                return;

            if (_tourneyViewModel != null)
            {
                // Same TourneyId returns even for a new model instance; the running interval keeps
                // reading the model it captured first.
                if (_tourneyViewModel.TourneyId.Equals(tourneyViewModel.TourneyId))
                    return;
            }

            // The previous tournament's interval must stop before the new one starts, or both
            // would write to the same texts every second.
            Dispose();

            _disposable = new CompositeDisposable();
            _tourneyViewModel = tourneyViewModel;

            if (NameText != null)
            {
                NameText.text = tourneyViewModel.TourneyName;
            }
            if (GuaranteeText != null)
            {
                GuaranteeText.text = StringTableHelper.CurrencyCommaString(tourneyViewModel.Guaranteed, true);
            }
            if (BuyInText != null)
            {
                // Starts empty, so a model with neither cash nor ticket buy-in clears the text;
                // cash is checked first and wins if both are present.
                string strBuyIn = string.Empty;
                if (tourneyViewModel.HasBuyInType(TourneyBuyInType.Cash))
                {
                    strBuyIn = tourneyViewModel.IsFreeroll ? StringTableHelper.FromStringTable("UIItemTourneyFreeroll")
                                                           : StringTableHelper.CurrencyFormatString(tourneyViewModel.BuyInTotal, CurrencyFormat.Contraction);
                }
                else if (tourneyViewModel.HasBuyInType(TourneyBuyInType.Ticket))
                {
                    strBuyIn = StringTableHelper.FromStringTable("UIItemTourneyTicket");
                }
                BuyInText.text = strBuyIn;
            }

            // Ticks every second, but the Where filter drops ticks while the object is inactive in
            // the hierarchy, so countdowns pause while hidden and catch up on the next active
            // tick.
            _disposable.Add(Observable.Interval(TimeSpan.FromSeconds(1))
                                      .Where(_ => gameObject.activeInHierarchy)
                                      .Subscribe(_ => UpdateEntryStatus(tourneyViewModel, true))
                                      .AddTo(_disposable));

            // The direct call with fromCallTick false draws the full state without waiting a
            // second. It is the only call that sets the Announced sprite and times.
            UpdateEntryStatus(tourneyViewModel, false);
        }

        void Dispose()
        {
            if (_disposable != null)
            {
                _disposable.Dispose();
                _disposable = null;
            }
        }

        /// <summary>
        /// Redraws the status-dependent parts of the header; fromCallTick is true for interval
        /// calls and changes only the Announced case.
        /// </summary>
        void UpdateEntryStatus(TourneyViewModel tourneyViewModel, bool fromCallTick)
        {
            //상금합계
            if (PrizePoolText != null)
            {
                // Read from TotalPrizePool.Value on every call, so changes show within a second.
                PrizePoolText.text = StringTableHelper.CurrencyFormatString(tourneyViewModel.TotalPrizePool.Value, CurrencyFormat.All);
            }

            // Reset first, so a colour set for late registration or completion does not stay after
            // the status changes.
            MainTimeText.color = MainTimeColor;
            SubTimeText.color = SubTimeColor;

            var localStartTime = ManageObjectFacade.TimeZoneService.GetServerToLocaleTime(tourneyViewModel.StartTime);
            var localReg = ManageObjectFacade.TimeZoneService.GetServerToLocaleTime(tourneyViewModel.RegistrationTime);
            // A status without a case leaves the texts and sprite as they were; only the prize
            // pool and the reset colours change.
            switch (tourneyViewModel.TourneyEntryStatus.Value)
            {
                case TourneyEntryStatus.Announced:

                    PlayersTitleText.text = StringTableHelper.FromStringTable("Tourney_Players_Reg");
                    PlayersText.text = tourneyViewModel.PlayerCount.Value.ToString("##,##0");

                    // The start and registration-open times do not change, so ticks stop after the
                    // player count.
                    if (fromCallTick)
                        break;
                    TourneyStatusImage.sprite = TextImage.GetTextImage(TourneyStatusAnnounceSprite);
                    MainTimeText.text = $"{StringTableHelper.FromStringTable("Tourney_Starts_At")} {StringTimeLocale.GetMonthDayDateTimeString(localStartTime)}";
                    SubTimeText.text = $"{StringTableHelper.FromStringTable("Tourney_Reg_Open_At")} {StringTimeLocale.GetMonthDayDateTimeString(localReg)}";

                    break;

                case TourneyEntryStatus.RegistrationStarted:

                    PlayersTitleText.text = StringTableHelper.FromStringTable("Tourney_Players_Reg");
                    PlayersText.text = tourneyViewModel.PlayerCount.Value.ToString("##,##0");

                    TourneyStatusImage.sprite = TextImage.GetTextImage(TourneyStatusRegistrationSprite);

                    var timeBeforeStart = ManageObjectFacade.TimeZoneService.GetTimeSpanByBetweenTime(tourneyViewModel.SeatingStartTime);
                    // More than one day away shows the start date and a day count, passing the
                    // fractional TotalDays to the string table.
                    if (timeBeforeStart.TotalDays > 1)
                    {
                        MainTimeText.text = $"{StringTableHelper.FromStringTable("Tourney_Starts_At")} {StringTimeLocale.GetMonthDayDateTimeString(localStartTime)}";
                        SubTimeText.text = StringTableHelper.FromStringTable("Tourney_In_Days", timeBeforeStart.TotalDays);
                    }
                    else
                    {
                        //main
                        if (timeBeforeStart.TotalMinutes > 60)
                        {
                            // Hours and Minutes are components, e.g. 90 minutes left shows 1 and
                            // 30.
                            MainTimeText.text = StringTableHelper.FromStringTable("Tourney_In_Hour_Min", timeBeforeStart.Hours, timeBeforeStart.Minutes);
                        }
                        else if (timeBeforeStart.TotalMinutes > 1)
                        {
                            // Between one and sixty minutes, only the Minutes component is shown,
                            // e.g. 59.
                            MainTimeText.text = StringTableHelper.FromStringTable("Tourney_In_Min", timeBeforeStart.Minutes);
                        }
                        else
                        {
                            // One minute or less shows the less-than-a-minute text with 1.
                            MainTimeText.text = StringTableHelper.FromStringTable("TourneyLobbyLessThanMin", 1);
                        }

                        //sub
                        SubTimeText.text = $"{StringTableHelper.FromStringTable("Tourney_Starts_At")} {StringTimeLocale.GetMonthDayDateTimeString(localStartTime)}";
                    }

                    break;

                case TourneyEntryStatus.Running:

                    PlayersTitleText.text = StringTableHelper.FromStringTable("Tourney_Players_Reg");
                    PlayersText.text = $"{tourneyViewModel.RemainingPlayerCount.Value.ToString("##,##0")}/{tourneyViewModel.PlayerCount.Value.ToString("##,##0")}";

                    // Span the time zone service returns for StartTime, used below as the time the
                    // tournament has been running.
                    var timeAfterRunning = ManageObjectFacade.TimeZoneService.GetTimeSpanByBefor(tourneyViewModel.StartTime);

                    // While running, CanRegister means late entry is open. The branch with
                    // LateRegistrationTime shows a countdown; the branch without it shows running
                    // time and the start date.
                    if (tourneyViewModel.CanRegister.Value)
                    {
                        //Late Reg
                        if (tourneyViewModel.LateRegistrationTime.HasValue)
                        {
                            TourneyStatusImage.sprite = TextImage.GetTextImage(TourneyStatusLateRegSprite);

                            MainTimeText.color = MainTimeLateRegColor;
                            // Remaining late registration is LateRegistrationTime minus the
                            // running time, e.g. 2 hours minus 45 minutes leaves 75 minutes, shown
                            // as 1 and 15.
                            timeBeforeStart = tourneyViewModel.LateRegistrationTime.Value - timeAfterRunning;

                            if (timeBeforeStart.TotalMinutes > 60)
                            {
                                MainTimeText.text = StringTableHelper.FromStringTable("TourneyLobbyLateRegHourMin", timeBeforeStart.Hours, timeBeforeStart.Minutes);
                            }
                            else if (timeBeforeStart.TotalMinutes > 1)
                            {
                                MainTimeText.text = StringTableHelper.FromStringTable("TourneyLobbyLateRegMin", timeBeforeStart.Minutes);
                            }
                            else
                            {
                                MainTimeText.text = StringTableHelper.FromStringTable("TourneyLobbyLessThanMin", 1);
                            }

                            //sub
                            if (timeAfterRunning.TotalMinutes > 60)
                            {
                                // Above 60 minutes the running time shows hours and minutes,
                                // otherwise only minutes.
                                SubTimeText.text = StringTableHelper.FromStringTable("Tourney_Running_For_Hour_Min", timeAfterRunning.Hours, timeAfterRunning.Minutes);
                            }
                            else
                            {
                                SubTimeText.text = StringTableHelper.FromStringTable("Tourney_Late_Reg_Running_For", timeAfterRunning.Minutes);
                            }
                        }
                        else
                        {
                            //main
                            if (timeAfterRunning.TotalMinutes > 60)
                            {
                                MainTimeText.text = StringTableHelper.FromStringTable("Tourney_Running_For_Hour_Min", timeAfterRunning.Hours, timeAfterRunning.Minutes);
                            }
                            else
                            {
                                var strCache = StringTableHelper.FromStringTable("Tourney_Late_Reg_Running_For", timeAfterRunning.Minutes);
                                MainTimeText.text = MainTimeText.text = strCache;
                            }

                            //sub
                            SubTimeText.text = $"{StringTableHelper.FromStringTable("Tourney_Starts_At")} {StringTimeLocale.GetMonthDayDateTimeString(localStartTime)}";
                        }
                    }
                    else
                    {
                        // Registration closed: running sprite, elapsed time as the main line and
                        // the original start time below.
                        TourneyStatusImage.sprite = TextImage.GetTextImage(TourneyStatusRunningSprite);

                        //main
                        if (timeAfterRunning.TotalMinutes > 60)
                        {
                            MainTimeText.text = StringTableHelper.FromStringTable("Tourney_Running_For_Hour_Min", timeAfterRunning.Hours, timeAfterRunning.Minutes);
                        }
                        else
                        {
                            var strCache = StringTableHelper.FromStringTable("Tourney_Late_Reg_Running_For", timeAfterRunning.Minutes);
                            MainTimeText.text = MainTimeText.text = strCache;
                        }

                        //sub
                        SubTimeText.text = $"{StringTableHelper.FromStringTable("Tourney_Starts_At")} {StringTimeLocale.GetMonthDayDateTimeString(localStartTime)}";
                    }

                    break;

                case TourneyEntryStatus.Completed:

                    // The end time is converted only here, since no other state shows it.
                    var localEndTime = ManageObjectFacade.TimeZoneService.GetServerToLocaleTime(tourneyViewModel.EndTime);

                    PlayersTitleText.text = StringTableHelper.FromStringTable("Tourney_Players_Reg");
                    PlayersText.text = tourneyViewModel.PlayerCount.Value.ToString("##,##0");

                    TourneyStatusImage.sprite = TextImage.GetTextImage(TourneyStatusCompletedSprite);

                    // Completed colours replace the defaults reset at the top of the method.
                    MainTimeText.color = MainTimeCompletedColor;
                    MainTimeText.text = $"{StringTableHelper.FromStringTable("Tourney_Ended_At")} {StringTimeLocale.GetMonthDayDateTimeString(localEndTime)}";

                    SubTimeText.color = SubTimeCompletedColor;
                    SubTimeText.text = $"{StringTableHelper.FromStringTable("Tourney_Started_At")} {StringTimeLocale.GetMonthDayDateTimeString(localStartTime)}";

                    break;
            }
        }
    }
}
