extern alias server;
// The tourney jobs through the client's own views against the stand-in: the list and its filter, the info popup
// (subscribe, details, blind structure, pushes), registering with chips or a ticket and unregistering, and seating.
using System;
using System.Linq;
using Assets.Scripts.GameDataModels;
using Assets.Scripts.GameDataModels.Tourney;
using Assets.Scripts.ManageObject;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Item;
using Assets.Scripts.UI.Popup;
using Assets.Scripts.UI.Popup.Lobby;
using Assets.Scripts.UI.Popup.Lobby.SubLobby;
using Assets.Scripts.UI.Popup.Tournament;
using Assets.Scripts.UI.Popup.GameTable;
using Assets.Scripts.Util;
using Assets.Scripts.PrefabsSource;
using Assets.TableData;
using Norsatix.Services.Protocol;
using Tests.Support;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Xunit;

namespace Tests.Tourney
{
    [Collection("client")]
    public class TourneyJobTests
    {
        readonly ClientFixture _f;

        public TourneyJobTests(ClientFixture fixture)
        {
            _f = fixture;
            _f.Home();
        }

        static T Find<T>() where T : Component
        {
            return UnityEngine.Object.FindObjectsOfType<T>().LastOrDefault(c => c.gameObject.activeInHierarchy);
        }

        static TourneyViewModel Tourney(string name)
        {
            var list = ManageObjectFacade.TourneyService.SortedTourneys.Value;
            return list == null ? null : list.FirstOrDefault(t => t.TourneyName == name);
        }

        static void Click(Button button)
        {
            Assert.True(button.gameObject.activeInHierarchy, button.name + " is hidden");
            button.onClick.Invoke();
        }

        /// <summary>The lobby's tourney tab, with the named tourney listed and picked.</summary>
        TourneyViewModel OpenTourneys(string name)
        {
            var tab = UnityEngine.Object.FindObjectsOfType<Toggle>().FirstOrDefault(t => t.name == "TourneyToggle");
            Assert.NotNull(tab);
            if (!tab.isOn) _f.Do("toggle TourneyToggle");
            Assert.True(_f.RunUntil(() => Tourney(name) != null && Find<SimpleTourneyList>() != null), name + " is not listed");
            Find<SimpleTourneyList>().SelectTourneyViewModel.Value = Tourney(name);
            return Tourney(name);
        }

        /// <summary>The info popup of the picked tourney, as the lobby's button opens it.</summary>
        UIPopupTourneyInfoPc OpenInfo(TourneyViewModel tourney)
        {
            _f.RunUntil(() => false, 0.1f);
            Click(Find<SubMainTourney>().TourneyGameZone.LobbyButton);
            Assert.True(_f.RunUntil(() => tourney.IsSubscribing && tourney.BlindStructureInformation.Value != null), "no subscription");
            return (UIPopupTourneyInfoPc)ManageObjectFacade.PopupManager.Get(PopupStyle.TourneyInfo);
        }

        void Register(UIPopupTourneyInfoPc info, TourneyViewModel tourney, bool ticket)
        {
            Click(info.GetComponentInChildren<TourneyInfoViewPc>().TourneyRegistrationView.RegistrationButton);
            Assert.True(_f.RunUntil(() => _f.IsOpen(PopupStyle.TourneyRegister) && ManageObjectFacade.HeroModel.Tickets.Value != null), "no register popup");
            var register = (UIPopupTourneyRegisterPc)ManageObjectFacade.PopupManager.Get(PopupStyle.TourneyRegister);
            _f.RunUntil(() => false, 0.1f);
            // A ticket the tourney takes is picked by default; the two toggles are one group, so picking one drops the other.
            Assert.True(register.TicketToggle.isOn && !register.CashToggle.isOn, "the ticket is not offered alone");
            if (!ticket) _f.Do("toggle CashToggle");
            Assert.Equal(ticket, register.TicketToggle.isOn);
            Click(register.RegisterButton);
            Assert.True(_f.RunUntil(() => tourney.IsRegistered.Value), "not registered");
        }

        [Fact]
        public void The_list_shows_each_tourney_in_its_server_state_and_completed_ones_on_demand()
        {
            OpenTourneys("Hourly Turbo");
            Assert.Equal(TourneyEntryStatus.Announced, Tourney("Sunday Million").TourneyEntryStatus.Value);
            Assert.Equal(TourneyEntryStatus.RegistrationStarted, Tourney("Hourly Turbo").TourneyEntryStatus.Value);
            Assert.Equal(TourneyEntryStatus.Running, Tourney("Daily Freeroll").TourneyEntryStatus.Value);
            // The lobby's tag of the picked tourney reads the state the server sent.
            var tag = Find<SubMainTourney>().TourneyGameZone.TourneyStatusTag;
            Assert.True(_f.RunUntil(() => tag.CanRegisterObject.activeSelf && !tag.RegisteredObject.activeSelf), "registration not shown open");

            // The filter button flips between all tourneys (completed ones first, as at the start) and the open ones.
            var list = Find<SimpleTourneyList>();
            Assert.NotNull(Tourney("Saturday Deepstack"));
            for (var i = 0; i < 2; i++)
            {
                var shown = Tourney("Saturday Deepstack") != null;
                Click(list.InteractionButton);
                Assert.True(_f.RunUntil(() => (Tourney("Saturday Deepstack") != null) != shown), "the filter did not change");
                if (!shown)
                    Assert.Equal(TourneyEntryStatus.Completed, ManageObjectFacade.TourneyService.SortedTourneys.Value[0].TourneyEntryStatus.Value);
            }
        }

        [Fact]
        public void Info_subscribes_and_shows_players_payouts_and_the_blind_structure()
        {
            var tourney = OpenTourneys("Sunday Million");
            var info = OpenInfo(tourney);
            Assert.Equal(2, tourney.PrizePools.Value.Length);
            Assert.Equal(10, tourney.BlindStructureInformation.Value.Items.Count);

            Click(info.BlindStructureButton);
            Assert.True(_f.RunUntil(() => _f.IsOpen(PopupStyle.TourneyBlindStructure)));
            var blinds = (UIPopupTourneyBlindStructure)ManageObjectFacade.PopupManager.Get(PopupStyle.TourneyBlindStructure);
            Assert.Equal(10, blinds.ListView.Count);
            Click(blinds.CloseButton);
            Click(info.CloseButton);
            Assert.False(_f.IsOpen(PopupStyle.TourneyInfo));

            // Picking another tourney in the lobby drops the first one's subscription.
            OpenTourneys("Hourly Turbo");
            Assert.True(_f.RunUntil(() => !tourney.IsSubscribing), "still subscribed");
        }

        [Fact]
        public void The_status_board_counts_down_to_the_next_break_over_the_levels_left_before_it()
        {
            var tourney = OpenTourneys("Daily Freeroll");
            var info = OpenInfo(tourney);
            var board = info.GetComponentInChildren<TourneyInfoViewPc>().StatusBoardView;
            // A break every 4 levels of 10 minutes; level 5 is the first after the break, which ended 1.5 minutes ago:
            // levels 5 to 8 (40 minutes) are left, 38.5 of them still to come.
            tourney.BlindStructureInformation.Value.BreakInformation.Level = 4;
            tourney.CurrentBlindStructure.Value = tourney.BlindStructureInformation.Value.Items[4];
            tourney.BreakStartTime.Value = DateTime.UtcNow.AddMinutes(-6.5);
            var expected = StringTableHelper.FromStringTable("GameTableTourneyInfoNextBreakInfo", 39);
            Assert.True(_f.RunUntil(() => board.BreakTimeRemainingText.text == expected, 3), board.BreakTimeRemainingText.text);
            Click(info.CloseButton);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Register_with_chips_or_a_ticket_and_unregister(bool ticket)
        {
            var tourney = OpenTourneys("Hourly Turbo");
            var info = OpenInfo(tourney);
            var players = tourney.PlayerCount.Value;
            var balance = ManageObjectFacade.HeroModel.Balance.Value;
            Register(info, tourney, ticket);
            // The pushes to a subscriber: the new count and the player list.
            Assert.True(_f.RunUntil(() => tourney.PlayerCount.Value == players + 1 && tourney.GetTourneyPlayer(ManageObjectFacade.HeroModel.UserId) != null), "no push");
            // What a new login asks for keeps the registration.
            tourney.IsRegistered.Value = false;
            Assets.Scripts.Services.SocketClientProtocolSender.Instance.GetTourneyReconnectInformation();
            Assert.True(_f.RunUntil(() => tourney.IsRegistered.Value), "the reconnect information lost the registration");

            Click(info.GetComponentInChildren<TourneyInfoViewPc>().TourneyRegistrationView.UnregistrationButton);
            Assert.True(_f.RunUntil(() => !tourney.IsRegistered.Value && tourney.PlayerCount.Value == players), "not unregistered");
            Click(info.CloseButton);
        }

        /// <summary>The newest alert's text, after pressing its given button (else Cancel).</summary>
        string Answer(Func<Button> button)
        {
            Assert.True(_f.RunUntil(() => SystemAlert.LastAlert() != null), "no prompt");
            var alert = SystemAlert.LastAlert();
            var text = alert.MessageText.text;
            button = button ?? (() => alert.CancelButton);
            button().onClick.Invoke();
            Assert.True(_f.RunUntil(() => !ReferenceEquals(SystemAlert.LastAlert(), alert)), "the prompt stayed");
            return text;
        }

        [Fact]
        public void A_full_tourney_seats_the_player_shows_its_info_rebuy_add_on_and_elimination()
        {
            // The first hand at the normal pace: the player's turn (the info and the rebuy looked at meanwhile) must not time out.
            server::GameServer.StandIn.Pace = 1;
            var tourney = OpenTourneys("Heads-Up Sprint");
            var info = OpenInfo(tourney);
            Register(info, tourney, false);
            Click(info.CloseButton);
            Assert.True(_f.RunUntil(() => tourney.TourneyEntryStatus.Value == TourneyEntryStatus.Running && tourney.Tables.Count == 1), "not started");
            var tableId = tourney.Tables.Keys.First();
            Assert.True(_f.RunUntil(() => ManageObjectFacade.MultiTableManager.FindTableByTableId(tableId) != null, 15), "not seated");
            var table = ManageObjectFacade.MultiTableManager.FindTableByTableId(tableId);
            var act = table.TableActionViewModel;
            // The player's turn: asked, and (a frame later) the action buttons shown.
            var fold = table.TableActionMediator.ActionButtonView.Fold.gameObject;
            Func<bool> myTurn = () => act.LocalTurnToAct.Value && fold.activeInHierarchy;
            // The one table holds all the players left: the table's notice shows it is the final table (checked later,
            // as it waits its turn behind the other notices and the player is asked to act meanwhile).
            var finalTable = false;
            var notice = table.TableNoticeMediator.GameTableNoticeMessageView.ObserveEveryValueChanged(n => n.MessageText.text)
                .Subscribe(text => finalTable |= text == StringTableHelper.FromStringTable("TourneyNoticeFinalTable", new object[0]));
            Assert.True(_f.RunUntil(() => tourney.LocalTourneyPlayer.Value != null && myTurn(), 20), "not asked to act");

            // The tourney info at the table: level 1, the next level's blinds, the break, the average stack, the place.
            Assert.True(_f.RunUntil(() => table.GetComponentInChildren<GameTableMenuViewPC>() != null), "no table menu");
            Click(table.GetComponentInChildren<GameTableMenuViewPC>().TourneyInfoButton);
            Assert.True(_f.RunUntil(() => _f.IsOpen(PopupStyle.Tournament)));
            var panel = Find<GameTableTourneyInfo>();
            Assert.True(_f.RunUntil(() => panel.AverageStackView.ValueText.text == "1,500" && panel.PlaceView.ValueText.text == "1st", 3), panel.PlaceView.ValueText.text);
            Assert.Equal("Level 1", panel.BlindView.TitleText.text);
            Assert.EndsWith("20/40", panel.BlindView.ValueText.text);
            Assert.StartsWith("Break in", panel.NextBreakTimeView.ValueText.text);

            // Level 1 is the rebuy period (nothing more than the starting chips on the table): the prompt, accepted.
            var center = table.GetComponentInChildren<GameTableMenuCenterViewPC>();
            Assert.True(center.Rebuy.gameObject.activeSelf && center.AddOn.gameObject.activeSelf);
            Click(center.RebuyButton);
            Assert.StartsWith("Rebuy for", Answer(() => SystemAlert.LastAlert().OkButton));
            // The hand played out checking and calling (at most a big blind moves); then the server's level-up push.
            while (_f.RunUntil(() => myTurn() || tourney.BlindLevel.Value == 2, 20) && tourney.BlindLevel.Value != 2)
                _f.Do(act.CheckVisibility ? "click Check" : "click Call");
            // The rebuy's 1,500 chips joined the stack at the hand's end; level 2 is the add-on level: accepted, 1,500 more
            // in the player's tourney chips at once (at the table when the hand ends).
            var seat = table.LocalPlayerViewModel.Value;
            Assert.True(_f.RunUntil(() => seat.Stack.Value > 2900, 3), seat.Stack.Value.ToString());
            Assert.True(_f.RunUntil(() => panel.BlindView.TitleText.text == "Level 2", 3), panel.BlindView.TitleText.text);
            notice.Dispose();
            Assert.True(finalTable, "no final-table notice");
            Click(center.AddOnButton);
            Assert.StartsWith("Add-on for", Answer(() => SystemAlert.LastAlert().OkButton));
            var hero = tourney.LocalTourneyPlayer.Value;
            Assert.True(_f.RunUntil(() => hero.AddOnAmount.Value > 0 && hero.Chips.Value > 4300, 3), hero.Chips.Value.ToString());

            // All in until someone busts (hands dealt quicker: the player now acts at once): the player's place (out
            // second, or winner) is shown, and the table leaves.
            server::GameServer.StandIn.Pace = 0.2;
            while (!hero.IsDroppedOutByNotify.Value && _f.RunUntil(() => myTurn() || hero.IsDroppedOutByNotify.Value, 30) && !hero.IsDroppedOutByNotify.Value)
            {
                if (act.RaiseVisibility || act.BetVisibility)
                {
                    _f.Do("click AllIn");
                    _f.Do(act.RaiseVisibility ? "click Raise" : "click Bet");
                }
                else
                    _f.Do(act.CallVisibility ? "click Call" : "click Check");
                _f.RunUntil(() => !act.LocalTurnToAct.Value, 5);
            }
            Assert.True(_f.RunUntil(() => hero.IsDroppedOutByNotify.Value && SystemAlert.LastAlert() != null, 20), "no elimination");
            var place = hero.Place.Value;
            Assert.Contains(place == 1 ? "You won the tournament" : "You finished 2nd", Answer(() => SystemAlert.LastAlert().OkButton));
            Assert.True(_f.RunUntil(() => tourney.TourneyEntryStatus.Value == TourneyEntryStatus.Completed, 5), "not completed");
            Assert.True(_f.RunUntil(() => ManageObjectFacade.MultiTableManager.OpenTableCount == 0, 15), "the table stayed open");
            Assert.True(_f.RunUntil(() => _f.IsOpen(PopupStyle.Lobby), 5), "not back in the lobby");
        }

        [Fact]
        public void A_tourney_starting_at_the_table_limit_asks_which_table_to_close()
        {
            server::GameServer.StandIn.Pace = 0.2;
            // The server's limit taken down to two tables; two cash tables opened as a watcher (buy-in cancelled).
            var config = _f.ServerConfig;
            var limit = config.MaxMultiTableCount;
            config.MaxMultiTableCount = 2;
            try
            {
                var mtm = ManageObjectFacade.MultiTableManager;
                foreach (var name in new[] { "Lisbon", "Kyoto" })
                {
                    _f.Join(name, 4);
                    _f.Do("click CancelButton");
                    ManageObjectFacade.FlowManager.Change(PopupStyle.Lobby);
                }
                Assert.Equal(2, mtm.OpenTableCount);
                var lisbon = mtm.OpenedTableList[0].TableId;

                // Registering fills the tourney: it starts, and with no table free the popup offers the open ones.
                var tourney = OpenTourneys("Heads-Up Dash");
                var info = OpenInfo(tourney);
                Register(info, tourney, false);
                Click(info.CloseButton);
                Assert.True(_f.RunUntil(() => _f.IsOpen(PopupStyle.MaxTable)), "no max-table popup");
                var popup = (UIPopupMaxTablePc)ManageObjectFacade.PopupManager.Get(PopupStyle.MaxTable);
                Assert.Equal(new[] { "1/2 Hold'em", "25/50 Hold'em" }, popup.Buttons.Where(b => b.activeSelf).Select(b => b.GetComponentInChildren<TextExtension>().text));

                // The first picked and applied: that table closes and the tourney's opens.
                _f.Do("toggle Table0");
                _f.Do("click ApplyButton");
                var tableId = tourney.Tables.Keys.First();
                Assert.True(_f.RunUntil(() => mtm.FindTableByTableId(tableId) != null && !_f.IsOpen(PopupStyle.MaxTable), 10), "the tourney table did not open");
                Assert.Null(mtm.FindTableByTableId(lisbon));
                Assert.Equal(2, mtm.OpenTableCount);
            }
            finally
            {
                config.MaxMultiTableCount = limit;
                _f.Home();
            }
        }

        /// <summary>
        /// The rows after the completed filter goes on and off show the list at their scroll position, each tourney once;
        /// a row's click picks the tourney it shows; scrolled to its end, the list shows its last tourney.
        /// </summary>
        [Fact]
        public void The_rows_follow_the_filter_and_the_scroll_to_the_last_tourney()
        {
            OpenTourneys("Hourly Turbo");
            var list = Find<SimpleTourneyList>();
            var reuse = list.TourneyListReuseComponent;
            Func<UIItemSimpleTourney[]> rows = () => Enumerable.Range(0, reuse.AutoCreateCount).Select(i => reuse.GetContext<UIItemSimpleTourney>(i)).Where(r => r.gameObject.activeSelf).ToArray();
            Func<string[]> shown = () => ManageObjectFacade.TourneyService.SortedTourneys.Value.Skip(reuse.Index).Take(reuse.AutoCreateCount).Select(t => t.TourneyName).OrderBy(n => n).ToArray();
            for (var i = 0; i < 2; i++)
            {
                _f.Do("click SimpleTourneyList/InteractionButton");
                _f.RunUntil(() => false, 0.5f);
                Assert.Equal(shown(), rows().Select(r => r.TitleText.text).OrderBy(n => n));
            }
            var row = rows().Last();
            _f.Do("click " + row.name + "/FocusToggle");
            Assert.Equal(row.TitleText.text, list.SelectTourneyViewModel.Value.TourneyName);

            _f.Do("scroll TourneyListReuseComponent 1");
            _f.RunUntil(() => false, 0.3f);
            Assert.Contains(ManageObjectFacade.TourneyService.SortedTourneys.Value.Last().TourneyName, rows().Select(r => r.TitleText.text));
        }
    }
}
