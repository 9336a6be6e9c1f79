/*
 * Fills a tournament info panel from a TourneyViewModel: name, guarantee, prize pool, buy-in,
 * player counts, start, registration and end times, the local player's place, the current and next
 * blinds with their countdowns, the break countdown and the winner. SetData must run first. It
 * stores the model, drops earlier subscriptions, starts watching the local player and draws the
 * panel once. UpdateData redraws from the stored model, so the countdown texts move on each time
 * it is called. UpdateEntryStatus hides the optional sections and then switches on the entry
 * status, calling UpdateBreakTime and UpdateBlind for a running tournament. Countdowns take whole
 * minutes and add one, and below one minute they show a less-than-a-minute text.
 */
using System;
using System.Linq;
using Assets.Scripts.GameDataModels.Tourney;
using Assets.Scripts.ManageObject;
using Assets.Scripts.Util;
using Norsatix.Services.Protocol;
using Weltador.Common;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

using Assets.Scripts.Common;
using Assets.Scripts.PrefabsSource;

namespace Assets.Scripts.UI.Popup.Tournament
{
    public class TourneyInfoView : MonoBehaviour
    {
        public TourneyStatusTag TourneyStatusTag;
        public TextExtension NameText;
        public TextExtension GuaranteeText;
        public TextExtension MainTimeText;
        public TextExtension SubTimeText;
        /// <summary>
        /// MainTimeColor and SubTimeColor are restored on every redraw; the late-registration and
        /// completed colors replace them only in the states that use them.
        /// </summary>
        public Color MainTimeColor;
        public Color MainTimeLateRegColor;
        public Color MainTimeCompletedColor;
        public Color SubTimeColor;
        public Color SubTimeCompletedColor;
        public TextExtension PrizePoolText;
        public TextExtension BuyInText;
        public TextExtension PlayersTitleText;
        public TextExtension PlayersText;
        public TextExtension PlayerRankText;
        public TextExtension StartingChipsText;
        public TextExtension BreakTimeTitleText;
        public TextExtension BreakTimeRemainingText;
        public TextExtension CurrentBlindText;
        public TextExtension NextBlindTimeRemainingText;
        public TextExtension NextBlindText;
        /// <summary>
        /// Holds the subscription to the model's local player. SetData replaces it, and it is not
        /// tied to the GameObject's lifetime.
        /// </summary>
        private CompositeDisposable _disposable;
        private TourneyViewModel _tourneyViewModel;
        public GameObject StartingChipsGameObject;
        public GameObject MyPlaceGameObject;
        public GameObject TourneyBlindGameObject;
        public GameObject TourneyWinnerGameObject;
        public GameObject TournamentBrandImage;
        public Image TourneyBrandImage;
        public Sprite DefaultBrandImage;
        public Image WinnerPlayerAvatarImage;
        public TextExtension WinnerPlayerNameText;
        public TextExtension WinnerPlayerPrize;

        /// <summary>
        /// Sum of level durations from the current blind level up to the next break level, cached
        /// across ticks by UpdateBreakTime once a break has ended.
        /// </summary>
        private TimeSpan _remainNextBreakTime = TimeSpan.Zero;
        /// <summary>
        /// Holds the place and drop-out subscriptions of the current local player. Each player
        /// change replaces it, and it is also disposed with the GameObject.
        /// </summary>
        private CompositeDisposable _playerDisposable;
        
        /// <summary>
        /// A null model returns at once, leaving the old model, subscriptions and texts unchanged.
        /// onClickCallback is not used in this method.
        /// </summary>
        public void SetData(TourneyViewModel tourneyViewModel, Action<Guid> onClickCallback)
        {
            if (tourneyViewModel == null) return;

            this._tourneyViewModel = tourneyViewModel;
            // Resetting the cached sum makes the first break calculation for the new model start
            // from zero rather than reuse the previous tournament's total.
            _remainNextBreakTime = TimeSpan.Zero;
            // Earlier subscriptions must be disposed before new ones are made, or the previous
            // model's local player would keep driving this view.
            DisposeTourney();

            _disposable = new CompositeDisposable();

            // UniRx's ObserveEveryValueChanged polls the property every frame. It emits the
            // current value on subscribe and again whenever it changes, so
            // OnLocalTourneyPlayerChanged runs once right away.
            tourneyViewModel.LocalTourneyPlayer
                .ObserveEveryValueChanged(v => v.Value)
                .Subscribe(OnLocalTourneyPlayerChanged)
                .AddTo(_disposable);

            UpdateEntryStatus(tourneyViewModel, false);
            // This sets the rank text to a dash after the first draw. It is written again by
            // UpdateData in the Running state or when the observed place changes.
            UpdateMyPlace(0, false);

            // Buy-in text priority: a cash buy-in shows either the freeroll label or the
            // contracted total, a ticket-only buy-in shows the ticket label, and anything else
            // leaves the text empty.
            if (BuyInText != null)
            {
                var buyIn = string.Empty;
                if (tourneyViewModel.HasBuyInType(TourneyBuyInType.Cash))
                {
                    buyIn = tourneyViewModel.IsFreeroll ? StringTableHelper.FromStringTable("UIItemTourneyFreeroll") : StringTableHelper.CurrencyFormatString(tourneyViewModel.BuyInTotal, CurrencyFormat.Contraction);
                }
                else if (tourneyViewModel.HasBuyInType(TourneyBuyInType.Ticket))
                {
                    buyIn = StringTableHelper.FromStringTable("UIItemTourneyTicket");
                }
                BuyInText.text = buyIn;
            }
        }

        /// <summary>
        /// SetData must have stored a model first, because UpdateEntryStatus reads the model's
        /// fields without a null check.
        /// </summary>
        public void UpdateData()
        {
            UpdateEntryStatus(_tourneyViewModel, true);
        }

        /// <summary>
        /// Shows the starting-chips row. Without a current blind structure it shows a dash;
        /// otherwise the template gets the small blind, the big blind and the starting chips, all
        /// in contracted form.
        /// </summary>
        private void ShowStartingChips(TourneyViewModel tourneyViewModel)
        {
            StartingChipsGameObject.SetActive(true);
            if (tourneyViewModel.CurrentBlindStructure == null || tourneyViewModel.CurrentBlindStructure.Value == null)
            {
                StartingChipsText.text = "-";
            }
            else
            {
                StartingChipsText.text = StringTableHelper.FromStringTable(
                        "Tourney_StartChips_With",
                        StringTableHelper.VirtualCurrencyFormatString(tourneyViewModel.CurrentBlindStructure.Value.SmallBlind, CurrencyFormat.Contraction),
                        StringTableHelper.VirtualCurrencyFormatString(tourneyViewModel.CurrentBlindStructure.Value.BigBlind, CurrencyFormat.Contraction),
                        StringTableHelper.VirtualCurrencyFormatString(tourneyViewModel.StartingChips, CurrencyFormat.Contraction));
            }
        }

        /// <summary>
        /// The service may return no sprite for the brand id, and in that case the inspector's
        /// DefaultBrandImage is used so the image never stays on an old sprite.
        /// </summary>
        private void ShowBrandImage(TourneyViewModel tourneyViewModel)
        {
            TournamentBrandImage.gameObject.SetActive(true);
            var sprite = ManageObjectFacade.TourneyService.GetTourneyLobbyBrandImage(tourneyViewModel.TourneyBrandId);
            TourneyBrandImage.sprite = sprite == null ? DefaultBrandImage : sprite;
        }

        /// <summary>
        /// Runs only for a true notification, and only while a local player is still set. It then
        /// redraws the rank from that player's current place.
        /// </summary>
        private void OnDroppedOut(bool isDroppedOut)
        {
            if (!isDroppedOut)
            {
                return;
            }
            if (_tourneyViewModel.LocalTourneyPlayer.Value == null)
            {
                return;
            }
            UpdateMyPlace(_tourneyViewModel.LocalTourneyPlayer.Value.Place.Value, true);
        }

        /// <summary>
        /// Place 0 means no place yet and shows a dash. Any other place is formatted through
        /// PlaceString, whether or not the player dropped out.
        /// </summary>
        private void UpdateMyPlace(int place, bool isDroppedOut)
        {
            if (place == 0)
            {
                PlayerRankText.text = "-";
            }
            else if (isDroppedOut)
            {
                PlayerRankText.text = StringTableHelper.PlaceString(place);
            }
            else
            {
                PlayerRankText.text = StringTableHelper.PlaceString(place);
            }
        }

        /// <summary>
        /// The rank is reset to a dash before anything else, so a null player leaves no stale place
        /// on screen. Disposing the old group first stops the previous player's subscriptions from
        /// writing into the rank text.
        /// </summary>
        private void OnLocalTourneyPlayerChanged(TourneyPlayerViewModel tourneyPlayer)
        {
            UpdateMyPlace(0, false);
            _playerDisposable?.Dispose();
            _playerDisposable = new CompositeDisposable().AddTo(gameObject);
            if (tourneyPlayer == null) return;
            // The place subscription and the drop-out one below belong to _playerDisposable, not
            // to _disposable. They stop on the next player change or when the GameObject is
            // destroyed. On the TwoacePc project version the place is never observed.
            if (!NonMonoInstance<ServiceProvider>.Instance.ProjectVersion.Equals(ProjectVersion.TwoacePc))
                tourneyPlayer.Place.ObserveEveryValueChanged(v => v.Value)
                    .Subscribe(place =>
                    {
                        UpdateMyPlace(place, tourneyPlayer.IsDroppedOut.Value);
                    }).AddTo(_playerDisposable);
            // A player who is already flagged as dropped out gets no drop-out subscription. The
            // Where filter passes only true values to OnDroppedOut.
            if (!tourneyPlayer.IsDroppedOutByNotify.Value)
            {
                tourneyPlayer.IsDroppedOutByNotify.ObserveEveryValueChanged(v => v.Value)
                    .Where(x => x)
                    .Subscribe(OnDroppedOut)
                    .AddTo(_playerDisposable);
            }
        }

        /// <summary>
        /// Redraws the panel for the model's current entry status. The fromCallTick flag is not
        /// read here.
        /// </summary>
        private void UpdateEntryStatus(TourneyViewModel tourneyViewModel, bool fromCallTick)
        {
            if (NameText != null)
            {
                this.NameText.text = tourneyViewModel.TourneyName;
            }
            if (GuaranteeText != null)
            {
                this.GuaranteeText.text = string.Format("{0} {1}", 
                            StringTableHelper.CurrencyFormatString(tourneyViewModel.Guaranteed, CurrencyFormat.All), StringTableHelper.FromStringTable("TourneyEntryNameRebuy"));
            }
            if (PrizePoolText != null)
            {
                this.PrizePoolText.text = StringTableHelper.CurrencyFormatString(tourneyViewModel.TotalPrizePool.Value, CurrencyFormat.All);
            }
            // The colors are set back to their defaults before the switch, because the Running and
            // Completed cases may change them and a later redraw in another state would otherwise
            // keep those colors.
            this.MainTimeText.color = MainTimeColor;
            this.SubTimeText.color = SubTimeColor;
            // Start and registration times are converted from server time to local time once, and
            // are used by more than one case below.
            var startTimeLocal = ManageObjectFacade.TimeZoneService.GetServerToLocaleTime(tourneyViewModel.StartTime);
            var lateRegTimeLocal = ManageObjectFacade.TimeZoneService.GetServerToLocaleTime(tourneyViewModel.RegistrationTime);
            TourneyStatusTag.SetTourneyStatus(tourneyViewModel);
            
            // Every optional section is hidden before the switch, so each case turns on only what
            // it needs and a change of status leaves no section from the previous state visible.
            this.StartingChipsGameObject.SetActive(false);
            this.MyPlaceGameObject.SetActive(false);
            this.TourneyBlindGameObject.SetActive(false);
            this.TourneyWinnerGameObject.SetActive(false);
            this.TournamentBrandImage.gameObject.SetActive(false);
            switch (tourneyViewModel.TourneyEntryStatus.Value)
            {
                //規劃完成尚未註冊
                case TourneyEntryStatus.Announced:
                    {
                        this.PlayersTitleText.text = StringTableHelper.FromStringTable("Tourney_Players_Reg");
                        // The "##,##0" format adds group separators, so 12345 players are shown as
                        // 12,345.
                        this.PlayersText.text = tourneyViewModel.PlayerCount.Value.ToString("##,##0");
                        this.MainTimeText.text = string.Format("{0} {1}", StringTableHelper.FromStringTable("Tourney_Starts_At"), StringTimeLocale.GetMonthDayDateTimeString(startTimeLocal));
                        this.SubTimeText.text = string.Format("{0} {1}", StringTableHelper.FromStringTable("Tourney_Reg_Open_At")
                            , StringTimeLocale.GetMonthDayDateTimeString(lateRegTimeLocal));
                        ShowStartingChips(tourneyViewModel);
                        ShowBrandImage(tourneyViewModel);
                    }
                    break;
                //已註冊尚未開賽
                case TourneyEntryStatus.RegistrationStarted:
                    {
                        this.PlayersTitleText.text = StringTableHelper.FromStringTable("Tourney_Players_Reg");
                        this.PlayersText.text = tourneyViewModel.PlayerCount.Value.ToString("##,##0");
                        // timestamp is the span the time service returns for SeatingStartTime.
                        // Over one day the start date is the main line and the day count, passed
                        // as a double, is the sub line.
                        var timestamp = ManageObjectFacade.TimeZoneService.GetTimeSpanByBetweenTime(tourneyViewModel.SeatingStartTime);
                        if (timestamp.TotalDays > 1)
                        {
                            this.MainTimeText.text = string.Format("{0} {1}", StringTableHelper.FromStringTable("Tourney_Starts_At"), StringTimeLocale.GetMonthDayDateTimeString(startTimeLocal));
                            this.SubTimeText.text = StringTableHelper.FromStringTable("Tourney_In_Days", timestamp.TotalDays);
                        }
                        else
                        {
                            // Under a day the countdown becomes the main line. For example, 90
                            // minutes gives TotalMinutes 90, so the hour-and-minute text gets
                            // Hours 1 and Minutes 30. 45 minutes gives the minutes text with 45.
                            // One minute or less shows the less-than-a-minute text.
                            if (timestamp.TotalMinutes > 60)
                            {
                                this.MainTimeText.text = StringTableHelper.FromStringTable("Tourney_In_Hour_Min", timestamp.Hours, timestamp.Minutes);
                            }
                            else if (timestamp.TotalMinutes > 1)
                            {
                                this.MainTimeText.text = StringTableHelper.FromStringTable("Tourney_In_Min", timestamp.Minutes);
                            }
                            else
                            {
                                this.MainTimeText.text = StringTableHelper.FromStringTable("TourneyLobbyLessThanMin", 1);
                            }
                            this.SubTimeText.text = string.Format("{0} {1}", StringTableHelper.FromStringTable("Tourney_Starts_At"), StringTimeLocale.GetMonthDayDateTimeString(startTimeLocal));
                        }
                        ShowStartingChips(tourneyViewModel);
                        ShowBrandImage(tourneyViewModel);
                    }
                    break;
                //進行中
                case TourneyEntryStatus.Running:
                    {
                        this.PlayersTitleText.text = StringTableHelper.FromStringTable("Tourney_Players_Remain");
                        this.PlayersText.text = string.Format("{0}/{1}", tourneyViewModel.RemainingPlayerCount.Value.ToString("##,##0"), tourneyViewModel.PlayerCount.Value.ToString("##,##0"));
                        // passedTime is the span the time service gives for StartTime, and the
                        // elapsed-time texts below are built from it.
                        var passedTime = ManageObjectFacade.TimeZoneService.GetTimeSpanByBefor(tourneyViewModel.StartTime);
                        // While registration is still open and a late-registration span is known,
                        // the main line counts down the late-registration window and is drawn in
                        // the late-registration color.
                        if (tourneyViewModel.CanRegister.Value)
                        {
                            if (tourneyViewModel.LateRegistrationTime != null)
                            {
                                MainTimeText.color = MainTimeLateRegColor;
                                // LateRegistrationTime is a span measured from the start, so
                                // subtracting the time already passed gives what is left. With 90
                                // minutes of late registration and 20 passed, 70 minutes remain,
                                // and the text gets Hours 1 and Minutes 10.
                                var timestamp = tourneyViewModel.LateRegistrationTime.Value - passedTime;
                                if (timestamp.TotalMinutes > 60)
                                {
                                    this.MainTimeText.text = StringTableHelper.FromStringTable("TourneyLobbyLateRegHourMin", timestamp.Hours, timestamp.Minutes);
                                }
                                else if (timestamp.TotalMinutes > 1)
                                {
                                    this.MainTimeText.text = StringTableHelper.FromStringTable("TourneyLobbyLateRegMin", timestamp.Minutes);
                                }
                                else
                                {
                                    this.MainTimeText.text = StringTableHelper.FromStringTable("TourneyLobbyLessThanMin", 1);
                                }
                                // The sub line shows the time already running. Above 60 minutes it
                                // uses the hours and the minute remainder, otherwise only the
                                // minutes.
                                if (passedTime.TotalMinutes > 60)
                                {
                                    SubTimeText.text = StringTableHelper.FromStringTable("Tourney_Running_For_Hour_Min", passedTime.Hours, passedTime.Minutes);
                                }
                                else
                                {
                                    SubTimeText.text = StringTableHelper.FromStringTable("Tourney_Late_Reg_Running_For",
                                        passedTime.Minutes);
                                }
                            }
                            else
                            {
                                
                                if (passedTime.TotalMinutes > 60)
                                {
                                    this.MainTimeText.text = StringTableHelper.FromStringTable(
                                        "Tourney_Running_For_Hour_Min", passedTime.Hours, passedTime.Minutes);
                                }
                                else
                                {
                                    this.MainTimeText.text = this.MainTimeText.text = StringTableHelper.FromStringTable("Tourney_Late_Reg_Running_For",
                                        passedTime.Minutes);
                                }
                                this.SubTimeText.text = string.Format("{0} {1}", StringTableHelper.FromStringTable("Tourney_Starts_At"), StringTimeLocale.GetMonthDayDateTimeString(startTimeLocal));
                            }
                        }
                        else
                        {
                            if (passedTime.TotalMinutes > 60)
                            {
                                this.MainTimeText.text = StringTableHelper.FromStringTable("Tourney_Running_For_Hour_Min", passedTime.Hours, passedTime.Minutes);
                            }
                            else
                            {
                                this.MainTimeText.text = this.MainTimeText.text = StringTableHelper.FromStringTable("Tourney_Late_Reg_Running_For",
                                    passedTime.Minutes);
                            }
                            this.SubTimeText.text = string.Format("{0} {1}", StringTableHelper.FromStringTable("Tourney_Starts_At"), StringTimeLocale.GetMonthDayDateTimeString(startTimeLocal));
                        }
                        // The place row is shown while running. The rank is rewritten only when a
                        // local player exists; otherwise the text keeps its last value.
                        this.MyPlaceGameObject.SetActive(true);
                        if (tourneyViewModel.LocalTourneyPlayer.Value != null)
                        {
                            UpdateMyPlace(tourneyViewModel.LocalTourneyPlayer.Value.Place.Value, false);
                        }

                        // The blind section is shown first, and then both countdowns are redrawn.
                        // Each of them returns early without blind data.
                        TourneyBlindGameObject.SetActive(true);
                        UpdateBreakTime(tourneyViewModel);
                        UpdateBlind(tourneyViewModel);
                    }
                    break;
                //結束
                case TourneyEntryStatus.Completed:
                    {
                        // End time is converted like the start time, and the completed colors
                        // replace both defaults for this state.
                        var endTimeLocal = ManageObjectFacade.TimeZoneService.GetServerToLocaleTime(tourneyViewModel.EndTime);
                        this.PlayersTitleText.text = StringTableHelper.FromStringTable("Tourney_Players_Reg");
                        this.PlayersText.text = tourneyViewModel.PlayerCount.Value.ToString("##,##0");
                        this.MainTimeText.color = MainTimeCompletedColor;
                        this.MainTimeText.text = string.Format("{0} {1}", StringTableHelper.FromStringTable("Tourney_Ended_At"), StringTimeLocale.GetMonthDayDateTimeString(endTimeLocal));
                        this.SubTimeText.color = SubTimeCompletedColor;
                        this.SubTimeText.text = string.Format("{0} {1}", StringTableHelper.FromStringTable("Tourney_Started_At"), StringTimeLocale.GetMonthDayDateTimeString(startTimeLocal));
                        this.MyPlaceGameObject.SetActive(true);

                        this.TourneyWinnerGameObject.SetActive(true);
                        // The winner is the entry whose place is 1. When no entry holds place 1,
                        // info is null, the name and prize show dashes and the avatar is hidden.
                        var info = tourneyViewModel.AllPlayers.FirstOrDefault(player => player.Value.Place.Value.Equals(1)).Value;
                        if (info == null)
                        {
                            WinnerPlayerNameText.text = "-";
                            WinnerPlayerPrize.text = "-";
                        }
                        else
                        {
                            WinnerPlayerAvatarImage.sprite = ManageObjectFacade.SpritePool.GetAvatarSpriteById(info.AvatarId);
                            WinnerPlayerNameText.text = info.NickName;
                            WinnerPlayerPrize.text = StringTableHelper.CurrencyFormatString(info.AwardedMoney.Value, CurrencyFormat.All);
                        }
                        this.WinnerPlayerAvatarImage.gameObject.SetActive(info != null);
                    }
                    break;
            }
        }

        /// <summary>
        /// Nothing is drawn without both the current level and the structure information, so the
        /// previous text remains. A break level of 0 (or no break level) is treated as no scheduled
        /// breaks.
        /// </summary>
        private void UpdateBreakTime(TourneyViewModel tourneyViewModel)
        {
            var currentBlindStructure = tourneyViewModel.CurrentBlindStructure.Value;
            var blindStructureInformation = tourneyViewModel.BlindStructureInformation.Value;
            
            if (currentBlindStructure == null || blindStructureInformation == null) return;
            var breakLevel = tourneyViewModel.BlindStructureInformation.Value.BreakInformation.Level ?? 0;
            if (breakLevel == 0)
            {
                BreakTimeTitleText.text = StringTableHelper.FromStringTable("TourneyLobbyNextBreak");
                BreakTimeRemainingText.text = "-";
                return;
            }
            // Three cases, chosen by comparing the converted break start with the server time: the
            // break is still ahead, the break is under way, or the break has ended.
            var timeDisplay = ManageObjectFacade.TimeZoneService.GetServerDatetime();
            var nextBreakTime = ManageObjectFacade.TimeZoneService.GetServerToLocaleTime(tourneyViewModel.BreakStartTime.Value);
            if (nextBreakTime > timeDisplay)
            {
                _remainNextBreakTime = TimeSpan.Zero;
                BreakTimeTitleText.text = StringTableHelper.FromStringTable("TourneyLobbyNextBreak");
                // Counts down to the break start. 4.5 minutes ahead truncates to 4 and is shown as
                // 5, and under one minute the less-than-a-minute text is shown.
                var minutes = (int)(nextBreakTime - timeDisplay).TotalMinutes;
                if (minutes > 0)
                {
                    BreakTimeRemainingText.text = StringTableHelper.FromStringTable("GameTableTourneyInfoNextBreakInfo", minutes + 1);
                }
                else
                {
                    BreakTimeRemainingText.text = StringTableHelper.FromStringTable("TourneyLobbyLessThanMin", 1);
                }
            }
            else
            {
                // pastTime is negative here, so adding it to BreakDuration gives the time left in
                // the break. A 5-minute break that started 2.5 minutes ago leaves 2.5, which
                // truncates to 2 and is shown as 3.
                var pastTime = nextBreakTime - timeDisplay;
                var breakTimeRemaining = tourneyViewModel.BreakDuration.Value + pastTime;
                if (breakTimeRemaining >= TimeSpan.Zero)
                {
                    // While the break lasts the cached sum is cleared, so the sum is computed
                    // again after this break ends.
                    _remainNextBreakTime = TimeSpan.Zero;
                    BreakTimeTitleText.text = StringTableHelper.FromStringTable("TourneyLobbyBreakTime");
                    var minutes = (int)breakTimeRemaining.TotalMinutes;
                    if (minutes > 0)
                    {
                        BreakTimeRemainingText.text = StringTableHelper.FromStringTable("GameTableTourneyInfoNextBreakInfo", minutes + 1);
                    }
                    else
                    {
                        BreakTimeRemainingText.text = StringTableHelper.FromStringTable("TourneyLobbyLessThanMin", 1);
                    }
                }
                else
                {
                    BreakTimeTitleText.text = StringTableHelper.FromStringTable("TourneyLobbyNextBreak");
                    var level = currentBlindStructure.Level;
                    // Items is indexed so that Items[level] is the entry after the current level.
                    // Past the end of the list the last entry is used, and a matching level means
                    // there is no next level and therefore no further break to count.
                    var nextblindStructureItem = level >= blindStructureInformation.Items.Count
                        ? blindStructureInformation.Items.Last()
                        : blindStructureInformation.Items[level];
                    
                    if (currentBlindStructure.Level == nextblindStructureItem.Level)
                    {
                        BreakTimeRemainingText.text = "-";
                        return;
                    }
                    // _remainNextBreakTime is summed only while it is zero or less, then reused on
                    // later ticks. SetData and every tick before or during a break reset it, so it
                    // is summed once after each break.
                    if (_remainNextBreakTime <= TimeSpan.Zero)
                    {
                        var current = currentBlindStructure.Level;
                        // The range runs from the current level to the next multiple of
                        // breakLevel. With breakLevel 4 and level 6, next is 8, so the loop adds
                        // the durations of Items[5], Items[6] and Items[7].
                        var next = current + (breakLevel - current % breakLevel) % breakLevel;
                        // Only indices below Items.Count are added, so a next break level beyond
                        // the list adds only the levels that exist. Each index i adds the duration
                        // of Items[i - 1], clamped to Items[0].
                        var currentLevel = blindStructureInformation.Items.Count;
                        for (int i = current; i <= next; i++)
                        {
                            if (i < currentLevel)
                            {
                                var getPrevLevel = i - 1 < 0 ? 0 : i - 1;
                                _remainNextBreakTime = _remainNextBreakTime.Add(blindStructureInformation.Items[getPrevLevel].Duration);
                            }
                        }
                    }
                    // breakTimeRemaining is negative here (minus the time since the break ended),
                    // so it takes the elapsed part away from the summed levels. A 30-minute sum
                    // with the break ended 12 minutes ago leaves 18, shown as 19.
                    var remainNextBreakTime = (int)((_remainNextBreakTime + breakTimeRemaining).TotalMinutes);
                    if (remainNextBreakTime > 0)
                    {
                        BreakTimeRemainingText.text = StringTableHelper.FromStringTable("GameTableTourneyInfoNextBreakInfo", remainNextBreakTime + 1);
                    }
                    else
                    {
                        BreakTimeRemainingText.text = StringTableHelper.FromStringTable("TourneyLobbyLessThanMin", 1);
                    }
                }
            }
        }

        /// <summary>
        /// Without blind data, every blind text and the break text show dashes and the next-blind
        /// countdown is hidden.
        /// </summary>
        private void UpdateBlind(TourneyViewModel tourneyViewModel)
        {
            var currentBlindStructure = tourneyViewModel.CurrentBlindStructure.Value;
            var blindStructureInformation = tourneyViewModel.BlindStructureInformation.Value;
            
            if (currentBlindStructure == null || blindStructureInformation == null)
            {
                BreakTimeRemainingText.text = "-";
                CurrentBlindText.text = "-";
                NextBlindText.text = "-";
                NextBlindTimeRemainingText.gameObject.SetActive(false);
                return;
            }
            var level = currentBlindStructure.Level;
            // The next level is chosen the same way as in UpdateBreakTime: Items[level], or the
            // last item when the level is past the end of the list.
            var nextblindStructureItem = level >= blindStructureInformation.Items.Count
                ? blindStructureInformation.Items.Last()
                : blindStructureInformation.Items[level];
            var currentBlind = $"{StringTableHelper.VirtualCurrencyFormatString(currentBlindStructure.SmallBlind, CurrencyFormat.Contraction)}/{StringTableHelper.VirtualCurrencyFormatString(currentBlindStructure.BigBlind, CurrencyFormat.Contraction)}";
            var nextBlind = $"{StringTableHelper.VirtualCurrencyFormatString(nextblindStructureItem.SmallBlind, CurrencyFormat.Contraction)}/{StringTableHelper.VirtualCurrencyFormatString(nextblindStructureItem.BigBlind, CurrencyFormat.Contraction)}";
            // A level with an ante uses the detail template with small blind, big blind and ante.
            // Otherwise the plain small/big form built above is kept.
            if (currentBlindStructure.Ante > 0)
            {
                currentBlind = StringTableHelper.FromStringTable("TourneyStatusViewBlindDetailText",
                    StringTableHelper.VirtualCurrencyFormatString(currentBlindStructure.SmallBlind, CurrencyFormat.Contraction),
                    StringTableHelper.VirtualCurrencyFormatString(currentBlindStructure.BigBlind, CurrencyFormat.Contraction),
                    StringTableHelper.VirtualCurrencyFormatString(currentBlindStructure.Ante, CurrencyFormat.Contraction)
                    );
            }
            if (nextblindStructureItem.Ante > 0)
            {
                nextBlind = StringTableHelper.FromStringTable("TourneyStatusViewBlindDetailText",
                    StringTableHelper.VirtualCurrencyFormatString(nextblindStructureItem.SmallBlind, CurrencyFormat.Contraction),
                    StringTableHelper.VirtualCurrencyFormatString(nextblindStructureItem.BigBlind, CurrencyFormat.Contraction),
                    StringTableHelper.VirtualCurrencyFormatString(nextblindStructureItem.Ante, CurrencyFormat.Contraction)
                    );
            }
            CurrentBlindText.text = currentBlind;
            // When the next item is the current level there is no next blind, so its text shows a
            // dash and its countdown is hidden.
            NextBlindText.text = currentBlindStructure.Level == nextblindStructureItem.Level ? "-" : nextBlind;
            if (currentBlindStructure.Level == nextblindStructureItem.Level)
            {
                NextBlindTimeRemainingText.gameObject.SetActive(false);
                return;
            }
            NextBlindTimeRemainingText.gameObject.SetActive(true);
            // With no breaks, or while the next break is still ahead, the countdown comes straight
            // from the whole minutes the time service returns for NextBlindTime, plus one.
            var breakLevel = tourneyViewModel.BlindStructureInformation.Value.BreakInformation.Level ?? 0;
            if (breakLevel == 0)
            {
                var timeMinutes = ManageObjectFacade.TimeZoneService.GetMinByBetweenTime(tourneyViewModel.NextBlindTime.Value);
                if (timeMinutes > 0)
                {
                    NextBlindTimeRemainingText.text = StringTableHelper.FromStringTable("GameTableTourneyInfoRemainBlindText", timeMinutes + 1);
                }
                else
                {
                    NextBlindTimeRemainingText.text = StringTableHelper.FromStringTable("TourneyLobbyLessThanMin", 1);
                }
                return;
            }
            var nextBreakTime = ManageObjectFacade.TimeZoneService.GetServerToLocaleTime(tourneyViewModel.BreakStartTime.Value);
            var timeDisplay = ManageObjectFacade.TimeZoneService.GetServerDatetime();
            if (nextBreakTime > timeDisplay)
            {
                var timeMinutes = ManageObjectFacade.TimeZoneService.GetMinByBetweenTime(tourneyViewModel.NextBlindTime.Value);
                if (timeMinutes > 0)
                {
                    NextBlindTimeRemainingText.text = StringTableHelper.FromStringTable("GameTableTourneyInfoRemainBlindText", timeMinutes + 1);
                }
                else
                {
                    NextBlindTimeRemainingText.text = StringTableHelper.FromStringTable("TourneyLobbyLessThanMin", 1);
                }
            }
            else
            {
                var passedTime = nextBreakTime - timeDisplay;
                var breakTimeRemaining = tourneyViewModel.BreakDuration.Value + passedTime;
                // During a break the next level starts after the rest of the break plus one full
                // level. A 5-minute break that started 2 minutes ago with a 15-minute level gives
                // -2 + 5 + 15 = 18, shown as 19.
                if (breakTimeRemaining >= TimeSpan.Zero)
                {
                    var remainBlindTime = (int)((nextBreakTime - timeDisplay).TotalMinutes + tourneyViewModel.BreakDuration.Value.TotalMinutes + currentBlindStructure.Duration.TotalMinutes);
                    if (remainBlindTime > 0)
                    {
                        NextBlindTimeRemainingText.text = StringTableHelper.FromStringTable("GameTableTourneyInfoRemainBlindText", remainBlindTime + 1);
                    }
                    else
                    {
                        NextBlindTimeRemainingText.text = StringTableHelper.FromStringTable("TourneyLobbyLessThanMin", 1);
                    }
                }
                else
                {
                    // After the break ends, the countdown uses NextBlindTime converted to local
                    // time.
                    var nextBlindTime = ManageObjectFacade.TimeZoneService.GetServerToLocaleTime(tourneyViewModel.NextBlindTime.Value);
                    if (timeDisplay > nextBlindTime)
                    {
                        // Once the server time is past the converted next-blind time, the model's
                        // NextBlindTime is moved forward by the current level's duration. The
                        // remaining time below still uses the value read before that step, so that
                        // tick shows the less-than-a-minute text.
                        tourneyViewModel.NextBlindTime.Value = tourneyViewModel.NextBlindTime.Value
                            .Add(tourneyViewModel.CurrentBlindStructure.Value.Duration);
                    }
                    var remainBlindTime = (int)(nextBlindTime - timeDisplay).TotalMinutes;
                    if (remainBlindTime > 0)
                    {
                        NextBlindTimeRemainingText.text = StringTableHelper.FromStringTable("GameTableTourneyInfoRemainBlindText", remainBlindTime + 1);
                    }
                    else
                    {
                        NextBlindTimeRemainingText.text = StringTableHelper.FromStringTable("TourneyLobbyLessThanMin", 1);
                    }
                }
            }
        }

        /// <summary>
        /// Returns early when nothing is held. Clearing the field means a second call does nothing
        /// until SetData creates a new group.
        /// </summary>
        private void DisposeTourney()
        {
            if (_disposable == null) return;
            _disposable.Dispose();
            _disposable = null;
        }
    }
}
