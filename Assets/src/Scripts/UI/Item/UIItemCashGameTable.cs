/*
 * Draws one cash-game table entry in the lobby list and turns its buttons into lobby actions.
 * SetTableData must run first: it stores the table type that the click handlers and player-count
 * polling read, fills the labels and restarts the polling subscription held in _disposable. The
 * show-table button records the selection and publishes a message to open the detail page. The
 * play button and a double click on the focus area both join only if the hero's balance covers the
 * minimum buy-in.
 */
using System;
using Assets.Scripts.Common;
using Assets.Scripts.ManageObject;
using Assets.Scripts.Network;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.UI.Popup;
using Assets.Scripts.UI.Popup.Lobby;
using Assets.Scripts.UI.Support;
using Assets.Scripts.Util;
using Norsatix.Services.Protocol;
using Norsatix.Services.Protocol.GameTable;
using Weltador.Common;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace Assets.Scripts.UI.Item
{
    public class UIItemCashGameTable : MonoBehaviour
    {
        public Image TableBgImage;
        public TextExtension TableTitleText;
        public Button ShowTableButton;
        public Button PlayButton;
        public TextExtension BlindText;
        public TextExtension BuyinText;
        public TextExtension PlayerCountText;
        public Button FocusButton;
        public Color HoldemColor;
        public Color OmahaColor;

        public Image BlindTextBackground;
        public Image BuyinTextBackground;

        /// <summary>
        /// Set by SetTableData and read by every click handler and by GetPlayerCount.
        /// </summary>
        private TableType _tableType;

        /// <summary>
        /// Holds only the player-count polling subscription; button subscriptions are tied to the
        /// game object instead.
        /// </summary>
        private CompositeDisposable _disposable = new CompositeDisposable();

        private void Awake()
        {
            ShowTableButton.OnClickAsObservable()
                .Subscribe(_ =>
                {
                    ManageObjectFacade.LobbyViewModel.SelectedTableType = _tableType;
                    MessageBroker.Default.Publish(new SubLobbyPageInfo(SubLobbyPage.CashGameDetail));
                })
                .AddTo(gameObject);

            PlayButton.OnClickAsObservable()
                .Subscribe(_ =>
                {
                    CheckMinBuyin();
                })
                .AddTo(gameObject);

            // Double-clicking the entry acts the same as the play button.
            FocusButton.OnDoubleClick(200)
                .Subscribe(_ =>
                {
                    CheckMinBuyin();
                })
                .AddTo(gameObject);
        }

        private void OnDestroy()
        {
            Dispose();
        }

        public void SetTableData(TableType tableType)
        {
            TableTitleText.text = tableType.Name;
            // The detail-page button only appears for tables joined manually.
            ShowTableButton.gameObject.SetActive(tableType.JoinType == JoinGameType.Manual);
            BlindText.text = SupportCashGame.GetBlindText(tableType.Stake);
            BuyinText.text = SupportCashGame.GetBuyinText(tableType.Stake);

            TableBgImage.sprite = ManageObjectFacade.SpritePool.GetCashGameStageSprite(tableType.StageId);
            _tableType = tableType;

            // Game types other than Holdem and Omaha keep whatever colors the backgrounds already
            // had.
            if (tableType.GameType.Equals(GameType.Holdem))
            {
                BlindTextBackground.color = HoldemColor;
                BuyinTextBackground.color = HoldemColor;
            }

            if (tableType.GameType.Equals(GameType.Omaha))
            {
                BlindTextBackground.color = OmahaColor;
                BuyinTextBackground.color = OmahaColor;
            }

            GetPlayerCount();
            // The previous table's polling is disposed and a fresh container is made, so repeated
            // calls leave only one polling subscription running.
            Dispose();
            _disposable = new CompositeDisposable();

            // 실시간으로 플레이어수를 가져오면 두명이상이면 기다리는 시간이 자주 발생하니 10초에 1번만 체크하자
            gameObject.UpdateAsObservable().Buffer(TimeSpan.FromSeconds(10))
                .Subscribe(_ =>
                {
                    GetPlayerCount();
                })
                .AddTo(_disposable);
        }

        private void Dispose()
        {
            // Nulls the field after disposing, so calling again before a new container is made
            // does nothing.
            if (_disposable != null)
            {
                _disposable.Dispose();
                _disposable = null;
            }
        }

        private void CheckMinBuyin()
        {
            var heroBalance = ManageObjectFacade.HeroModel.Balance.Value;

            // An equal balance is enough: with MinBuyIn 1000, a balance of 1000 joins and 999
            // shows the alert.
            if (heroBalance >= _tableType.Stake.MinBuyIn)
            {
                SupportCashGame.DoAutoJoin(_tableType, true);
                ManageObjectFacade.LobbyViewModel.SelectedTableType = _tableType;
            }
            else
            {
                // Closing the not-enough-balance alert puts focus back on this entry.
                SystemAlert.SetMessage("AlertLabel",
                    StringTableHelper.FromStringTableKey(UnityClientError.ErrorNotEnoughBalance),
                    ButtonType.Ok,
                    (buttonType, isTimeOut) => { FocusButton.Select(); })
                    .SetDialog(DialogType.Modal);
            }
        }

        private void GetPlayerCount()
        {
            // Reads the count from the lobby table list model for the stored table type.
            PlayerCountText.text = ManageObjectFacade.LobbyTableListModel.GetPlayerCount(_tableType).ToString();
        }
    }
}
