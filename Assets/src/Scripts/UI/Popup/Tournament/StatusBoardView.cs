/*
 * Shows a tournament's status board, switching between registration, running and completed panels
 * and refreshing their texts. UpdateTourney binds a view model once per tournament id. It tears
 * down earlier subscriptions and starts a one-second tick that calls UpdateEntryStatus and
 * UpdateStatusGameObject while the object is active in the hierarchy. It also watches the local
 * player, so rank and drop-out changes reach UpdateMyPlace. In the running state, UpdateBreakTime
 * and UpdateBlind derive countdowns from the break start, the break duration, the next blind time
 * and the list of blind levels, and they share the cached sum in _remainNextBreakTime across
 * ticks.
 */
using System;
using System.Linq;
using Assets.Scripts.Common;
using Assets.Scripts.GameDataModels.Tourney;
using Assets.Scripts.ManageObject;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.Util;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Norsatix.Services.Protocol;
using TextExtension = Assets.Scripts.Util.TextExtension;

namespace Assets.Scripts.UI.Popup.Tournament
{
    public class StatusBoardView : MonoBehaviour
    {
        #region [StatusGroup]

        [Header("[StatusGroup]")]
        public GameObject RegistrationGameObject;
        public GameObject RunningGameObject;
        public GameObject ComplatedGameObject;

        #endregion

        #region [RegistrationGroup]

        [Header("[RegistrationGroup]")]
        public Image TourneyBrandImage;

        /// <summary>
        /// Used when the tourney service returns no brand sprite for the tournament's brand id.
        /// </summary>
        public Sprite DefaultBrandImage;
        public TextExtension StartingChipsText;

        #endregion

        #region [RunningGroup]

        [Header("[RunningGroup]")]
        public TextExtension PlayersText;
        /// <summary>
        /// Shows "-" whenever the place is 0, which also happens on each tournament switch and each
        /// local player change.
        /// </summary>
        public TextExtension PlayerRankText;
        public TextExtension BreakTimeTitleText;
        public TextExtension BreakTimeRemainingText;
        public TextExtension CurrentBlindText;
        public TextExtension NextBlindTimeRemainingText;
        public TextExtension NextBlindText;

        #endregion

        #region [ComplatedGroup]

        [Header("[ComplatedGroup]")]
        public Image WinnerPlayerAvatarImage;

        public TextExtension WinnerPlayerNameText;
        public TextExtension WinnerPlayerPrize;

        #endregion

        /// <summary>
        /// Owns every subscription for the current tournament, including _localPlayerDisposable; it
        /// is null before the first bind and after Dispose.
        /// </summary>
        private CompositeDisposable _disposable;
        private TourneyViewModel _tourneyViewModel;
        /// <summary>
        /// Holds the subscriptions for the current local player; assigning a new value disposes the
        /// previous player's subscriptions.
        /// </summary>
        private SerialDisposable _localPlayerDisposable;

        /// <summary>
        /// Summed blind durations up to the next break. It is only summed while the value is zero
        /// or less; once positive it is reused on later ticks until a break or a tournament switch clears it.
        /// </summary>
        private TimeSpan _remainNextBreakTime = TimeSpan.Zero;

        #region UnityMethod

        /// <summary>
        /// Tears down the subscriptions when the component is destroyed; the interval is also tied
        /// to the GameObject through AddTo.
        /// </summary>
        private void OnDestroy()
        {
            this.Dispose();
        }

        #endregion

        /// <summary>
        /// Behaves the same as UpdateTourney, including its early return for the same tournament
        /// id.
        /// </summary>
        public void SetData(TourneyViewModel data)
        {
            this.UpdateTourney(data);
        }

        public void UpdateTourney(TourneyViewModel tourneyViewModel)
        {
            if (tourneyViewModel == null)
                return;

            // Rebinding the same tournament id is ignored, so the running subscriptions and the
            // cached break sum survive repeated calls with another model object for that id.
            if (_tourneyViewModel != null)
            {
                if (_tourneyViewModel.TourneyId.Equals(tourneyViewModel.TourneyId))
                    return;
            }

            // Order matters: the old subscriptions go first, then a fresh composite owns a fresh
            // serial holder, so disposing _disposable later also clears the local player's
            // subscriptions.
            this.Dispose();
            _disposable = new CompositeDisposable();
            _localPlayerDisposable = new SerialDisposable();
            _disposable.Add(_localPlayerDisposable);
            // Cleared so the next break sum is recomputed from the new tournament's levels.
            _remainNextBreakTime = TimeSpan.Zero;

            this._tourneyViewModel = tourneyViewModel;
            {
                // Interval Task
                _disposable.Add(Observable.Interval(TimeSpan.FromSeconds(1)).Where(_ => gameObject.activeInHierarchy)
                    .Subscribe(_ =>
                    {
                        // Entry texts are updated first, then the panels are toggled; the Where
                        // filter skips ticks while the board or a parent is inactive, so nothing
                        // refreshes while it is hidden.
                        this.UpdateEntryStatus(tourneyViewModel);
                        this.UpdateStatusGameObject(tourneyViewModel);
                    })
                    .AddTo(gameObject));

                // Check dropped out.
                tourneyViewModel.LocalTourneyPlayer
                    .ObserveEveryValueChanged(v => v.Value)
                    .Subscribe(OnLocalTourneyPlayerChanged)
                    .AddTo(_disposable);
            }

            // Refreshes at once so the board does not wait for the first one-second tick.
            this.UpdateStatusGameObject(tourneyViewModel);
            this.UpdateEntryStatus(tourneyViewModel);

            // Rank starts as "-"; the Running branch or the place subscription fills it in later.
            this.UpdateMyPlace(0);
        }

        /// <summary>
        /// Repeated calls do nothing after the first, because the field is set to null.
        /// </summary>
        private void Dispose()
        {
            if (_disposable != null)
            {
                _disposable.Dispose();
                _disposable = null;
            }
        }

        private void UpdateEntryStatus(TourneyViewModel tourneyViewModel)
        {
            if (tourneyViewModel == null)
                return;

            // Each status fills only its own panel's widgets; statuses not listed here change no
            // text.
            switch (tourneyViewModel.TourneyEntryStatus.Value)
            {
                case TourneyEntryStatus.Announced:
                case TourneyEntryStatus.RegistrationStarted:
                    {
                        // The starting chips text needs the current level's small and big blind;
                        // without that level the panel shows "-".
                        if (tourneyViewModel.CurrentBlindStructure == null ||
                            tourneyViewModel.CurrentBlindStructure.Value == null)
                        {
                            this.StartingChipsText.text = "-";
                        }
                        else
                        {
                            this.StartingChipsText.text = StringTableHelper.FromStringTable("Tourney_StartChips_With",
                                StringTableHelper.VirtualCurrencyFormatString(
                                    tourneyViewModel.CurrentBlindStructure.Value.SmallBlind, CurrencyFormat.Contraction),
                                StringTableHelper.VirtualCurrencyFormatString(
                                    tourneyViewModel.CurrentBlindStructure.Value.BigBlind, CurrencyFormat.Contraction),
                                StringTableHelper.VirtualCurrencyFormatString(tourneyViewModel.StartingChips,
                                    CurrencyFormat.Contraction));
                        }

                        var brandImage =
                            ManageObjectFacade.TourneyService.GetTourneyLobbyBrandImage(tourneyViewModel.TourneyBrandId);
                        // Unity's overloaded null check on Sprite also treats a destroyed sprite
                        // as missing, so the default is used in that case too.
                        this.TourneyBrandImage.sprite = brandImage != null ? brandImage : this.DefaultBrandImage;
                    }
                    break;
                case TourneyEntryStatus.Running:
                    {
                        this.PlayersText.text = string.Format("{0}/{1}",
                            tourneyViewModel.RemainingPlayerCount.Value.ToString("##,##0"),
                            tourneyViewModel.PlayerCount.Value.ToString("##,##0"));

                        // The rank is refreshed from Place on every tick here as well, independent
                        // of the place subscription that is skipped on TwoacePc.
                        if (tourneyViewModel.LocalTourneyPlayer.Value != null)
                        {
                            this.UpdateMyPlace(tourneyViewModel.LocalTourneyPlayer.Value.Place.Value);
                        }

                        // Break time runs before blinds; when blind data is missing,
                        // UpdateBreakTime leaves its text alone and UpdateBlind sets
                        // BreakTimeRemainingText to "-".
                        this.UpdateBreakTime(tourneyViewModel);
                        this.UpdateBlind(tourneyViewModel);
                    }
                    break;
                case TourneyEntryStatus.Completed:
                    {
                        // The winner is the first entry whose player has Place 1; when none
                        // matches, the null branch below shows dashes.
                        var player = tourneyViewModel.AllPlayers.FirstOrDefault(entry =>
                            entry.Value.Place.Value.Equals(1)).Value;
                        if (player == null)
                        {
                            this.WinnerPlayerNameText.text = "-";
                            this.WinnerPlayerPrize.text = "-";
                        }
                        else
                        {
                            this.WinnerPlayerAvatarImage.sprite =
                                ManageObjectFacade.SpritePool.GetAvatarSpriteById(player.AvatarId);
                            this.WinnerPlayerNameText.text = player.NickName;
                            this.WinnerPlayerPrize.text = StringTableHelper
                                .CurrencyFormatString(player.AwardedMoney.Value, CurrencyFormat.All);
                        }

                        // The avatar is hidden rather than cleared when there is no winner.
                        this.WinnerPlayerAvatarImage.gameObject.SetActive(player != null);
                    }
                    break;
            }
        }

        private void OnLocalTourneyPlayerChanged(TourneyPlayerViewModel tourneyPlayer)
        {
            // Uses a fresh composite for each player; assigning it to the serial holder disposes
            // the previous player's subscriptions.
            var playerDisposable = new CompositeDisposable();
            _localPlayerDisposable.Disposable = playerDisposable;
            // Rank goes to "-" until the new player's place arrives.
            this.UpdateMyPlace(0);
            if (tourneyPlayer == null)
                return;

            // Place tracking is skipped on the TwoacePc project version; there the Running tick
            // still updates the rank from Place each second.
            if (!NonMonoInstance<ServiceProvider>.Instance.ProjectVersion.Equals(ProjectVersion.TwoacePc))
            {
                // Check Place Changed.
                tourneyPlayer.Place.ObserveEveryValueChanged(v => v.Value)
                    .Subscribe(place => { this.UpdateMyPlace(place, tourneyPlayer.IsDroppedOut.Value); })
                    .AddTo(playerDisposable);
            }

            // Check DroppedOut
            if (tourneyPlayer.IsDroppedOutByNotify.Value == false)
            {
                // Subscribes only while the notify flag is still false; the Where passes only
                // changes to true, and each one calls OnDroppedOut.
                tourneyPlayer.IsDroppedOutByNotify
                    .ObserveEveryValueChanged(v => v.Value)
                    .Where(x => x)
                    .Subscribe(OnDroppedOut)
                    .AddTo(playerDisposable);
            }
        }

        /// <summary>
        /// Place 0 means no rank and shows "-"; any other value goes through PlaceString.
        /// </summary>
        private void UpdateMyPlace(int place, bool isDroppedOut = false)
        {
            if (place == 0)
            {
                this.PlayerRankText.text = "-";
                return;
            }

            if (isDroppedOut)
            {
                this.PlayerRankText.text = StringTableHelper.PlaceString(place);
            }
            else
            {
                this.PlayerRankText.text = StringTableHelper.PlaceString(place);
            }
        }

        private void UpdateStatusGameObject(TourneyViewModel tourneyViewModel)
        {
            if (tourneyViewModel == null)
                return;

            var status = tourneyViewModel.TourneyEntryStatus.Value;
            // Announced and RegistrationStarted share the registration panel; any other status
            // value hides all three roots.
            this.RegistrationGameObject.SetActive(status.Equals(TourneyEntryStatus.Announced) ||
                                                  status.Equals(TourneyEntryStatus.RegistrationStarted));
            this.RunningGameObject.SetActive(status.Equals(TourneyEntryStatus.Running));
            this.ComplatedGameObject.SetActive(status.Equals(TourneyEntryStatus.Completed));
        }

        /// <summary>
        /// Ignores false and reads the place from the view model's current local player rather than
        /// from the event.
        /// </summary>
        private void OnDroppedOut(bool isDroppedOut)
        {
            if (!isDroppedOut)
                return;

            if (_tourneyViewModel.LocalTourneyPlayer.Value == null)
                return;

            this.UpdateMyPlace(_tourneyViewModel.LocalTourneyPlayer.Value.Place.Value, isDroppedOut);
        }

        private void UpdateBreakTime(TourneyViewModel tourneyViewModel)
        {
            // Both the current level and the structure must be known; otherwise the break text is
            // left as it was.
            TourneyBlindStructureItem currentItem = tourneyViewModel.CurrentBlindStructure.Value;
            TourneyBlindStructureInformation blindInformation = tourneyViewModel.BlindStructureInformation.Value;
            if (currentItem == null || blindInformation == null)
                return;

            // A null break level is treated as 0, meaning the structure has no breaks.
            int breakLevel = tourneyViewModel.BlindStructureInformation.Value.BreakInformation.Level ?? 0;
            if (breakLevel == 0)
            {
                this.BreakTimeTitleText.text = StringTableHelper.FromStringTable("TourneyLobbyNextBreak");
                this.BreakTimeRemainingText.text = "-";
                return;
            }

            // The converted break start is compared with the time zone service's
            // GetServerDatetime, which is used as now.
            var nextBreakTime =
                ManageObjectFacade.TimeZoneService.GetServerToLocaleTime(tourneyViewModel.BreakStartTime.Value);
            var localeNow = ManageObjectFacade.TimeZoneService.GetServerDatetime();
            // Three phases follow: before the break starts, inside the break, and after it.
            if (nextBreakTime > localeNow)
            {
                this.BreakTimeTitleText.text = StringTableHelper.FromStringTable("TourneyLobbyNextBreak");
                // The cache is cleared here so the post-break sum is recomputed once the break is
                // over.
                _remainNextBreakTime = TimeSpan.Zero;
                // Minutes are truncated and shown plus one, so 4 minutes 30 seconds gives 4 and
                // reads 5; under a minute falls to the less-than-one-minute text.
                int min = (int)(nextBreakTime - localeNow).TotalMinutes;
                if (min > 0)
                {
                    this.BreakTimeRemainingText.text =
                        StringTableHelper.FromStringTable("GameTableTourneyInfoNextBreakInfo", min + 1);
                }
                else
                {
                    this.BreakTimeRemainingText.text =
                        StringTableHelper.FromStringTable("TourneyLobbyLessThanMin", 1);
                }
            }
            else
            {
                // remainTime is zero or negative here; adding the break duration gives the time
                // left in the break, so a 10 minute break started 3.5 minutes ago leaves 6.5,
                // shown as 7.
                TimeSpan remainTime = nextBreakTime - localeNow;
                TimeSpan betweenTime = tourneyViewModel.BreakDuration.Value + remainTime;
                if (betweenTime >= TimeSpan.Zero)
                {
                    this.BreakTimeTitleText.text = StringTableHelper.FromStringTable("TourneyLobbyBreakTime");
                    _remainNextBreakTime = TimeSpan.Zero;
                    var min = (int)(betweenTime).TotalMinutes;
                    if (min > 0)
                    {
                        this.BreakTimeRemainingText.text =
                            StringTableHelper.FromStringTable("GameTableTourneyInfoNextBreakInfo", min + 1);
                    }
                    else
                    {
                        this.BreakTimeRemainingText.text =
                            StringTableHelper.FromStringTable("TourneyLobbyLessThanMin", 1);
                    }
                }
                else
                {
                    // After the break, betweenTime is negative and equals how long ago the break
                    // ended.
                    this.BreakTimeTitleText.text = StringTableHelper.FromStringTable("TourneyLobbyNextBreak");

                    // Level is 1-based, so Items[Level] is the level after the current one; at or
                    // past the end the last item is used, and equal levels mean there is no next
                    // level.
                    int currentIndex = currentItem.Level;
                    TourneyBlindStructureItem nextItem = currentIndex >= blindInformation.Items.Count
                        ? blindInformation.Items.Last()
                        : blindInformation.Items[currentIndex];
                    if (currentItem.Level == nextItem.Level)
                    {
                        this.BreakTimeRemainingText.text = "-";
                        return;
                    }

                    if (_remainNextBreakTime <= System.TimeSpan.Zero)
                    {
                        // When the current level is already a multiple of breakLevel, end equals
                        // start and only the current level's own item is added, so start 8 with
                        // breakLevel 4 adds just Items[7].
                        int start = currentItem.Level;
                        // For example, start 5 with breakLevel 4 gives end 8. The loop then adds
                        // Items[4] to Items[7], and any j at or beyond the item count is skipped.
                        int end = start + (breakLevel - start % breakLevel) % breakLevel;
                        int itemCount = blindInformation.Items.Count;

                        for (int j = start; j <= end; j++)
                        {
                            if (j < itemCount)
                            {
                                // j is a 1-based level, so j - 1 is its list index; the clamp maps
                                // level 0 to index 0.
                                int j2 = (j - 1);
                                j2 = j2 < 0 ? 0 : j2;

                                _remainNextBreakTime =
                                    _remainNextBreakTime.Add(blindInformation.Items[j2].Duration);
                            }
                        }
                    }

                    // The summed level time plus the negative time since the break ended; 40
                    // minutes summed and a break that ended 12 minutes ago give 28, shown as 29.
                    int min = (int)(_remainNextBreakTime + betweenTime).TotalMinutes;
                    if (min > 0)
                    {
                        this.BreakTimeRemainingText.text =
                            StringTableHelper.FromStringTable("GameTableTourneyInfoNextBreakInfo", min + 1);
                    }
                    else
                    {
                        this.BreakTimeRemainingText.text =
                            StringTableHelper.FromStringTable("TourneyLobbyLessThanMin", 1);
                    }
                }
            }
        }

        private void UpdateBlind(TourneyViewModel tourneyViewModel)
        {
            var currentItem = tourneyViewModel.CurrentBlindStructure.Value;
            var blindInformation = tourneyViewModel.BlindStructureInformation.Value;
            // Without a level or a structure, the running panel's blind and break texts show "-"
            // and the next-blind countdown is hidden.
            if (currentItem == null || blindInformation == null)
            {
                this.BreakTimeRemainingText.text = "-";
                this.CurrentBlindText.text = "-";
                this.NextBlindText.text = "-";
                this.NextBlindTimeRemainingText.gameObject.SetActive(false);
                return;
            }

            int currentIndex = currentItem.Level;
            // Uses the same next-level lookup as UpdateBreakTime, with the same 1-based indexing
            // and clamp to the last item.
            var nextItem = currentIndex >= blindInformation.Items.Count
                ? blindInformation.Items.Last()
                : blindInformation.Items[currentIndex];

            string currentBlind = string.Format("{0}/{1}",
                StringTableHelper.VirtualCurrencyFormatString(currentItem.SmallBlind, CurrencyFormat.Contraction),
                StringTableHelper.VirtualCurrencyFormatString(currentItem.BigBlind, CurrencyFormat.Contraction));
            string nextBlind = string.Format("{0}/{1}",
                StringTableHelper.VirtualCurrencyFormatString(nextItem.SmallBlind, CurrencyFormat.Contraction),
                StringTableHelper.VirtualCurrencyFormatString(nextItem.BigBlind, CurrencyFormat.Contraction));

            // A positive ante switches to the detail string that carries small blind, big blind
            // and ante; otherwise the text stays a plain "SB/BB".
            if (currentItem.Ante > 0)
            {
                currentBlind = StringTableHelper.FromStringTable("TourneyStatusViewBlindDetailText",
                    StringTableHelper.VirtualCurrencyFormatString(currentItem.SmallBlind,
                        CurrencyFormat.Contraction),
                    StringTableHelper.VirtualCurrencyFormatString(currentItem.BigBlind, CurrencyFormat.Contraction),
                    StringTableHelper.VirtualCurrencyFormatString(currentItem.Ante,
                        CurrencyFormat.Contraction));
            }

            if (nextItem.Ante > 0)
            {
                nextBlind = StringTableHelper.FromStringTable("TourneyStatusViewBlindDetailText",
                    StringTableHelper.VirtualCurrencyFormatString(nextItem.SmallBlind,
                        CurrencyFormat.Contraction),
                    StringTableHelper.VirtualCurrencyFormatString(nextItem.BigBlind, CurrencyFormat.Contraction),
                    StringTableHelper.VirtualCurrencyFormatString(nextItem.Ante,
                        CurrencyFormat.Contraction));
            }

            this.CurrentBlindText.text = currentBlind;
            this.NextBlindText.text = currentItem.Level == nextItem.Level ? "-" : nextBlind;

            // At the last level there is no next blind, so its countdown is hidden.
            if (currentItem.Level == nextItem.Level)
            {
                this.NextBlindTimeRemainingText.gameObject.SetActive(false);
                return;
            }

            this.NextBlindTimeRemainingText.gameObject.SetActive(true);

            // With no breaks, the countdown is the minutes to NextBlindTime from the time zone
            // service, shown plus one.
            int breakLevel = tourneyViewModel.BlindStructureInformation.Value.BreakInformation.Level ?? 0;
            if (breakLevel == 0)
            {
                int min = ManageObjectFacade.TimeZoneService.GetMinByBetweenTime(tourneyViewModel.NextBlindTime.Value);
                if (min > 0)
                {
                    this.NextBlindTimeRemainingText.text =
                        StringTableHelper.FromStringTable("GameTableTourneyInfoRemainBlindText", min + 1);
                }
                else
                {
                    this.NextBlindTimeRemainingText.text =
                        StringTableHelper.FromStringTable("TourneyLobbyLessThanMin", 1);
                }
            }
            else
            {
                var breakTime =
                    ManageObjectFacade.TimeZoneService.GetServerToLocaleTime(tourneyViewModel.BreakStartTime.Value);
                var localeNow = ManageObjectFacade.TimeZoneService.GetServerDatetime();
                // Before the break starts, the next blind time is used as it is.
                if (breakTime > localeNow)
                {
                    int min = ManageObjectFacade.TimeZoneService.GetMinByBetweenTime(tourneyViewModel.NextBlindTime.Value);
                    if (min > 0)
                    {
                        this.NextBlindTimeRemainingText.text =
                            StringTableHelper.FromStringTable("GameTableTourneyInfoRemainBlindText", min + 1);
                    }
                    else
                    {
                        this.NextBlindTimeRemainingText.text =
                            StringTableHelper.FromStringTable("TourneyLobbyLessThanMin", 1);
                    }
                }
                else
                {
                    TimeSpan remainTime = breakTime - localeNow;
                    TimeSpan betweenTime = tourneyViewModel.BreakDuration.Value + remainTime;
                    if (betweenTime >= TimeSpan.Zero)
                    {
                        // Inside the break, the next blind comes after the rest of the break plus
                        // a full current level; a 10 minute break started 2 minutes ago and a 15
                        // minute level give -2 + 10 + 15 = 23, shown as 24.
                        int min2 = (int)((breakTime - localeNow).TotalMinutes +
                                         tourneyViewModel.BreakDuration.Value.TotalMinutes +
                                         currentItem.Duration.TotalMinutes);
                        if (min2 > 0)
                        {
                            this.NextBlindTimeRemainingText.text =
                                StringTableHelper.FromStringTable("GameTableTourneyInfoRemainBlindText", min2 + 1);
                        }
                        else
                        {
                            this.NextBlindTimeRemainingText.text =
                                StringTableHelper.FromStringTable("TourneyLobbyLessThanMin", 1);
                        }
                    }
                    else
                    {
                        // After the break, the countdown follows NextBlindTime converted to local
                        // time.
                        var nextBlindTime =
                            ManageObjectFacade.TimeZoneService.GetServerToLocaleTime(
                                tourneyViewModel.NextBlindTime.Value);
                        // Once now passes it, the view model's NextBlindTime is moved forward by
                        // the current level's duration. The minutes below still use the value read
                        // before the move, so this tick shows the less-than-one-minute text and
                        // the next tick counts toward the advanced time.
                        if (localeNow > nextBlindTime)
                        {
                            tourneyViewModel.NextBlindTime.Value = tourneyViewModel.NextBlindTime.Value.Add(
                                tourneyViewModel.CurrentBlindStructure.Value.Duration);
                        }

                        int min = (int)(nextBlindTime - localeNow).TotalMinutes;
                        if (min > 0)
                        {
                            this.NextBlindTimeRemainingText.text =
                                StringTableHelper.FromStringTable("GameTableTourneyInfoRemainBlindText", min + 1);
                        }
                        else
                        {
                            this.NextBlindTimeRemainingText.text =
                                StringTableHelper.FromStringTable("TourneyLobbyLessThanMin", 1);
                        }
                    }
                }
            }
        }
    }
}
