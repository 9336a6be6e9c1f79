/*
 * Shows the Macau lobby popup, which has two pages of table previews, one for Holdem and one for
 * Omaha, side by side on one sliding content panel. Changes to the server table list and table
 * types, and incoming player updates, each send a signal into _checkTableUpdater. A throttled
 * subscriber turns a burst of these signals into one rebuild of both preview lists through
 * SetTableMediator, which filters, picks and sorts the tables for each game type. The toggles,
 * swipes and the blind view model passed to Show choose which page is shown. All subscriptions are
 * tied to the game object's lifetime through AddTo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.ManageObject;
using Assets.Scripts.Network;
using Assets.Scripts.Services;
using Assets.Scripts.UI.Popup.Macau;
using Assets.Scripts.Util;
using Assets.Scripts.Util.Display;
using Norsatix.Services.Protocol.GameTable;
using Weltador.Common;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Popup
{
    public class UIPopupMacauLobby : LobbySub
    {
        public Button CloseButton;
        /// <summary>
        /// Each mediator only receives the lists SetTableMediator builds for its game type, but
        /// both receive every player update.
        /// </summary>
        public MacauTableMediator HoldemTableMediator;
        public MacauTableMediator OmahaTableMediator;

        public GameType TargetGameType;
        public GameBuyInType TargetBuyinType = GameBuyInType.Normal;
        [SerializeField] private Transform _hideCheckTransform;

        /// <summary>
        /// This starts as an empty view model, so the null check in CheckTableUpdate already passes
        /// before Show supplies a real one.
        /// </summary>
        private MacauBlindViewModel _selectBlind = new MacauBlindViewModel();

        public Toggle HoldemToggle;
        public Toggle OmahaToggle;

        /// <summary>
        /// The bool carries no data and is only a signal; SetValueAndForceNotify is needed because
        /// setting true again on a plain ReactiveProperty would not emit.
        /// </summary>
        private readonly ReactiveProperty<bool> _checkTableUpdater = new ReactiveProperty<bool>();

        public Lobby.SwipeComponent SwipeTable;

        public GameObject TableContent;

        public override void Initialize()
        {
            base.Initialize();

            SetHideCheckTransform(_hideCheckTransform);

            HoldemTableMediator.Init();
            OmahaTableMediator.Init();

            // 테이블 리스트가 변경될 때 마다.
            ManageObjectFacade.LobbyTableListModel.OriginTableForLobbyFromServer.ObserveCountChanged().Subscribe(_ => _checkTableUpdater.SetValueAndForceNotify(true)).AddTo(gameObject);

            // 게임타입 리스트 변경 시 타입이 바뀌었는지 검사후, 갱신.
            ManageObjectFacade.LobbyTableListModel.OriginTableTypesFromServer.ObserveEveryValueChanged(v => v.Value).Where(v => v != null).Subscribe(_ => _checkTableUpdater.SetValueAndForceNotify(true)).AddTo(gameObject);

            // A burst of change signals becomes one rebuild, run after 5 frames without a new
            // signal. Both game types are rebuilt here.
            _checkTableUpdater.Where(v => v).ThrottleFrame(5).Subscribe(_ => CheckTableUpdate()).AddTo(gameObject);

            // ObserveEveryValueChanged polls isOn every frame, so a toggle switched from code (a
            // swipe or Show) moves the panel just as a click does. Only switching on moves the
            // panel, and the first poll emits the current state.
            HoldemToggle.ObserveEveryValueChanged(v => v.isOn).Subscribe(on =>{
                if(on) MoveTable(GameType.Holdem);
            }).AddTo(gameObject);

            OmahaToggle.ObserveEveryValueChanged(v => v.isOn).Subscribe(on=>{
                if(on) MoveTable(GameType.Omaha);
            }).AddTo(gameObject);

            // The swipe only flips a toggle, and the toggle observers above do the move, so swipes
            // and clicks share one path.
            SwipeTable.CallBackSwipe = CallBackSwipeTable;

            CloseButton.onClick.AsObservable().Subscribe(_ =>
            {
                // Resets the selection that Show set from the blind view model.
                ManageObjectFacade.LobbyViewModel.LobbySelectGameType = GameType.UnKnown;
                Hide();
            })
            .AddTo(gameObject);
        }

        /// <summary>
        /// Left selects the Holdem page and Right the Omaha page; any other direction value is
        /// ignored.
        /// </summary>
        void CallBackSwipeTable(int direct)
        {
            if(direct == (int)SwipeDirect.Left)
            {
                HoldemToggle.isOn = true;
            }
            else if(direct == (int)SwipeDirect.Right)
            {
                OmahaToggle.isOn = true;
            }    
        }

        void MoveTable(GameType gameType)
        {
            // Holdem puts the panel at local x 0, and any other type puts it at x -960. The 0.3 s
            // ease starts from the panel's current position, so a move that interrupts another
            // continues smoothly.
            var durationTime = 0.3f;
            var easeType = iTween.EaseType.easeOutQuad;

            if(gameType.Equals(GameType.Holdem))
            {
                TweenUtil.MoveLocalToLocal(TableContent,TableContent.transform.localPosition,new Vector3(0,0,0),durationTime,0f,easeType);
            }
            else
            {
                TweenUtil.MoveLocalToLocal(TableContent,TableContent.transform.localPosition,new Vector3(-960,0,0),durationTime,0f,easeType);
            }
        }

        /// <summary>
        /// Both mediators get the update whatever list holds the table, and a throttled rebuild is
        /// then requested.
        /// </summary>
        public void UpdatePlayersViewModel(Guid tableId, List<TablePlayer> players)
        {
            HoldemTableMediator.UpdatePlayersViewModel(tableId, players);
            OmahaTableMediator.UpdatePlayersViewModel(tableId, players);

            this._checkTableUpdater.SetValueAndForceNotify(true);
        }

        public void UpdateReservePlayersViewModel(Guid tableId, List<ReservedPlayer> players)
        {
        }

        private void CheckTableUpdate()
        {
            // Both lists are rebuilt, so whichever page is shown stays current.
            if (_selectBlind != null)
            {
                SetTableMediator(GameType.Holdem);
                SetTableMediator(GameType.Omaha);
            }
        }

        /// <summary>
        /// Only Normal buy-in tables are listed, because both callers use the default. Each
        /// matching server table type contributes the tables whose game type, buy-in type and type
        /// id all match it.
        /// </summary>
        private void SetTableMediator(GameType gameType, GameBuyInType buyInType = GameBuyInType.Normal)
        {
            var typeList = ManageObjectFacade.LobbyTableListModel.OriginTableTypesFromServer.Value.Where(
                type => type.GameType.Equals(gameType) && type.GameBuyInType.Equals(buyInType));

            var list = new List<TableForLobby>();
            // 테이블리스트에서 들어온 테이블 타입들.
            foreach (var type in typeList)
            {
                var innerType = type;

                var foundList = ManageObjectFacade.LobbyTableListModel.OriginTableForLobbyFromServer.Values.Where(
                    table => table.TableType.GameType.Equals(innerType.GameType)
                    && table.TableType.GameBuyInType.Equals(innerType.GameBuyInType)
                    && table.TableType.Id.Equals(innerType.Id));

                // For an Auto join type only the first matching table, in the enumeration order of
                // Values, is listed. Other join types list every match.
                list.AddRange(type.JoinType.Equals(JoinGameType.Auto) ? foundList.Take(1) : foundList);
            }

            // Higher MinBuyIn comes first, then more current players, then ascending Name.Suffix.
            // For example, (100, 2 players), (100, 5 players) and (200, 0 players) sort to 200/0,
            // 100/5, 100/2.
            list.Sort((x, y) =>
            {
                var result = y.Stake.MinBuyIn.CompareTo(x.Stake.MinBuyIn);
                if (result == 0)
                {
                    result = y.CurrentPlayers.CompareTo(x.CurrentPlayers);
                }
                if (result == 0)
                {
                    result = x.Name.Suffix.CompareTo(y.Name.Suffix);
                }
                return result;
            });

            // A list built for any other game type is discarded.
            if (gameType.Equals(GameType.Holdem))
            {
                HoldemTableMediator.SetPreviewList(list);
            }
            else if (gameType.Equals(GameType.Omaha))
            {
                OmahaTableMediator.SetPreviewList(list);
            }
        }

        public override void Show(params object[] data)
        {
            base.Show(data);

            // If data[0] is not a MacauBlindViewModel, the earlier selection and the toggles stay
            // unchanged.
            if (data.Length > 0 && data[0] is MacauBlindViewModel)
            {
                _selectBlind = (MacauBlindViewModel)data[0];

                if (_selectBlind.GameType.Equals(GameType.Holdem))
                {
                    HoldemToggle.isOn = true;
                }
                else if (_selectBlind.GameType.Equals(GameType.Omaha))
                {
                    OmahaToggle.isOn = true;
                }

                ManageObjectFacade.LobbyViewModel.LobbySelectGameType = _selectBlind.GameType;
            }

            // Rebuilds right away so the lists are filled on show, without waiting for the
            // throttled signal.
            SetTableMediator(GameType.Holdem);
            SetTableMediator(GameType.Omaha);
        }

        /// <summary>
        /// Only sends the player request for the table; nothing here waits for the reply.
        /// </summary>
        public void OnTableSelected(Guid tableId)
        {
            var sender = SocketClientProtocolSender.Instance;
            sender.GetTablePlayers(tableId);
        }
    }
}
