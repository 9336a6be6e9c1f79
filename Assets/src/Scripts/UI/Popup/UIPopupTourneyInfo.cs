/*
 * Shows the tournament lobby detail popup for one TourneyViewModel, with info, description,
 * payouts, prize pool, players, structure and registration panels. Initialize wires the close
 * button, the tab toggles, the info tooltip, and a watch on the service's sorted tourney list that
 * hides the popup once its tourney disappears from it. Show subscribes to the tourney over the
 * socket when not already subscribed and requests tables and players as needed. It then calls
 * BindTourneyViewModel, which passes the model to every panel and starts a one-second refresh.
 * Hide unsubscribes when the user is neither registered nor observing, and stops the refresh.
 */
using System;
using System.Linq;
using Assets.Scripts.GameDataModels.Tourney;
using Assets.Scripts.ManageObject;
using Assets.Scripts.Platform;
using Assets.Scripts.Services;
using Assets.Scripts.UI.Popup.Lobby;
using Assets.Scripts.UI.Popup.Tournament;
using Weltador.Common;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Popup
{
    public class UIPopupTourneyInfo : LobbySub
    {
        public Button CloseButton;

        public TourneyInfoView TourneyInfoView;
        public DescriptionView DescriptionView;
        public PayoutsView PayoutsView;
        public TotalPrizePoolView TotalPrizePoolView;
        public PlayersView PlayersView;
        public StructureView StructureView;
        public TourneyRegistrationView TourneyRegistrationView;

        public Toggle ToggleDescription;
        public Toggle TogglePayouts;
        public Toggle TogglePlayers;
        public Toggle ToggleStructure;

        public Button InfoButton;
        public Button InfoImage;

        private TourneyViewModel _tourneyViewModel;
        /// <summary>
        /// Holds the subscriptions for the current binding, mainly the one-second refresh.
        /// BindTourneyViewModel recreates it and Dispose releases it.
        /// </summary>
        private CompositeDisposable _disposable;

        public override void Initialize()
        {
            base.Initialize();

            // The tooltip starts hidden. InfoButton shows it and a click on the tooltip itself
            // hides it again.
            this.InfoImage.gameObject.SetActive(false);

            this.CloseButton.OnClickAsObservable()
                .Subscribe(_ => this.Hide())
                .AddTo(this.gameObject);

            // ObserveEveryValueChanged polls isOn once per frame, so a panel follows its toggle
            // however isOn was changed, including from code such as Show.
            this.ToggleDescription.ObserveEveryValueChanged(v => v.isOn)
                .Subscribe(on => DescriptionView.gameObject.SetActive(on))
                .AddTo(gameObject);

            this.TogglePayouts.ObserveEveryValueChanged(v => v.isOn)
                .Subscribe(on => PayoutsView.gameObject.SetActive(on))
                .AddTo(gameObject);

            this.TogglePlayers.ObserveEveryValueChanged(v => v.isOn)
                .Subscribe(on => PlayersView.gameObject.SetActive(on))
                .AddTo(gameObject);

            this.ToggleStructure.ObserveEveryValueChanged(v => v.isOn)
                .Subscribe(on => StructureView.gameObject.SetActive(on))
                .AddTo(gameObject);

            if (InfoButton != null)
            {
                this.InfoButton.OnClickAsObservable()
                    .Subscribe(_ =>
                    {
                        if (this.InfoImage != null)
                        {
                            // Moves the tooltip's first child to the info button's height, keeping
                            // its own x and z.
                            var tempTr = this.InfoImage.transform.GetChild(0);
                            tempTr.position = new Vector3(tempTr.position.x, InfoButton.transform.position.y, tempTr.position.z);
                            this.InfoImage.gameObject.SetActive(true);
                        }
                    }).AddTo(gameObject);
            }

            if (InfoImage != null)
            {
                this.InfoImage.OnClickAsObservable()
                    .Subscribe(_ => this.InfoImage.gameObject.SetActive(false))
                    .AddTo(gameObject);
            }

            // Polls the service's list each frame and reacts when its value changes. Until Show
            // sets a model, the null check below makes this do nothing.
            ManageObjectFacade.TourneyService.SortedTourneys
                .ObserveEveryValueChanged(v => v.Value)
                .Subscribe(tourneys =>
                {
                    if (tourneys == null) return;
                    if (this._tourneyViewModel == null) return;
                    // Matches by TourneyId. If the shown tourney is no longer in the list, the
                    // popup hides itself.
                    var t = tourneys.FirstOrDefault(tourney => this._tourneyViewModel.TourneyId.Equals(tourney.TourneyId));

                    if (t == null)
                    {
                        this.Hide();
                    }
                })
                .AddTo(gameObject);
        }

        public override void Show(params object[] data)
        {
            base.Show(data);

            // The Description tab is selected on every Show, even when no data follows.
            this.ToggleDescription.isOn = true;

            // Without a model, only the tab reset above takes effect and no panel is bound.
            if (data == null || data.Length < 1) return;

            this._tourneyViewModel = (TourneyViewModel)data[0];

            if (this._tourneyViewModel == null) return;

            // IsSubscribing is checked so that a tourney already subscribed does not get a second
            // subscribe request.
            if (!this._tourneyViewModel.IsSubscribing)
            {
                SocketClientProtocolSender.Instance.SubscribeTourney(this._tourneyViewModel.TourneyId);
            }
            
            // A completed tourney refetches tables and players only when at most one player is
            // known or at most one player won money. For example, 10 players with 3 paid means no
            // request, and the lists held in the model are used.
            if (this._tourneyViewModel.TourneyEntryStatus.Value == Norsatix.Services.Protocol.TourneyEntryStatus.Completed)
            {
                if (this._tourneyViewModel.AllPlayers.Count <= 1 ||
                    this._tourneyViewModel.AllPlayers.Count(pair => pair.Value.AwardedMoney.Value > 0) <= 1)
                {
                    SocketClientProtocolSender.Instance.GetTourneyTables(this._tourneyViewModel.TourneyId);
                    SocketClientProtocolSender.Instance.GetTourneyPlayers(this._tourneyViewModel.TourneyId);
                }
            }
            else
            {
                SocketClientProtocolSender.Instance.GetTourneyTables(this._tourneyViewModel.TourneyId);
                SocketClientProtocolSender.Instance.GetTourneyPlayers(this._tourneyViewModel.TourneyId);
            }
            
            BindTourneyViewModel();
        }

        public override void Hide()
        {
            base.Hide();

            // Unsubscribes only when the user is not registered, not observing as a spectator, and
            // currently subscribed. Registered or observing users keep receiving updates after the
            // popup closes.
            if (this._tourneyViewModel != null &&
                !this._tourneyViewModel.IsRegistered.Value &&
                !this._tourneyViewModel.IsObserving &&
                this._tourneyViewModel.IsSubscribing)
            {
                SocketClientProtocolSender.Instance.UnsubscribeTourney(this._tourneyViewModel.TourneyId);
            }

            // Releases the refresh timer so it does not keep ticking after the popup is closed.
            Dispose();
        }

        public void BindTourneyViewModel()
        {
            // Releases any earlier binding first, so repeated Show calls do not stack several
            // one-second timers.
            Dispose();

            this._disposable = new CompositeDisposable();

            // Ticks every second, but the Where filter skips ticks while this GameObject is
            // inactive. Only the info and structure panels are refreshed on each tick.
            this._disposable.Add(
                Observable
                    .Interval(TimeSpan.FromSeconds(1))
                    .Where(_ => gameObject.activeInHierarchy)
                    .Subscribe(_ =>
                    {
                        TourneyInfoView.UpdateData();
                        StructureView.UpdateData();
                    })
                    .AddTo(this._disposable));

            // The info panel gets EnterPlayingTable as a callback, which it calls with a user id
            // to jump to that player's table.
            TourneyInfoView.SetData(this._tourneyViewModel, EnterPlayingTable);
            DescriptionView.SetData(this._tourneyViewModel);
            PayoutsView.SetData(this._tourneyViewModel);
            TotalPrizePoolView.SetData(this._tourneyViewModel);
            PlayersView.SetData(this._tourneyViewModel);
            StructureView.SetData(this._tourneyViewModel);
            TourneyRegistrationView.SetData(this._tourneyViewModel, TourneyRegistrationView.OwnerType.TounreyLobby);
        }

        private void Dispose()
        {
            // The null check makes a second Dispose in a row do nothing.
            if (this._disposable != null)
            {
                this._disposable.Dispose();
                this._disposable = null;
            }
        }

        private void EnterPlayingTable(Guid userId)
        {
            // A player with no playing table gives null. The method then returns without closing
            // the popup.
            var tourneyTable = this._tourneyViewModel.GetPlayingTable(userId);

            if (tourneyTable == null)
            {
                return;
            }

            // Hide runs before the join and may unsubscribe, because IsObserving is still false at
            // this point. The not-open branch below then sets IsObserving and subscribes again,
            // which keeps the subscription alive.
            this.Hide();

            var table = ManageObjectFacade.MultiTableManager.FindTableByTableId(tourneyTable.Id);

            // If the table is not open locally, a join request is queued as a tourney observer.
            // SeatIndex is -1 and the host name is resolved through DNS to an IP string.
            if (table == null)
            {
                this._tourneyViewModel.IsObserving = true;
                SocketClientProtocolSender.Instance.SubscribeTourney(this._tourneyViewModel.TourneyId);

                ManageObjectFacade.MultiTableManager.AddNewTableJoinRequest(
                    new TableData.TableJoinRequesetItem
                    {
                        TableName = this._tourneyViewModel.TourneyName,
                        TourneyId = this._tourneyViewModel.TourneyId,
                        SeatIndex = -1,
                        TableForLobby = tourneyTable.TableForLobby,
                        IpAddress = NetworkHelper.GetIPEndPointByDns(tourneyTable.ServiceConnectInfo.HostUrl, tourneyTable.ServiceConnectInfo.HostPort).Address.ToString(),
                        Port = tourneyTable.ServiceConnectInfo.HostPort,
                        JoinGameType = JoinGameType.Tourney,
                        IsTourneyObserver = true,
                    });
            }
            else
            {
                // If the table is already open, the flow switches to the game table screen and
                // that table is shown by its index.
                ManageObjectFacade.FlowManager.Change(PopupStyle.GameTableMain);
                ManageObjectFacade.MultiTableManager.ShowTableByTableIndex(table.TableIndex, false);
            }
        }
    }
}
