// The jobs at the table, through the client's own join path against the stand-in.
extern alias server;
using System.Linq;
using Assets.Scripts.ManageObject;
using Assets.Scripts.UI;
using Assets.Scripts.UI.Popup;
using Assets.Scripts.UI.Item;
using Assets.Scripts.Util;
using Assets.Scripts.GameDataModels;
using Assets.Scripts.GameDataModels.Table;
using Assets.Scripts.UI.Popup.GameTable;
using Assets.Scripts.UI.Popup.HandHistory;
using Weltador.Holdem.Utility;
using Assets.TableData;
using Norsatix.Services.Protocol.GameTable;
using Weltador.Client.Protocol.Enum;
using Weltador.Common;
using UniRx;
using Tests.Support;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Tests.Table
{
    [Collection("client")]
    public class TableJobTests
    {
        readonly ClientFixture _f;

        public TableJobTests(ClientFixture f)
        {
            _f = f;
            server::GameServer.StandIn.Pace = 0.2;
            _f.Home();
        }

        void LeaveAll()
        {
            ManageObjectFacade.MultiTableManager.TerminateOpenedTable();
            Assert.True(_f.RunUntil(() => ManageObjectFacade.MultiTableManager.OpenTableCount == 0));
        }

        [Fact]
        public void JoinWithBuyInAndPlayAHand()
        {
            var popup = _f.Join("Lisbon", 0);
            // Stake 1/2: 20 to 100 big blinds.
            Assert.Equal(40, popup.BuyInSlider.minValue);
            Assert.Equal(200, popup.BuyInSlider.maxValue);
            Assert.Equal("40", popup.SmallBlindText.text);
            popup.BuyinInpuField.OnDone.Invoke("150");
            _f.Do("click OkButton");
            var table = ManageObjectFacade.MultiTableManager.OpenedTableList.Single();
            Assert.True(_f.RunUntil(() => table.LocalPlayerViewModel.Value != null));
            Assert.Equal(0, table.LocalPlayerViewModel.Value.SeatIndex);

            var act = table.TableActionViewModel;
            Assert.True(_f.RunUntil(() => act.LocalTurnToAct.Value, 15));
            Assert.True(act.FoldVisibility && (act.CallVisibility || act.CheckVisibility));
            Assert.True(act.MinBetAmount > act.FlatCallAmount && act.MaxBetAmount >= act.MinBetAmount);
            var hand = table.TableViewModel.CurrentGameId.Value;
            while (_f.RunUntil(() => act.LocalTurnToAct.Value || table.TableViewModel.CurrentGameId.Value != hand, 15) && act.LocalTurnToAct.Value)
                _f.Do(act.CheckVisibility ? "click Check" : "click Call");
            Assert.NotEqual(hand, table.TableViewModel.CurrentGameId.Value);
            LeaveAll();
        }

        [Fact]
        public void RaiseTypedAllInPreselectAndShowdown()
        {
            server::GameServer.StandIn.Pace = 0.5;
            var popup = _f.Join("Lisbon", 2);
            popup.BuyinInpuField.OnDone.Invoke("200");
            _f.Do("click OkButton");
            var table = ManageObjectFacade.MultiTableManager.OpenedTableList.Single();
            var act = table.TableActionViewModel;
            var view = table.GetComponentInChildren<ClientGameTableActionButtonView>();
            Assert.True(_f.RunUntil(() => table.LocalPlayerViewModel.Value != null && act.IsPlaying, 15));
            var hero = table.LocalPlayerViewModel.Value;
            var chips = table.PlayerViewModels.Where(p => p.HasPlayer).Sum(p => p.Stack.Value + p.BetPileViewModel.Amount.Value);
            bool raised = false, preselected = false, allIn = false;
            while (!hero.IsAllIn.Value && _f.RunUntil(() => act.LocalTurnToAct.Value || (!preselected && view.ReserveFoldToggle.gameObject.activeInHierarchy), 15))
            {
                if (!act.LocalTurnToAct.Value)
                {
                    // Fold pre-selected while the bot acts: with nothing to call it checks for us.
                    _f.Do("toggle ReserveFoldToggle");
                    preselected = true;
                    Assert.True(_f.RunUntil(() => hero.LastAction.Value == LastActionStatus.Check || hero.LastAction.Value == LastActionStatus.Fold, 10));
                    Assert.Equal(LastActionStatus.Check, hero.LastAction.Value);
                    Assert.True(_f.RunUntil(() => !act.LocalTurnToAct.Value));
                }
                else if (!raised)
                {
                    // An amount typed in the field opened by AmountButton, below the minimum, is raised to it.
                    var stack = hero.Stack.Value + hero.BetPileViewModel.Amount.Value;
                    var to = act.MinBetAmount;
                    _f.Do("click AmountButton");
                    view.RaiseBar.AmountInputField.OnDone.Invoke("1");
                    raised = _f.RunUntil(() => hero.Stack.Value == stack - to);
                    Assert.True(raised);
                }
                else
                {
                    // After the typed raise the hidden amount field no longer sets the amount: All-in sends the stack.
                    _f.Do("click AllIn");
                    _f.RunUntil(() => false, 0.1f);
                    _f.Do("click Raise");
                    Assert.True(allIn = _f.RunUntil(() => hero.IsAllIn.Value));
                }
            }
            Assert.True(raised && allIn && preselected);
            Assert.True(_f.RunUntil(() => table.TableViewModel.CommunityCardViewModels.Count(c => HandExtension.IsValid(c.Card.Value)) == 5, 15));
            _f.Do("click MainHud_Hero_7/HandRankButton");
            var rank = table.GetComponentInChildren<HandRankView>(true);
            // The hand named in words from the string table, not its code (1P, 3K, S).
            Assert.Matches("^(Royal flush|Straight flush|Four of a kind|Full house|Flush|Straight|Three of a kind|Two pair|One pair|High card)", rank.HandText.text);
            // The showdown's best hand, then the winners paid: every chip of the hand back in a stack.
            Assert.True(_f.RunUntil(() => HandDescriptor.HandRankStrings.Contains(table.TableViewModel.TableBestCardRank), 15));
            Assert.True(_f.RunUntil(() => table.PlayerViewModels.Where(p => p.HasPlayer).Sum(p => p.Stack.Value) == chips && table.PlayerViewModels.All(p => p.BetPileViewModel.Amount.Value == 0), 15));
            LeaveAll();
        }

        [Theory]
        [InlineData("20", 40)]      // below the minimum: the slider stays where it was
        [InlineData("120", 120)]
        [InlineData("99999", 200)]  // above the maximum: clamped to it
        public void TypedBuyInIsKeptWithinTheStake(string typed, float expected)
        {
            var popup = _f.Join("Lisbon", 1);
            popup.BuyinInpuField.OnDone.Invoke(typed);
            Assert.Equal(expected, popup.BuyInSlider.value);
            _f.Do("click CancelButton");
            Assert.True(_f.RunUntil(() => !_f.IsOpen(PopupStyle.BuyIn)));
            LeaveAll();
        }

        [Fact]
        public void ChatEmoticonTimeBankSitOutAddChipsAndLeaveWithConfirmation()
        {
            _f.Join("Oslo", 0).BuyinInpuField.OnDone.Invoke("500");
            _f.Do("click OkButton");
            var table = ManageObjectFacade.MultiTableManager.OpenedTableList.Single();
            Assert.True(_f.RunUntil(() => table.LocalPlayerViewModel.Value != null));
            var hero = table.LocalPlayerViewModel.Value;
            var act = table.TableActionViewModel;
            // The PC centre menu (emoticon, add chips) shows once the hero is seated.
            var centre = (GameTableMenuCenterViewPC)table.TableMenuMediator.TableMenuCenter;
            Assert.True(_f.RunUntil(() => centre.EmoticonButton.gameObject.activeInHierarchy && centre.AddChip.gameObject.activeInHierarchy));
            _f.Do("click EmoticonButton");
            Assert.True(table.TableActionMediator.EmoticonView.IsOpen);
            // The first emoticon of the first page (filled at the list's next frame), clicked through its own button.
            Assert.True(_f.RunUntil(() => table.TableActionMediator.EmoticonView.GetComponentInChildren<UIItemEmoticonCategory>() != null, 1));
            table.TableActionMediator.EmoticonView.GetComponentInChildren<UIItemEmoticonCategory>().Emoticons.Keys.First().Button.onClick.Invoke();
            Assert.True(_f.RunUntil(() => hero.BubbleMessage.Value != null && hero.BubbleMessage.Value.SendBubbleType == SendBubbleType.Emoticon));
            _f.Do("type ChattingView/InputFieldExtension hello table");
            _f.Do("click SendButton");
            Assert.True(_f.RunUntil(() => hero.BubbleMessage.Value != null && hero.BubbleMessage.Value.Message == "hello table"));
            // The hero lets the turn run out into the time bank, then the server sits the hero out
            // (on PC a public table offers no sit-out toggle; deal-me-in comes back with the kick-out countdown).
            Assert.True(_f.RunUntil(() => act.LocalTurnToAct.Value, 15));
            Assert.True(_f.RunUntil(() => hero.BettingTimeType.Value == BettingTimeTypes.Extra, 10));
            // The hero's seat shows the time bank running.
            var bank = table.GetComponentsInChildren<PlayerSeatMediator>().Single(s => s.PlayerViewModel == hero).CurrentHudView.PlayerTimeBank;
            Assert.True(_f.RunUntil(() => bank.gameObject.activeInHierarchy && bank.BettingType.Value == BettingTimeTypes.Extra));
            Assert.True(_f.RunUntil(() => hero.IsSitOut.Value == true, 10));
            Assert.InRange(act.KickOutRemainingSeconds.Value, 61, 300);
            // Sat out, the hand over: chips added land at once.
            Assert.True(_f.RunUntil(() => !act.IsPlaying, 15));
            var before = hero.Stack.Value;
            _f.Do("click AddChipButton");
            Assert.True(_f.RunUntil(() => _f.IsOpen(PopupStyle.BuyIn)));
            _f.Do("click BuyinButton");
            _f.RunUntil(() => false, 0.1f);
            _f.Do("type BuyinInpuField 200");
            _f.Do("click OkButton");
            Assert.True(_f.RunUntil(() => hero.Stack.Value == before + 200));
            _f.Do("click DealMeIn");
            Assert.True(_f.RunUntil(() => hero.IsSitOut.Value == false));
            // Seated in a hand, leaving asks first.
            Assert.True(_f.RunUntil(() => table.TableActionViewModel.IsPlaying, 15));
            _f.Do("click LeaveTableButton");
            _f.Do("click OkButton");
            Assert.True(_f.RunUntil(() => ManageObjectFacade.MultiTableManager.OpenTableCount == 0));
        }

        [Fact]
        public void APlayersProfileFromASeat()
        {
            _f.Join("Lisbon", 5).BuyinInpuField.OnDone.Invoke("100");
            _f.Do("click OkButton");
            var table = ManageObjectFacade.MultiTableManager.OpenedTableList.Single();
            Assert.True(_f.RunUntil(() => table.LocalPlayerViewModel.Value != null));
            var hero = table.LocalPlayerViewModel.Value;
            // A bot's avatar opens that player's profile.
            var bot = table.GetComponentsInChildren<PlayerSeatMediator>().First(s => s.PlayerViewModel != null && s.PlayerViewModel.HasPlayer && s.PlayerViewModel != hero);
            ExecuteEvents.Execute(bot.CurrentHudView.AvatarImage.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
            Assert.True(_f.RunUntil(() => _f.IsOpen(PopupStyle.OtherProfile)));
            var profile = ManageObjectFacade.PopupManager.Get(PopupStyle.OtherProfile);
            var name = profile.GetComponentInChildren<Assets.Scripts.UI.Popup.Profile.OtherProfileView>(true).UserNameText;
            Assert.True(_f.RunUntil(() => name.text == bot.PlayerViewModel.NickName.Value));
            profile.Hide();
            LeaveAll();
        }

        [Fact]
        public void HandHistoryListAndReplay()
        {
            // Carol sits in too and folds when asked: a button who folds first ends the hand with 0.
            using var carol = new SecondClient(_f, "carol", "carol123");
            carol.Enter(ManageObjectFacade.LobbyTableListModel.OriginTableForLobbyFromServer.Values.First(t => t.Name.Id == "Oslo"));
            carol.Table.BindProtocol<NotifyTableAskActionParameter>((int)WeltadorClientTableCallbackEnum.NotifyAskAction, a =>
            { if (a.SeatIndex == 7) carol.Table.Send((int)WeltadorClientTableEnum.DoAction, new DoActionRequest { GameId = a.GameId, ActionId = a.ActionId, ActionType = ActionType.Fold }); }, true);
            using var pump = Observable.EveryUpdate().Subscribe(_ => { while (carol.Table.DispatchNext()) { } });
            carol.Ask<TakeSeatResponse>(carol.Table, (int)WeltadorClientTableEnum.TakeSeat, new TakeSeatRequest { SeatIndex = 7, BuyInAmount = 200 });
            _f.Join("Oslo", 3).BuyinInpuField.OnDone.Invoke("200");
            _f.Do("click OkButton");
            var table = ManageObjectFacade.MultiTableManager.OpenedTableList.Single();
            var act = table.TableActionViewModel;
            Assert.True(_f.RunUntil(() => act.LocalTurnToAct.Value, 15));
            _f.Do("click Fold");
            // Folded, the hero may still show the cards once the hand is over: every seat sees them.
            var show = table.GetComponentInChildren<ClientGameTableActionButtonView>().ShowMuckButton;
            Assert.True(_f.RunUntil(() => show.gameObject.activeInHierarchy, 15));
            _f.Do("click ShowMuckButton");
            var hero = table.LocalPlayerViewModel.Value;
            Assert.True(_f.RunUntil(() => hero.PocketCardViewModels[0].ShowCard.Value == CardViewModel.ShowCardStyle.ShowMuck));
            // The hero folds when asked till the last hand has a 0 result.
            bool Zero() => ManageObjectFacade.HandHistoryManager.ListHandHistoryInformation.Where(h => h.TableId == table.TableId).OrderBy(h => h.HandId).LastOrDefault()?.Players.Any(p => p.TotalEarnedAmount == 0) == true;
            while (!Zero())
            {
                Assert.True(_f.RunUntil(() => act.LocalTurnToAct.Value || Zero(), 15));
                if (!Zero()) _f.Do("click Fold");
            }
            _f.Do("click HandHistory");
            Assert.True(_f.RunUntil(() => _f.IsOpen(PopupStyle.HandHistoryList)));
            var item = Object.FindObjectsOfType<UIItemHandHistory>().First(i => i.gameObject.activeInHierarchy);
            item.InfoButton.onClick.Invoke();
            Assert.True(_f.RunUntil(() => _f.IsOpen(PopupStyle.HandHistory)));
            // The replay's hand: the hero among its players, with the seat it sat in.
            var replayed = ManageObjectFacade.HandHistoryManager.GetTableList(table.TableId).Single(h => h.Selected.Value);
            Assert.Contains(replayed.HandHistoryPlayerViewModels, p => p.NickName == ManageObjectFacade.HeroModel.NickName);
            // Each result is the player's net of the hand, so the results add up to nothing.
            Assert.Equal(0, replayed.HandHistoryPlayerViewModels.Sum(p => p.TotalEarnedAmount));
            // Every player has a seat, the one whose result is 0 too.
            Assert.Equal(replayed.HandHistoryPlayerViewModels.Count, Object.FindObjectOfType<HandHistoryTableView>().HandPlayers.GetComponentsInChildren<HandHistoryPlayerView>().Length);
            ManageObjectFacade.PopupManager.Get(PopupStyle.HandHistory).Hide();
            _f.Do("click _closeButton");
            Assert.False(_f.IsOpen(PopupStyle.HandHistoryList));
            LeaveAll();
        }

        [Fact]
        public void TwoTablesSwitchTabsAndTheTableLimit()
        {
            var mtm = ManageObjectFacade.MultiTableManager;
            _f.Join("Lisbon", 4);
            _f.Do("click CancelButton");
            ManageObjectFacade.FlowManager.Change(PopupStyle.Lobby);
            _f.Join("Quito", 1);
            _f.Do("click CancelButton");
            Assert.Equal(2, mtm.OpenTableCount);
            // One tab per open table in slot order (the next slot offers a new table).
            var tabs = Object.FindObjectsOfType<OpenedTableItemMediator>().Where(t => t.gameObject.activeInHierarchy).OrderBy(t => t.transform.parent.name).ToList();
            foreach (var i in new[] { 0, 1, 0 })
            {
                tabs[i].ItemView.NotSelectedTableImage.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
                Assert.True(_f.RunUntil(() => mtm.LastSelectTable.Value == mtm.OpenedTableList[i]));
                Assert.Equal(new[] { i == 0, i == 1 }, mtm.OpenedTableList.Select(t => t.TableEnabled.Value));
            }
            LeaveAll();
        }

        /// <summary>Checked and called till the hero is asked on the river: the board's five cards show their faces.</summary>
        [Fact]
        public void TheDealtBoardShowsItsFaces()
        {
            _f.Join("Lisbon", 0).BuyinInpuField.OnDone.Invoke("100");
            _f.Do("click OkButton");
            var table = ManageObjectFacade.MultiTableManager.OpenedTableList.Single();
            var act = table.TableActionViewModel;
            var board = table.TableViewModel.CommunityCardViewModels;
            bool River() => board.Count(c => HandExtension.IsValid(c.Card.Value)) == 5;
            while (_f.RunUntil(() => act.LocalTurnToAct.Value, 15) && !River())
            {
                _f.Do(act.CheckVisibility ? "click Check" : "click Call");
                _f.RunUntil(() => !act.LocalTurnToAct.Value, 5);
            }
            Assert.True(River());
            _f.RunUntil(() => false, 1);
            var screen = _f.Do("show");
            for (int i = 0; i < 5; i++)
                Assert.Contains($"Card{i}/FrontImage: {ManageObjectFacade.SpritePool.GetCardSprite(board[i].Card.Value.Ordinal).name}", screen);
            LeaveAll();
        }

        /// <summary>A hand played to its end, then replayed from the table's hand list: its board and each street's actions.</summary>
        [Fact]
        public void TheReplayShowsTheBoardAndTheStreetsActions()
        {
            _f.Join("Oslo", 2).BuyinInpuField.OnDone.Invoke("200");
            _f.Do("click OkButton");
            var table = ManageObjectFacade.MultiTableManager.OpenedTableList.Single();
            var act = table.TableActionViewModel;
            var hands = ManageObjectFacade.HandHistoryManager.HandHistoryViewModels;
            var before = hands.Count(h => h.TableId == table.TableId);
            bool Ended() => hands.Count(h => h.TableId == table.TableId) > before + 1;
            while (_f.RunUntil(() => act.LocalTurnToAct.Value || Ended(), 15) && !Ended())
            {
                _f.Do(act.CheckVisibility ? "click Check" : "click Call");
                _f.RunUntil(() => !act.LocalTurnToAct.Value, 5);
            }
            _f.Do("click HandHistory");
            Assert.True(_f.RunUntil(() => _f.IsOpen(PopupStyle.HandHistoryList)));
            _f.Do("click TargetObject_0/InfoButton");
            Assert.True(_f.RunUntil(() => _f.IsOpen(PopupStyle.HandHistory)));
            var replayed = ManageObjectFacade.HandHistoryManager.GetTableList(table.TableId).Single(h => h.Selected.Value);
            _f.RunUntil(() => false, 0.3f);
            var screen = _f.Do("show");
            Assert.Equal(5, replayed.CommunityCards.Count);
            for (int i = 0; i < 5; i++)
                Assert.Contains($"Card{i}/FrontImage: {ManageObjectFacade.SpritePool.GetCardSprite(replayed.CommunityCards[i].Ordinal).name}", screen);
            foreach (var street in new[] { StreetType.Blinds, StreetType.PreFlop, StreetType.Flop, StreetType.Turn, StreetType.River })
                Assert.Contains($"{street}/HandHistoryStreetPlayer_1/BettingMsg: {replayed.HandHistoryStreetViewModels[street][0].ActionMsg}", screen);
            // The showdown's End rows: each shown hand's best five cards and what it won.
            Assert.Contains("End/HandHistoryStreetPlayer_1/BettingMsg: +", screen);
            Assert.Contains("ShowBestObject/Card4: Card", screen);
            // The older hand in the same rows: each row shows one name.
            _f.Do("click _nextButton");
            _f.RunUntil(() => false, 0.3f);
            var older = _f.Do("show");
            Assert.Equal(older.Split("/BettingMsg: ").Length, older.Split("/NameHero: ").Length + older.Split("/NameOther: ").Length - 1);
            ManageObjectFacade.PopupManager.Get(PopupStyle.HandHistory).Hide();
            _f.Do("click _closeButton");
            LeaveAll();
        }

        /// <summary>At a cash table the centre menu offers emoticons and chips, no tourney's rebuy or add-on.</summary>
        [Fact]
        public void ACashTablesCentreMenuHasNoRebuyOrAddOn()
        {
            _f.Join("Lisbon", 4).BuyinInpuField.OnDone.Invoke("100");
            _f.Do("click OkButton");
            var table = ManageObjectFacade.MultiTableManager.OpenedTableList.Single();
            Assert.True(_f.RunUntil(() => table.LocalPlayerViewModel.Value != null && table.TableMenuMediator.TableMenuCenter.gameObject.activeInHierarchy));
            var screen = _f.Do("show");
            Assert.Contains("AddChipButton", screen);
            Assert.DoesNotContain("RebuyButton", screen);
            Assert.DoesNotContain("AddOnButton", screen);
            LeaveAll();
        }
    }
}
