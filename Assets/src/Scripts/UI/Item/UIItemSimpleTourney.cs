/*
 * Shows one tournament as a compact list item. SetData writes a TourneyViewModel's name, guarantee
 * and buy-in into the text fields, then subscribes to its registration and join-type values so the
 * pin and private tag follow later changes. Those subscriptions live in a CompositeDisposable that
 * is replaced for each new model and disposed in OnDestroy. UpdateEntryStatus picks the status
 * sprite, player count and start or countdown text from the entry status. UpdateTick re-runs it
 * with fromCallTick set, which skips rewriting a fixed date. UpdateTick needs SetData to have run
 * first, because it passes the stored model straight in.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Assets.Scripts.GameDataModels.Tourney;
using Assets.Scripts.ManageObject;
using Assets.Scripts.Util;
using Norsatix.Services.Protocol;
using Weltador.Common;

namespace Assets.Scripts.UI.Item
{
    public class UIItemSimpleTourney : MonoBehaviour
    {
        public Util.Display.FocusColor[] FocusColors;
        public TextExtension TitleText;
        public TextExtension GuaranteeText;
        public TextExtension BuyinText;
        public TextExtension StartTimeTitle;
        public TextExtension StartTimeText;
        public TextExtension PlayersText;
        public Toggle FocusToggle;

        public Image TourneyStatusImage;
        public Image TourneyDimmerImage;

        public Sprite TourneyStatusAnnounceSprite;
        public Sprite TourneyStatusCompleteSprite;
        public Sprite TourneyStatusLateRegSprite;
        public Sprite TourneyStatusRegistrationSprite;
        public Sprite TourneyStatusRunningSprite;

        public GameObject PinGameObject;
        public GameObject TagPrivateTourneyGameObject;
        /// <summary>
        /// Holds the subscriptions for the current model only. It is null before the first SetData
        /// and after Dispose.
        /// </summary>
        private CompositeDisposable _disposable;

        public TourneyViewModel TourneyViewModel { get; private set; }

        private void Awake()
        {
            // The dimmer is active only while the toggle is off. This subscription is tied to the
            // GameObject rather than to _disposable, so it survives model changes and ends with
            // the object.
            FocusToggle.OnValueChangedAsObservable().Subscribe(isOn =>
            {
                if (TourneyDimmerImage != null)
                {
                    TourneyDimmerImage.gameObject.SetActive(!isOn);
                }
            }).AddTo(gameObject);
        }
        private void OnDestroy()
        {
            Dispose();
        }

        public void SetData(TourneyViewModel tourneyViewModel)
        {
            // This is reference equality. Passing the same instance again keeps the current text
            // and subscriptions, while a different instance holding equal data is rebuilt in full.
            if (TourneyViewModel == tourneyViewModel)
            {
                return;
            }
            // The old subscriptions must go first. Otherwise the previous model's registration and
            // join-type changes would keep toggling this item's pin and tag.
            Dispose();
            _disposable = new CompositeDisposable();

            if (TitleText != null)
            {
                TitleText.text = tourneyViewModel.TourneyName;
            }

            if (GuaranteeText != null)
            {
                GuaranteeText.text = string.Format("{0} {1}", StringTableHelper.CurrencyFormatString(tourneyViewModel.Guaranteed, CurrencyFormat.All),
                    StringTableHelper.FromStringTable("TourneyEntryNameRebuy"));
            }

            // Cash is checked before ticket, so a tourney with both shows the cash text. With
            // neither, the label is left blank.
            string buyinText = string.Empty;
            if (tourneyViewModel.HasBuyInType(TourneyBuyInType.Cash))
            {
                // A freeroll shows its label instead of an amount. Otherwise the buy-in total is
                // shown in contracted currency form.
                buyinText = tourneyViewModel.IsFreeroll
                    ? StringTableHelper.FromStringTable("UIItemTourneyFreeroll")
                    : string.Format("{0}", StringTableHelper.CurrencyFormatString(tourneyViewModel.BuyInTotal, CurrencyFormat.Contraction));
            }
            else if (tourneyViewModel.HasBuyInType(TourneyBuyInType.Ticket))
            {
                buyinText = StringTableHelper.FromStringTable("UIItemTourneyTicket");
            }
            BuyinText.text = buyinText;

            // These values are applied directly so the item is right at once. The subscriptions
            // below poll each value every frame and reapply it when it changes.
            PinGameObject.SetActive(tourneyViewModel.IsRegistered.Value);
            TagPrivateTourneyGameObject.SetActive(tourneyViewModel.TourneyJoinType.Value.Equals(TourneyJoinType.Private));
            // The lambdas capture the parameter, not the property. Adding them to _disposable
            // means the next SetData or OnDestroy ends them.
            tourneyViewModel.IsRegistered.ObserveEveryValueChanged(v => v.Value).Subscribe(_ =>
            {
                PinGameObject.SetActive(tourneyViewModel.IsRegistered.Value);
            }).AddTo(_disposable);

            tourneyViewModel.TourneyJoinType.ObserveEveryValueChanged(v => v.Value).Subscribe(_ =>
            {
                TagPrivateTourneyGameObject.SetActive(tourneyViewModel.TourneyJoinType.Value.Equals(TourneyJoinType.Private));
            }).AddTo(_disposable);

            UpdateEntryStatus(tourneyViewModel, false);
            // UpdateTick reads this property, so ticks only use the new model from this point.
            TourneyViewModel = tourneyViewModel;
        }

        /// <summary>
        /// The view is driven by TourneyEntryStatus. A status with no case leaves every field
        /// unchanged. When fromCallTick is true, branches whose time text is an absolute date
        /// return early, since a per-second refresh would only rewrite the same text. Countdown and
        /// elapsed branches always run in full.
        /// </summary>
        private void UpdateEntryStatus(TourneyViewModel tourneyViewModel, bool fromCallTick)
        {
            switch (tourneyViewModel.TourneyEntryStatus.Value)
            {
                case TourneyEntryStatus.Announced:
                    TourneyStatusImage.sprite = TourneyStatusAnnounceSprite;
                    // The format groups thousands and always keeps at least one digit. For
                    // example, 1234 gives "1,234" in a comma-grouping culture, and 0 gives "0".
                    PlayersText.text = tourneyViewModel.PlayerCount.Value.ToString("##,##0");
                    // On a tick only the sprite and player count are refreshed. The start date set
                    // earlier stays as it is.
                    if (fromCallTick)
                    {
                        return;
                    }
                    StartTimeTitle.text = StringTableHelper.FromStringTable("Tourney_Start_Time");
                    StartTimeText.text = StringTimeLocale.GetMonthDayDateTimeString(ManageObjectFacade.TimeZoneService.GetServerToLocaleTime(tourneyViewModel.StartTime));
                    break;
                case TourneyEntryStatus.RegistrationStarted:
                    TourneyStatusImage.sprite = TourneyStatusRegistrationSprite;
                    PlayersText.text = tourneyViewModel.PlayerCount.Value.ToString("##,##0");

                    var startTime = ManageObjectFacade.TimeZoneService.GetServerToLocaleTime(tourneyViewModel.StartTime);
                    // The branches below read this span as the time left until seating starts.
                    var seatingTimeSpan = ManageObjectFacade.TimeZoneService.GetTimeSpanByBetweenTime(tourneyViewModel.SeatingStartTime);
                    
                    // If seating is more than a day away, the date is shown and ticks return
                    // early. Within a day, the item switches to a countdown that every tick
                    // refreshes.
                    if (seatingTimeSpan.TotalDays > 1d)
                    {
                        if (fromCallTick)
                        {
                            return;
                        }
                        StartTimeTitle.text = StringTableHelper.FromStringTable("Tourney_Start_Time");
                        StartTimeText.text = StringTimeLocale.GetMonthDayDateTimeString(startTime);
                    }
                    else
                    {
                        StartTimeTitle.text = StringTableHelper.FromStringTable("Tourney_Start_in");

                        // With 90 minutes left, TotalMinutes is 90, which is over 60, so the
                        // hour-minute text gets 1 and 30. With 45 minutes left, only the minutes
                        // text is used. At 1 minute or less, including a negative span, the
                        // less-than-a-minute text is shown.
                        if (seatingTimeSpan.TotalMinutes > 60d)
                        {
                            StartTimeText.text = StringTableHelper.FromStringTable("Tourney_RemainTime_Hour_Min", seatingTimeSpan.Hours, seatingTimeSpan.Minutes);
                        }
                        else if (seatingTimeSpan.TotalMinutes > 1d)
                        {
                            StartTimeText.text = StringTableHelper.FromStringTable("Tourney_RemainTime_Min", seatingTimeSpan.Minutes);
                        }
                        else
                        {
                            StartTimeText.text = StringTableHelper.FromStringTable("TourneyLobbyLessThanMin", 1);
                        }
                    }
                    break;
                case TourneyEntryStatus.Running:
                    // Shows remaining players over total players, for example "12/100".
                    PlayersText.text = string.Format("{0}/{1}", tourneyViewModel.RemainingPlayerCount.Value.ToString("##,##0"), tourneyViewModel.PlayerCount.Value.ToString("##,##0"));
                    // Used as time elapsed since the start. It feeds both the late-registration
                    // countdown and the running-for text.
                    var curTournamentTimeSpan = ManageObjectFacade.TimeZoneService.GetTimeSpanByBefor(tourneyViewModel.StartTime);
                    // Registration is still open while the tourney runs, so the item shows how
                    // long late registration remains.
                    if (tourneyViewModel.CanRegister.Value)
                    {
                        StartTimeTitle.text = StringTableHelper.FromStringTable("Tourney_Reg_Ends_In");
                        
                        if (tourneyViewModel.LateRegistrationTime != null)
                        {
                            TourneyStatusImage.sprite = TourneyStatusLateRegSprite;
                            // The time left is the late-registration length minus the elapsed
                            // time. For example, 60 allowed minus 20 elapsed leaves 40, which is
                            // shown as the minutes text.
                            var remainTime = tourneyViewModel.LateRegistrationTime.Value - curTournamentTimeSpan;
                            if (remainTime.TotalMinutes > 60d)
                            {
                                StartTimeText.text = StringTableHelper.FromStringTable("Tourney_RemainTime_Hour_Min", remainTime.Hours, remainTime.Minutes);
                            }
                            else if (remainTime.TotalMinutes > 1d)
                            {
                                StartTimeText.text = StringTableHelper.FromStringTable("Tourney_RemainTime_Min", remainTime.Minutes);
                            }
                            else
                            {
                                StartTimeText.text = StringTableHelper.FromStringTable("TourneyLobbyLessThanMin", 1);
                            }
                        }
                        else
                        {
                            // Without a late-registration length there is nothing to count down,
                            // so a dash is shown.
                            StartTimeText.text = "-";
                        }
                    }
                    else
                    {
                        TourneyStatusImage.sprite = TourneyStatusRunningSprite;
                        StartTimeTitle.text = StringTableHelper.FromStringTable("Tourney_Running_For");

                        // Elapsed time over an hour is shown as hours and minutes, so 75 minutes
                        // gives 1 and 15. Anything shorter shows only the minutes component.
                        if (curTournamentTimeSpan.TotalMinutes > 60d)
                        {
                            StartTimeText.text = StringTableHelper.FromStringTable("Tourney_Running_Hour_Min", curTournamentTimeSpan.Hours, curTournamentTimeSpan.Minutes);
                        }
                        else
                        {
                            StartTimeText.text = StringTableHelper.FromStringTable("Tourney_Running_Min", curTournamentTimeSpan.Minutes);
                        }
                    }
                    break;
                // There is no early return here, so each tick rewrites the same start date.
                case TourneyEntryStatus.Completed:
                    TourneyStatusImage.sprite = TourneyStatusCompleteSprite;
                    PlayersText.text = tourneyViewModel.PlayerCount.Value.ToString("##,##0");
                    StartTimeTitle.text = StringTableHelper.FromStringTable("Tourney_Started_At");
                    StartTimeText.text = StringTimeLocale.GetMonthDayDateTimeString(ManageObjectFacade.TimeZoneService.GetServerToLocaleTime(tourneyViewModel.StartTime));

                    break;
            }
        }

        /// <summary>
        /// This is the per-tick entry point. Unlike SetData, it does not touch name, guarantee,
        /// buy-in or subscriptions.
        /// </summary>
        public void UpdateTick()
        {
            UpdateEntryStatus(TourneyViewModel, true);
        }

        private void Dispose()
        {
            // Nulling the field lets Dispose be called repeatedly, from both SetData and
            // OnDestroy, without disposing twice.
            if (_disposable != null)
            {
                _disposable.Dispose();
                _disposable = null;
            }
        }
    }
}
