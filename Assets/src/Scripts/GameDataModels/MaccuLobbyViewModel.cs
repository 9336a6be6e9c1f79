/*
 * Holds the lobby's current selection (blind index, game type, buy-in type and table) and the
 * target filter used to count lobby tables. Initialize stores an optional callback and watches the
 * blind index and the selected game type. Whenever either changes, the callback's
 * OnControllerTriggerChanged is notified.
 */
using System;
using Assets.Scripts.ManageObject;
using Assets.Scripts.Util;
using Norsatix.Services.Protocol.GameTable;
using Weltador.Common;
using UniRx;
using UnityEngine;

namespace Assets.Scripts.GameDataModels {
    public class MaccuLobbyViewModel {
        private readonly ReactiveProperty<Int32> _currentBlindIndex = new ReactiveProperty<Int32>();
        private readonly ReactiveProperty<GameType> _currentSelectedGametype = new ReactiveProperty<GameType>();
        public GameType TargetGameType;
        public GameBuyInType TargetBuyInType = GameBuyInType.Normal;
        public GameBuyInType CurrentSelectedBuyInType = GameBuyInType.Normal;


        public Guid CurrentSelectedTableId { get; set; }
        public ReactiveProperty<Int64> SmallBlind;
        public ReactiveProperty<Int64> BigBlind;
        public ReactiveProperty<Int64> MinBuyInAmount;
        public ReactiveProperty<Int64> MaxBuyInAmount;
        public ReactiveProperty<int> OpendTableCount;
        private const GameLimitType TargetGameLimitType = GameLimitType.Limit;
        
        private IMaccuLobbyViewModel _callBack;

        /// <summary>
        /// Counts tables in LobbyTableListModel whose game type and buy-in type both equal
        /// TargetGameType and TargetBuyInType, so set those targets first.
        /// </summary>
        public int GetTableCount() {
            return ManageObjectFacade.LobbyTableListModel.GetTableCount((key, value) => {
                return key.Value.TableType.GameType == TargetGameType && key.Value.TableType.GameBuyInType == TargetBuyInType;
            });
        }
        /// <summary>
        /// Backed by a reactive property, so changes are picked up by the watcher set up in
        /// Initialize.
        /// </summary>
        public Int32 CurrentBlindIndex {
            get { return _currentBlindIndex.Value; }
            set { _currentBlindIndex.Value = value; }
        }

        public GameType CurrentSelectedGameType {
            get { return _currentSelectedGametype.Value; }
            set { _currentSelectedGametype.Value = value; }
        }

        public void Initialize(IMaccuLobbyViewModel callBack = null) {
            _callBack = callBack;
            // ObserveEveryValueChanged polls once per frame and emits its first value immediately.
            // The callback therefore fires once per watch right after Initialize, and later one
            // frame after a change rather than on the assignment itself. A value set and reverted
            // within one frame is not reported.
            _currentBlindIndex.ObserveEveryValueChanged(index => index.Value).Subscribe(OnBlindIndexChanged);
            _currentSelectedGametype.ObserveEveryValueChanged(gameType => gameType.Value).Subscribe(OnGameTypeChanged);
        }

        private void OnBlindIndexChanged(Int32 newBlindIndex) {
            OnControllerTriggerChanged();
        }

        private void OnGameTypeChanged(GameType newGameType) {
            OnControllerTriggerChanged();
        }

        /// <summary>
        /// With a null callback, changes are still observed but nothing is notified.
        /// </summary>
        private void OnControllerTriggerChanged() {
            if (null != _callBack) _callBack.OnControllerTriggerChanged();
        }

        private void OnCurrentBlindTableCreated() {
            if (null != _callBack) _callBack.OnCurrentBlindTableCreated();
        }

        private void OnCurrentBlindTableClosed() {
            if (null != _callBack) _callBack.OnCurrentBlindTableClosed();
        }

        private void OnCurrentBlindTableUpdated() {
            if (null != _callBack) _callBack.OnCurrentBlindTableUpdated();
        }
    }
}
