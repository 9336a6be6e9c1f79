/*
 * Fills the tourney info board from a TourneyViewModel, choosing texts and which rows are visible
 * by the tourney's entry status. UpdateEntryStatus is the single entry point. It writes the buy-in
 * and blind texts, then runs the starting-chip, blind, start-time, end-time and player updates in
 * that order. Last, it reads whether the blind and starting-chip rows are active to pick between
 * the fourth-line and fifth-line layouts. Later steps overwrite labels set by earlier ones, so the
 * order of these calls decides what the board finally shows.
 */
using Assets.Scripts.GameDataModels.Tourney;
using Assets.Scripts.ManageObject;
using Assets.Scripts.Util;
using Norsatix.Services.Protocol;
using Weltador.Common;
using UnityEngine;

namespace Assets.Scripts.UI.Popup.Lobby.SubLobby
{
    public class TourneyInfoBoardSet : MonoBehaviour
    {
        [Header("[InfoBoard Group]")]
        public TextExtension BuyinText;
        public TextExtension StartTimeTitle;
        public TextExtension StartTimeText;
        public TextExtension EndedTimeTitle;
        public TextExtension EndedTimeText;
        public TextExtension BlindText;
        public TextExtension StartingChipText;
        public TextExtension PlayersText;

        [Header("[SetActive Group]")]
        public GameObject Line4GameObject;
        public GameObject Line5GameObject;
        public GameObject BlindGameObject;
        public GameObject StartingChipObject;

        public GameObject EndedTimeGameObject;

        public void UpdateEntryStatus(TourneyViewModel tourneyViewModel, bool fromCallTick)
        {
            // A cash buy-in shows the freeroll label or the contracted total, a ticket-only buy-in
            // shows the ticket label, and anything else leaves the text empty; cash is checked
            // first, so a model with both types shows the cash form.
            string buyInText = string.Empty;
            if (tourneyViewModel.HasBuyInType(TourneyBuyInType.Cash))
            {
                buyInText = tourneyViewModel.IsFreeroll
                    ? StringTableHelper.FromStringTable("UIItemTourneyFreeroll")
                    : StringTableHelper.CurrencyFormatString(tourneyViewModel.BuyInTotal, CurrencyFormat.Contraction);
            }
            else if (tourneyViewModel.HasBuyInType(TourneyBuyInType.Ticket))
                buyInText = StringTableHelper.FromStringTable("UIItemTourneyTicket");
            // BuyinText may be left unassigned, so it is null-checked here.
            if (BuyinText != null)
                BuyinText.text = buyInText;

            //Blind
            string blindText = "-";
            // With no current blind structure the text stays "-".
            if (tourneyViewModel.CurrentBlindStructure.Value != null)
            {
                // "{3}{0} {1}/{2}" puts the level label (argument 3) directly before the level
                // number, then the small and big blinds: level 5 with blinds 100 and 200 gives the
                // label, "5", a space, then the contracted forms of 100 and 200 joined by "/".
                var currentBlind = tourneyViewModel.CurrentBlindStructure.Value;
                //모든 텍스트가 TourneyBlindStructure을 적용받도록 수정.
                //색을 바꾸고 싶으면 StringTableHelper.FromStringTable("TourneyBlindStructureLv")를 색지정된 텍스트로 변경
                blindText = string.Format("{3}{0} {1}/{2}", 
                    currentBlind.Level, 
                    StringTableHelper.VirtualCurrencyFormatString(currentBlind.SmallBlind, CurrencyFormat.Contraction),
                    StringTableHelper.VirtualCurrencyFormatString(currentBlind.BigBlind, CurrencyFormat.Contraction),
                    StringTableHelper.FromStringTable("TourneyBlindStructureLv"));
                // A positive ante is appended after a space as the ante label followed by the
                // contracted amount ("{0} {2} {1}"); an ante of 0 or less leaves the text as it
                // was.
                blindText = currentBlind.Ante > 0 ? string.Format("{0} {2} {1}", blindText,
                    StringTableHelper.VirtualCurrencyFormatString(currentBlind.Ante, CurrencyFormat.Contraction),
                    StringTableHelper.FromStringTable("TourneyBlindStructureAnte")) : blindText;
            }
            BlindText.text = blindText;

            //StartingChip
            UpdateStartingChips(tourneyViewModel);

            //BlindInfo
            UpdateBlindInfo(tourneyViewModel);

            //StartTime
            UpdateTourneyStartTime(tourneyViewModel);

            //EndTime
            UpdateTourneyEndTime(tourneyViewModel);

            //Players
            UpdatePlayers(tourneyViewModel);

            // BlindInfo, StartingChips 같이 있을 때 : (상금 | 참가자) (바이인 | 시작시간) (블라인드 | 시드 칩) (천칩 | 참여 전략)
            // BlindInfo, StartingChips 하나 있을 때 : (상금 | 참가자) (바이인 | 시작시간) (블라인드 | 시드 칩 or 천칩) (천칩 | 참여 전략)
            // BlindInfo, StartingChips 없을 때 : (상금 | 참가자) (바이인 | 시작시간) (천칩 | 참여 전략) ****(여기서는 4번째 line SetActive를 조절를 조절해줌
            bool RecordGameObject = BlindGameObject.activeInHierarchy && StartingChipObject.activeInHierarchy;
            Line4GameObject.SetActive(!RecordGameObject);
            Line5GameObject.SetActive(RecordGameObject);
        }

        private void UpdatePlayers(TourneyViewModel tourneyViewModel)
        {
            // Statuses not listed leave PlayersText unchanged.
            switch (tourneyViewModel.TourneyEntryStatus.Value)
            {
                case TourneyEntryStatus.Announced:
                    // "##,##0" groups thousands with the current culture's separator and always
                    // prints at least one digit: 1234 gives "1,234" and 0 gives "0".
                    PlayersText.text = tourneyViewModel.PlayerCount.Value.ToString("##,##0");
                    break;
                case TourneyEntryStatus.RegistrationStarted:
                    PlayersText.text = tourneyViewModel.PlayerCount.Value.ToString("##,##0");
                    break;
                case TourneyEntryStatus.Running:
                    // While running, the text is remaining/registered; for example, 37 players
                    // left of 120 gives "37/120".
                    PlayersText.text = string.Format("{0}/{1}",
                        tourneyViewModel.RemainingPlayerCount.Value.ToString("##,##0"),
                        tourneyViewModel.PlayerCount.Value.ToString("##,##0"));
                    break;
                case TourneyEntryStatus.Completed:
                    PlayersText.text = tourneyViewModel.PlayerCount.Value.ToString("##,##0");
                    break;
            }
        }

        private void UpdateStartingChips(TourneyViewModel tourneyViewModel)
        {
            string text = "-";

            switch (tourneyViewModel.TourneyEntryStatus.Value)
            {
                case TourneyEntryStatus.Running:
                    // A running tourney shows the row only while late registration is open
                    // (CanRegister and a LateRegistrationTime set), with the starting chips and
                    // the average stack; otherwise the row is hidden and the text stays "-".
                    if (tourneyViewModel.CanRegister.Value && null != tourneyViewModel.LateRegistrationTime)
                    {
                        StartingChipObject.gameObject.SetActive(true);
                        // AverageStack is passed as is, while the starting chips go through the
                        // contracted currency format.
                        text = StringTableHelper.FromStringTable("StartingChipAvg",
                            StringTableHelper.VirtualCurrencyFormatString(tourneyViewModel.StartingChips, CurrencyFormat.Contraction),
                            tourneyViewModel.AverageStack.Value);
                    }
                    else
                    {
                        StartingChipObject.gameObject.SetActive(false);
                    }
                    break;

                case TourneyEntryStatus.Completed:
                    StartingChipObject.SetActive(false);
                    break;

                // Any status not matched above shows the row; without a blind structure the text
                // keeps "-".
                default:
                    StartingChipObject.SetActive(true);
                    if (null != tourneyViewModel.CurrentBlindStructure.Value)
                    {
                        var current = tourneyViewModel.CurrentBlindStructure.Value;
                        // The StartingChip entry receives the small blind, big blind and starting
                        // chips, in that order, each in contracted form.
                        text = StringTableHelper.FromStringTable("StartingChip",
                            StringTableHelper.VirtualCurrencyFormatString(current.SmallBlind, CurrencyFormat.Contraction),
                            StringTableHelper.VirtualCurrencyFormatString(current.BigBlind, CurrencyFormat.Contraction),
                            StringTableHelper.VirtualCurrencyFormatString(tourneyViewModel.StartingChips, CurrencyFormat.Contraction));
                    }
                    break;
            }

            StartingChipText.text = text;
        }

        private void UpdateBlindInfo(TourneyViewModel tourneyViewModel)
        {
            string text = "-";

            switch (tourneyViewModel.TourneyEntryStatus.Value)
            {
                // The blind row is hidden until the tourney starts, and again once it is Completed.
                case TourneyEntryStatus.Announced:
                case TourneyEntryStatus.RegistrationStarted:
                case TourneyEntryStatus.Completed:
                    BlindGameObject.SetActive(false);
                    break;

                // Running and any other status not listed show the row; with no current blind
                // structure the text stays "-", otherwise it is built like the blind text in
                // UpdateEntryStatus.
                default:
                    BlindGameObject.SetActive(true);
                    if (null != tourneyViewModel.CurrentBlindStructure.Value)
                    {
                        var current = tourneyViewModel.CurrentBlindStructure.Value;
                        text = string.Format("{3}{0} {1}/{2}",
                            current.Level,
                            StringTableHelper.VirtualCurrencyFormatString(current.SmallBlind, CurrencyFormat.Contraction),
                            StringTableHelper.VirtualCurrencyFormatString(current.BigBlind, CurrencyFormat.Contraction),
                            StringTableHelper.FromStringTable("TourneyBlindStructureLv"));
                        text = current.Ante > 0
                            ? string.Format("{0} {2} {1}", text,
                                StringTableHelper.VirtualCurrencyFormatString(current.Ante,
                                    CurrencyFormat.Contraction), StringTableHelper.FromStringTable("TourneyBlindStructureAnte"))
                            : text;
                    }
                    break;
            }

            BlindText.text = text;
        }

        private void UpdateTourneyStartTime(TourneyViewModel tourneyViewModel)
        {
            // These defaults remain unless a case below replaces them: the Starts At title and the
            // server start time converted to local time.
            string title = StringTableHelper.FromStringTable("Tourney_Starts_At");
            string time = StringTimeLocale.GetMonthDayDateTimeString(ManageObjectFacade.TimeZoneService.GetServerToLocaleTime(tourneyViewModel.StartTime));

            switch (tourneyViewModel.TourneyEntryStatus.Value)
            {
                case TourneyEntryStatus.Announced:
                    StartTimeTitle.text = StringTableHelper.FromStringTable("Tourney_Registration_opens");
                    break;

                case TourneyEntryStatus.RegistrationStarted:
                    // When the span reported for SeatingStartTime exceeds one day, the title
                    // switches to a countdown; TotalDays is fractional, so 2.5 days passes 2.5 to
                    // the Tourney_Days entry, while one day or less keeps the start date.
                    var ts = ManageObjectFacade.TimeZoneService.GetTimeSpanByBetweenTime(tourneyViewModel.SeatingStartTime);
                    if (ts.TotalDays > 1)
                    {
                        title = StringTableHelper.FromStringTable("Tourney_Start_in");
                        time = StringTableHelper.FromStringTable("Tourney_Days", ts.TotalDays);
                    }
                    break;

                case TourneyEntryStatus.Running:
                    var runningTime = ManageObjectFacade.TimeZoneService.GetTimeSpanByBefor(tourneyViewModel.StartTime);
                    // With late registration open, the row shows the time elapsed since StartTime;
                    // above 60 total minutes it uses the Hours and Minutes parts, so 95 minutes
                    // gives 1 and 35, otherwise only Minutes.
                    if (tourneyViewModel.CanRegister.Value && tourneyViewModel.LateRegistrationTime != null)
                    {
                        title = StringTableHelper.FromStringTable("Tourney_Running_For");
                        time = (runningTime.TotalMinutes > 60)
                            ? StringTableHelper.FromStringTable("Tourney_Running_Hour_Min", runningTime.Hours, runningTime.Minutes)
                            : StringTableHelper.FromStringTable("Tourney_Running_Min", runningTime.Minutes);
                    }
                    break;
            }

            StartTimeTitle.text = title;
            StartTimeText.text = time;
        }

        /// <summary>
        /// Runs after UpdateTourneyStartTime, so for a completed tourney its Started At label and
        /// start time replace the start row texts.
        /// </summary>
        private void UpdateTourneyEndTime(TourneyViewModel tourneyViewModel)
        {
            switch (tourneyViewModel.TourneyEntryStatus.Value)
            {
                case TourneyEntryStatus.Completed:
                    // EndedTimeGameObject may be unassigned; then the completed state changes
                    // nothing here, including the start row.
                    if (EndedTimeGameObject != null)
                    {
                        EndedTimeGameObject.SetActive(true);
                        StartTimeTitle.text = StringTableHelper.FromStringTable("Tourney_Started_At");
                        StartTimeText.text = StringTimeLocale.GetMonthDayDateTimeString(
                            ManageObjectFacade.TimeZoneService.GetServerToLocaleTime(tourneyViewModel.StartTime));

                        EndedTimeTitle.text = StringTableHelper.FromStringTable("Tourney_Ended_At");
                        EndedTimeText.text = StringTimeLocale.GetMonthDayDateTimeString(
                            ManageObjectFacade.TimeZoneService.GetServerToLocaleTime(tourneyViewModel.EndTime));
                    }
                    break;

                default:
                    // Every other status hides the ended row when it is assigned.
                    if (EndedTimeGameObject != null)
                        EndedTimeGameObject.SetActive(false);
                    break;
            }
        }
    }
}
