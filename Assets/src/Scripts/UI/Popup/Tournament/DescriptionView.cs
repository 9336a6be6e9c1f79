/*
 * Fills a tournament detail panel from a TourneyViewModel, writing each assigned text once per
 * tournament id and skipping any field left unassigned in the inspector. Late registration and
 * break texts depend on blind structure data that may arrive later. They start as "-" and are
 * rewritten by a UniRx subscription whenever BlindStructureInformation.Value changes. That
 * subscription sits in a CompositeDisposable, which is disposed when a different tournament is
 * shown or the object is destroyed. GetLateRegirationTimeString and UpdateBreakInformation turn
 * the blind levels and break settings into a local closing time and a break schedule text.
 */
using System;
using System.Linq;
using UnityEngine;
using Norsatix.Services.Protocol;
using Weltador.Common;
using UniRx;
using Assets.Scripts.ManageObject;
using Assets.Scripts.Util;
using Assets.Scripts.GameDataModels.Tourney;

namespace Assets.Scripts.UI.Popup.Tournament
{
    public class DescriptionView : MonoBehaviour
    {
        public TextExtension Game;
        public TextExtension Format;
        public TextExtension BuyIn;
        public TextExtension LateReg;

        public TextExtension Rebuy;
        public TextExtension AddOn;
        public TextExtension MinPlayers;
        public TextExtension MaxPlayers;
        public TextExtension BreakTime;
        public TextExtension StartingChips;

        /// <summary>
        /// Holds the blind structure subscription for the current tournament; null before the first
        /// UpdateTourney and after Dispose.
        /// </summary>
        CompositeDisposable _disposable;
        /// <summary>
        /// The tournament last shown; its TourneyId is compared to skip redrawing the same
        /// tournament.
        /// </summary>
        TourneyViewModel _tourneyViewModel;

        void OnDestroy()
        {
            // Disposing here stops the per-frame blind structure observer from writing to the
            // texts of a destroyed view.
            Dispose();
        }

        /// <summary>
        /// 대회 정보
        /// </summary>
        public void SetData(TourneyViewModel data)
        {
            // Only forwards, so it shares the same-id early return of UpdateTourney.
            UpdateTourney(data);
        }

        public void UpdateTourney(TourneyViewModel tourneyViewModel)
        {
            if (tourneyViewModel == null)
                return;

            if (_tourneyViewModel != null)
            {
                // A model with the same TourneyId returns here even when it is a different
                // instance, so static texts are not refreshed and the existing subscription keeps
                // reading the model it captured first.
                if (_tourneyViewModel.TourneyId.Equals(tourneyViewModel.TourneyId))
                    return;
            }

            // The old subscription is disposed before the field is replaced, otherwise it would
            // keep writing the previous tournament's values into LateReg and BreakTime.
            Dispose();

            _disposable = new CompositeDisposable();
            _tourneyViewModel = tourneyViewModel;

            if (Game != null)
            {
                // The string table key is LimitType and GameType joined with no separator.
                Game.text = StringTableHelper.FromStringTable(string.Format("{0}{1}", tourneyViewModel.LimitType, tourneyViewModel.GameType));
            }

            if (Format != null)
            {
                Format.text = TourneyViewModel.GetFormatInfo(tourneyViewModel);
            }

            if (BuyIn != null)
            {
                // Cash is checked first, so it wins when both buy-in types are present; with
                // neither, BuyIn keeps whatever it showed before.
                if (tourneyViewModel.HasBuyInType(TourneyBuyInType.Cash))
                {
                    BuyIn.text = tourneyViewModel.IsFreeroll ? StringTableHelper.FromStringTable("TourneyBrandFreeRoll")
                                                             : StringTableHelper.CurrencyFormatString(tourneyViewModel.BuyInTotal, CurrencyFormat.Contraction);
                }
                else if (tourneyViewModel.HasBuyInType(TourneyBuyInType.Ticket))
                {
                    BuyIn.text = StringTableHelper.FromStringTable("TourneyTicket");
                }
            }
            if (LateReg != null)
            {
                // Placeholders shown until a blind structure is available.
                LateReg.text = "-";
                BreakTime.text = "-";

                // ObserveEveryValueChanged checks Value every frame and emits when it changes, so
                // a structure that loads after the panel opens still fills these texts.
                tourneyViewModel
                    .BlindStructureInformation
                    .ObserveEveryValueChanged(v => v.Value)
                    .Subscribe(blindStructureInformation =>
                    {
                        if (blindStructureInformation == null)
                            return;

                        // LateRegistration is otherwise used as the last level open for late
                        // entry; exactly 999 selects the TourneyLateRegUnlimit text instead of a
                        // computed time.
                        LateReg.text = tourneyViewModel.LateRegistration.Equals(999) ?
                                                   StringTableHelper.FromStringTable("TourneyLateRegUnlimit") :
                                                   GetLateRegirationTimeString(tourneyViewModel);

                        // The first item's duration is passed as the length of one level, so
                        // level-based break spacing assumes every level is that long.
                        UpdateBreakInformation(blindStructureInformation.BreakInformation,
                                               (int)blindStructureInformation.Items[0].Duration.TotalMinutes);
                    })
                    .AddTo(_disposable);
            }

            if (Rebuy != null)
            {
                // Either the unlimited flag or a RebuyCount of -999 selects the unlimited text,
                // whose format takes no count argument.
                if (tourneyViewModel.IsUnlimitedRebuyTourney || tourneyViewModel.RebuyCount.Equals(-999))
                {
                    Rebuy.text = StringTable.Format("UnlimitedRebuy",
                                                    StringTableHelper.CurrencyFormatString(tourneyViewModel.RebuyAmount, CurrencyFormat.Contraction),
                                                    StringTableHelper.VirtualCurrencyFormatString(tourneyViewModel.RebuyChips, CurrencyFormat.Contraction),
                                                    tourneyViewModel.RebuyPeriodLevel);
                }
                else if (tourneyViewModel.IsRebuyTourney)
                {
                    Rebuy.text = StringTable.Format("Tourney_Rebuy_Info",
                                                    tourneyViewModel.RebuyCount,
                                                    StringTableHelper.CurrencyFormatString(tourneyViewModel.RebuyAmount, CurrencyFormat.Contraction),
                                                    StringTableHelper.VirtualCurrencyFormatString(tourneyViewModel.RebuyChips, CurrencyFormat.Contraction),
                                                    tourneyViewModel.RebuyPeriodLevel);
                }
                else
                {
                    Rebuy.text = "-";
                }
            }
            if (AddOn != null)
            {
                if (tourneyViewModel.IsAddOnTourney)
                {
                    // The add-on text gets one more than RebuyPeriodLevel, e.g. 6 becomes 7.
                    AddOn.text = StringTable.Format("Tourney_Addon_Info",
                                                    StringTableHelper.CurrencyFormatString(tourneyViewModel.AddOnAmount, CurrencyFormat.Contraction),
                                                    StringTableHelper.VirtualCurrencyFormatString(tourneyViewModel.AddOnChips, CurrencyFormat.Contraction),
                                                    tourneyViewModel.RebuyPeriodLevel + 1);
                }
                else
                {
                    AddOn.text = "-";
                }
            }
            if (MinPlayers != null)
            {
                // The format groups thousands, e.g. 1500 shows as 1,500; with no 0 placeholder, a
                // value of 0 gives an empty string.
                MinPlayers.text = tourneyViewModel.MinPlayer.ToString("##,###");
            }
            if (MaxPlayers != null)
            {
                MaxPlayers.text = tourneyViewModel.MaxPlayer.ToString("##,###");
            }
            if (StartingChips != null)
            {
                StartingChips.text = tourneyViewModel.StartingChips.ToString("##,###");
            }
        }

        /// <summary>
        /// The null check and reset let OnDestroy and UpdateTourney both call this in any order.
        /// </summary>
        void Dispose()
        {
            if (_disposable == null)
                return;
            _disposable.Dispose();
            _disposable = null;
        }

        /// <summary>
        /// 블라인드 Break 정보
        /// </summary>
        void UpdateBreakInformation(TourneyBreakInformation breakInfo, int levelDuration)
        {
            // Fills BreakTime from the break settings. The GameTime type shows Term and Duration
            // in minutes. Any other type spaces breaks by level, e.g. Level 4 with 15-minute
            // levels gives every 60 minutes.
            if (BreakTime != null)
            {
                // A tournament without break information shows "-".
                if (breakInfo == null)
                {
                    BreakTime.text = "-";
                    return;
                }

                if (breakInfo.Type == TourneyBreakType.GameTime)
                {
                    BreakTime.text = breakInfo.Term.HasValue ? StringTableHelper.FromStringTable("TourneyInfoViewEveryMins", breakInfo.Term.Value.TotalMinutes, breakInfo.Duration.TotalMinutes) : "-";
                }
                else
                {
                    // A missing Level, or a Level of zero or less, shows "-".
                    BreakTime.text = breakInfo.Level.HasValue && breakInfo.Level > 0 ? StringTableHelper.FromStringTable("TourneyInfoViewEveryLevel", breakInfo.Level * levelDuration, breakInfo.Duration.TotalMinutes) : "-";
                }
            }
        }

        /// <summary>
        /// Returns the local time when late registration closes. This is the start time plus the
        /// durations of all levels up to LateRegistration, plus the breaks expected in that span;
        /// it returns an empty string if no blind structure has arrived.
        /// </summary>
        string GetLateRegirationTimeString(TourneyViewModel tourneyViewModel)
        {
            if (tourneyViewModel.BlindStructureInformation.Value == null)
                return string.Empty;

            var startTime = tourneyViewModel.StartTime.ToLocalTime();
            // Example: six 20-minute levels with LateRegistration 6 sum to 120 minutes, so a 20:00
            // start becomes 22:00 before breaks.
            var parseDurtion = tourneyViewModel.BlindStructureInformation.Value.Items
                                .Where(v => v.Level <= tourneyViewModel.LateRegistration)
                                .Sum(v => v.Duration.TotalMilliseconds);

            //대회의 시작시간 + 등록 제한을 둔 Level 총 시간
            startTime = startTime.AddMilliseconds(parseDurtion);

            //Type을 체크해서 Break Time 을 등록 제한 총시간에 더해준다.
            var breakInformation = tourneyViewModel.BlindStructureInformation.Value.BreakInformation;
            // Break minutes to add; stays 0 when there is no break information or its Term or
            // Level is unset.
            var totalGameTime = 0;

            // This branch counts breaks over the length of the levels up to LateRegistration.
            // Partial break periods count proportionally, e.g. 300 minutes with
            // Term 60 and Duration 5 adds 25.
            if (breakInformation != null && breakInformation.Type == TourneyBreakType.GameTime)
            {
                var totalTime = 0;
                tourneyViewModel.BlindStructureInformation.Value.Items
                    .Where(v => v.Level <= tourneyViewModel.LateRegistration).ToList().ForEach(item =>
                {
                    totalTime += (int)item.Duration.TotalMinutes;
                });

                if (breakInformation.Term.HasValue)
                    totalGameTime = (int)((totalTime / breakInformation.Term.Value.TotalMinutes) * breakInformation.Duration.TotalMinutes);
            }
            else if (breakInformation != null)
            {
                // Level-based breaks: one break every Level levels, each level taken as long as
                // the first item.
                var durationSum = (int)(tourneyViewModel.BlindStructureInformation.Value.Items
                                    .Where(v => v.Level <= tourneyViewModel.LateRegistration)
                                    .Sum(v => v.Duration.TotalMinutes));

                if (breakInformation.Level.HasValue && breakInformation.Level > 0)
                {
                    // Example: Level 4 with 15-minute levels gives a 60-minute period; 300 minutes
                    // of levels make 5 periods, and a 10-minute Duration adds 50 minutes.
                    var brakeTimePeriod = (double)breakInformation.Level
                                            * tourneyViewModel.BlindStructureInformation.Value.Items[0].Duration.TotalMinutes;
                    var brakePeriodForRegiration = durationSum / brakeTimePeriod;
                    totalGameTime = (int)(brakePeriodForRegiration * breakInformation.Duration.TotalMinutes);
                }
            }

            // The int casts above truncate, so 290 minutes in the same example gives 48.3, which
            // adds 48 minutes.
            startTime = startTime.AddMinutes(totalGameTime);

            return StringTimeLocale.GetDateTimeString(startTime);
        }
    }
}
