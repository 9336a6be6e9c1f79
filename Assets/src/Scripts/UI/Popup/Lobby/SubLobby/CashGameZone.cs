/*
 * Shows the recommended Hold'em and Omaha cash table types for the hero's balance: stage art,
 * blinds, buy-in and a combined player count. It also has buttons that auto-join either type or
 * open the cash game detail page for the Hold'em type. While the lobby is active, balance changes
 * and the arrival of the server table type list push true into a reactive flag. That flag is
 * throttled so bursts lead to one RecommendationBlind call. That call stores the chosen types for
 * the buttons and restarts a ten-second player count poll. Hide stops only the poll, and
 * InactiveLobby drops every subscription and blanks the labels.
 */
using System;
using System.Linq;
using Assets.Scripts.ManageObject;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.UI.Support;
using Assets.Scripts.Util;
using Norsatix.Services.Protocol.GameTable;
using Weltador.Common;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Popup.Lobby.SubLobby
{
    public class CashGameZone : PcLobbyBase
    {
        public TextExtension TitleText;

        public TextExtension PlayerCountText;

        public TextExtension HoldemBlindsText;

        public TextExtension OmahaBlindsText;

        public TextExtension HoldemBuyinText;

        public TextExtension OmahaBuyinText;

        public Button PlayHoldemButton;

        public Button PlayOmahaButton;

        public Button ShowTableButton;

        public Image StageImage;

        /// <summary>
        /// SetValueAndForceNotify is used on it, so repeated true values still notify even though
        /// the value never changes.
        /// </summary>
        private readonly ReactiveProperty<bool> _recommendationBlindChanger =
            new ReactiveProperty<bool>();

        /// <summary>
        /// Either type field may be null when no table type fits the balance, and the button
        /// handlers pass it on as is.
        /// </summary>
        private TableType _holdemType;

        private TableType _omahaType;

        /// <summary>
        /// Owns every subscription made in ActiveLobby plus the player count poll, so disposing it
        /// ends them all.
        /// </summary>
        private CompositeDisposable _disposable;

        /// <summary>
        /// The poll is also added to _disposable, but it is kept here so Hide can stop it alone and
        /// RecommendationBlind can replace it.
        /// </summary>
        private IDisposable _playerCountDisposable;

        public override void Initialize()
        {
            // Cleared before base.Initialize, which activates the zone at once when the lobby is already up.
            InactiveLobby();
            base.Initialize();

            // Button subscriptions live as long as the game object and are made once, not per
            // activation.
            PlayHoldemButton.OnClickAsObservable().Subscribe(_ =>
            {
                SupportCashGame.DoAutoJoin(_holdemType);
            }).AddTo(gameObject);
            PlayOmahaButton.OnClickAsObservable().Subscribe(_ =>
            {
                SupportCashGame.DoAutoJoin(_omahaType);
            }).AddTo(gameObject);
            ShowTableButton.OnClickAsObservable().Subscribe(_ =>
            {
                // The selection is stored on the lobby view model before the page change is
                // published.
                ManageObjectFacade.LobbyViewModel.SelectedTableType = _holdemType;
                MessageBroker.Default.Publish(new SubLobbyPageInfo(SubLobbyPage.CashGameDetail));
            }).AddTo(gameObject);
        }

        /// <summary>
        /// Each field is nulled after disposal, so repeated calls do nothing.
        /// </summary>
        private void Dispose()
        {
            if (_playerCountDisposable != null)
            {
                _playerCountDisposable.Dispose();
                _playerCountDisposable = null;
            }

            if (_disposable == null)
                return;

            _disposable.Dispose();
            _disposable = null;
        }

        public override void ActiveLobby()
        {
            base.ActiveLobby();

            // Clearing first keeps a second activation from stacking duplicate subscriptions.
            Dispose();
            _disposable = new CompositeDisposable();

            // ThrottleFrame(5) emits only after five frames without a new value, so a balance
            // change and a table list arriving in the same frame give one recommendation.
            _recommendationBlindChanger.Where(v => v.Equals(true)).ThrottleFrame(5).Subscribe(_ =>
            {
                RecommendationBlind(ManageObjectFacade.HeroModel.Balance.Value);
            }).AddTo(_disposable);
            // ObserveEveryValueChanged polls every frame and also emits the current value on
            // subscribing, which triggers an initial recommendation on activation.
            ManageObjectFacade.HeroModel.Balance.ObserveEveryValueChanged(v => v.Value).Subscribe(_ =>
            {
                _recommendationBlindChanger.SetValueAndForceNotify(true); 
            }).AddTo(_disposable);

            ManageObjectFacade.LobbyTableListModel.OriginTableTypesFromServer.ObserveEveryValueChanged(
                v => v.Value).Where(v=>v!=null).Subscribe(_ =>
                {
                    _recommendationBlindChanger.SetValueAndForceNotify(true);    
                }).AddTo(_disposable);

        }

        /// <summary>
        /// Without the server table list nothing is chosen and the labels keep their text.
        /// </summary>
        private void RecommendationBlind(long balance)
        {
            if (ManageObjectFacade.LobbyTableListModel.OriginTableTypesFromServer.Value == null)
                return;

            _holdemType = ManageObjectFacade.LobbyTableListModel.GetTableTypeByPossibleBuyin(GameBuyInType.Normal, GameType.Holdem, balance);
            _omahaType = ManageObjectFacade.LobbyTableListModel.GetTableTypeByPossibleBuyin(GameBuyInType.Normal, GameType.Omaha, balance);

            int stageId = ManageObjectFacade.LobbyTableListModel.GetStageId(_holdemType);
            TitleText.text = _holdemType == null ? string.Empty : _holdemType.Name;
            StageImage.sprite = ManageObjectFacade.SpritePool.GetCashGameStageSprite(stageId);
            ShowTableButton.gameObject.SetActive(_holdemType != null && _holdemType.JoinType == JoinGameType.Manual);//LOBBY만 활성화 되도록 처리함.
            GetPlayerCount();

            // A null type leaves its blind and buy-in labels with their previous text.
            if (_holdemType != null)
            {
                HoldemBlindsText.text = SupportCashGame.GetBlindText(_holdemType.Stake);
                HoldemBuyinText.text = SupportCashGame.GetBuyinText(_holdemType.Stake);
            }
            if (_omahaType != null)
            {
                OmahaBlindsText.text = SupportCashGame.GetBlindText(_omahaType.Stake);
                OmahaBuyinText.text = SupportCashGame.GetBuyinText(_omahaType.Stake);
            }

            if (_playerCountDisposable != null)
            {
                _playerCountDisposable.Dispose();
            }

            // The first tick comes ten seconds after subscribing, so the count is also read at
            // once just above.
            _playerCountDisposable = Observable.Interval(TimeSpan.FromSeconds(10)).Subscribe(_ =>
            {
                GetPlayerCount();
            }).AddTo(_disposable);
        }

        /// <summary>
        /// Hide stopped the poll, so this trigger recomputes the display and restarts the poll when
        /// the panel reappears in an active lobby.
        /// </summary>
        public override void Show(params object[] data)
        {
            base.Show(data);
            if (IsActiveLobby)
            {
                _recommendationBlindChanger.SetValueAndForceNotify(true);
            }
        }

        public override void Hide()
        {
            base.Hide();
            if (_playerCountDisposable == null)
                return;

            _playerCountDisposable.Dispose();
            _playerCountDisposable = null;
        }

        private void GetPlayerCount()
        {
            PlayerCountText.text = ManageObjectFacade.LobbyTableListModel.GetPlayerCount(new[] { _holdemType, _omahaType }).ToString();
        }

        /// <summary>
        /// The stage image is not reset here; only the texts and the table button are.
        /// </summary>
        public override void InactiveLobby()
        {
            base.InactiveLobby();
            Dispose();

            ShowTableButton.gameObject.SetActive(false);
            TitleText.text = string.Empty;
            PlayerCountText.text = string.Empty;
            HoldemBlindsText.text = string.Empty;
            HoldemBuyinText.text = string.Empty;
            OmahaBlindsText.text = string.Empty;
            OmahaBuyinText.text = string.Empty;
        }
    }
}
