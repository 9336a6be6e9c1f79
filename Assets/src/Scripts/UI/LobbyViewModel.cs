using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.GameDataModels;
using Assets.Scripts.ManageObject;
using Assets.Scripts.UI.Popup.Lobby;
using Norsatix.Services.Protocol.Account;
using Norsatix.Services.Protocol.GameTable;
using UniRx;
using Weltador.Common;

namespace Assets.Scripts.UI
{
    /// <summary>
    /// State of the lobby screens shared by the lobby views and popups.
    /// </summary>
    public class LobbyViewModel : SimpleManageObject
    {
        /// <summary>
        /// True while a popup or an alert is open over the lobby, so the lobby pages do not swipe.
        /// </summary>
        public readonly ReactiveProperty<bool> SwipeLock = new ReactiveProperty<bool>(false);

        public ReactiveProperty<SlideDirection> HoldSlide = new ReactiveProperty<SlideDirection>(SlideDirection.None);

        public readonly ReactiveProperty<LobbyName> CurrentLobby = new ReactiveProperty<LobbyName>(LobbyName.Home);

        /// <summary>
        /// Set once the lobby requests have been answered; until then the PC lobby keeps the login
        /// popup over it.
        /// </summary>
        public readonly ReactiveProperty<bool> IsInitializedLobby = new ReactiveProperty<bool>(false);

        public readonly ReactiveCollection<GiftBoxItem> GiftBoxItems = new ReactiveCollection<GiftBoxItem>();

        public readonly ReactiveProperty<StatePurchase> StatePurchase = new ReactiveProperty<StatePurchase>(GameDataModels.StatePurchase.None);

        /// <summary>
        /// The table type picked in the cash-game lobby.
        /// </summary>
        public TableType SelectedTableType;

        public List<TableType> SelectTableTypes = new List<TableType>();

        public GameType LobbySelectGameType;

        private readonly ReactiveProperty<int> _level = new ReactiveProperty<int>();

        /// <summary>
        /// The hero's level as the lobby shows it.
        /// </summary>
        public int Level
        {
            get { return _level.Value; }
            set { _level.Value = value; }
        }

        /// <summary>
        /// Cleared while a buddy message history request is on its way, so scrolling asks once.
        /// </summary>
        public bool CanUpdateBuddyMessageHistory = true;

        public IObservable<int> ObserveLevel()
        {
            return _level;
        }

        /// <summary>
        /// Takes the table types the server sent for the lobby.
        /// </summary>
        public void UpdateTableTypes()
        {
            var tableTypes = ManageObjectFacade.LobbyTableListModel == null ? null : ManageObjectFacade.LobbyTableListModel.OriginTableTypesFromServer.Value;
            SelectTableTypes = tableTypes == null ? new List<TableType>() : tableTypes.ToList();
        }

        public override void UnInitialize()
        {
            GiftBoxItems.Clear();
            SelectTableTypes.Clear();
            base.UnInitialize();
        }
    }
}
