/*
 * Wires the home lobby screen's buttons and model observers. Buttons open sub-popups, send socket
 * requests or open a Macau lobby for one game type, while balance, promotion, gift and partner
 * state keep the free-chip button, gift badge and dump-table button in step. Initialize sets up
 * the subscriptions, each tied to the GameObject's lifetime. Show resets the item animation and
 * feeds the banner each time the screen is shown.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.ManageObject;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.Services;
using Assets.Scripts.UI.Popup.Macau;
using Norsatix.Services.Protocol.Account;
using Norsatix.Services.Protocol.GameTable;
using Weltador.Common;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Popup.Lobby
{
    public class LobbyHome : LobbyBase
    {
        public LobbyTopBarUserInfo UserInfo;

        public Button FreeChipButton;
        public Image ChipImage;

        public Button OptionButton;
        public Button RankButton;
        public Button GiftButton;
        public Button InfoButton;
        public Button DumpTableButton;

        public LobbyBanner LobbyBanner;
        public GameObject NotifyGiftObject;

        public Button HoldemButton;
        public Button OmahaButton;

        public uint TestTableTypeId = 10;

        private int _prevRemainPromotionCount = 0;
        private List<TableType> _tableTypes = new List<TableType>();

        public override void Initialize()
        {
            // With true, the current count is pushed on subscribe. After that, any change in
            // opened tables re-enables the dump-table button that a create request disabled.
            ManageObjectFacade.MultiTableManager.OpenedTableList.ObserveCountChanged(true)
                .Subscribe(_ => { DumpTableButton.interactable = true; })
                .AddTo(gameObject);

            // PartnerLevel is used as a flag: only partners see the dump-table button.
            ManageObjectFacade.HeroModel.PartnerLevel
                .ObserveEveryValueChanged(v => v.Value)
                .Subscribe(isPartner =>
                {
                    DumpTableButton.gameObject.SetActive(isPartner);
                    DumpTableButton.interactable = true;
                }).AddTo(gameObject);

            InfoButton
                .onClick
                .AsObservable()
                .Subscribe(_ => { ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.StageInfo); })
                .AddTo(gameObject);

            DumpTableButton
                .onClick
                .AsObservable()
                .Subscribe(_ =>
                {
                    // Below a balance of 100 no request is sent. The alert switches to the Shop
                    // lobby when Ok is chosen.
                    if (ManageObjectFacade.HeroModel.TotalBalance.Value < 100)
                    {
                        SystemAlert.SetMessage("AlertLabel", "DumpTableNotCreate", ButtonType.All, (type, isTimeOut) =>
                        {
                            if (type == ButtonType.Ok)
                            {
                                ManageObjectFacade.LobbyViewModel.CurrentLobby.Value = LobbyName.Shop;
                            }
                        }).SetDialog(DialogType.Modal);
                        return;
                    }

                    SocketClientProtocolSender.Instance.CreateDumpTable();
                    // The button stays disabled until the opened table count or partner level
                    // changes.
                    DumpTableButton.interactable = false;
                })
                .AddTo(gameObject);

            OptionButton
                .onClick
                .AsObservable()
                .Subscribe(_ => { ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.Option); })
                .AddTo(gameObject);

            RankButton
                .onClick
                .AsObservable()
                .Subscribe(_ => { ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.Rank); })
                .AddTo(gameObject);

            GiftButton
                .onClick
                .AsObservable()
                .Subscribe(_ => { ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.Gift); })
                .AddTo(gameObject);

            // Claiming greys the chip icon and disables the button at once. CheckPromotion sets
            // both again on the next balance or promotion count change.
            FreeChipButton
                .onClick
                .AsObservable()
                .Subscribe(_ =>
                {
                    SocketClientProtocolSender.Instance.GetDailyBonus();

                    ChipImage.color = Color.gray;
                    FreeChipButton.interactable = false;
                })
                .AddTo(gameObject);

            UserInfo.Button.onClick.AsObservable()
                .Subscribe(_ => { ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.Profile); })
                .AddTo(gameObject);

            // Both balance and remaining promotion count feed CheckPromotion, so the free-chip
            // button tracks either change.
            ManageObjectFacade.HeroModel.TotalBalance
                .ObserveEveryValueChanged(v => v.Value)
                .Subscribe(_ => { CheckPromotion(); })
                .AddTo(gameObject);

            ManageObjectFacade.HeroModel.RemainPromotionCount
                .Subscribe(_ => { CheckPromotion(); })
                .AddTo(gameObject);

            // A positive PromotionAmount is consumed by resetting it to 0, which the filter then
            // drops, so each award plays the chip animation once from the free-chip button.
            ManageObjectFacade.HeroModel.PromotionAmount
                .ObserveEveryValueChanged(v => v.Value)
                .Where(amount => amount > 0)
                .Subscribe(_ =>
                {
                    ManageObjectFacade.HeroModel.PromotionAmount.Value = 0;
                    TakeItemAnimaion.GetItem(PlatformItemType.Chips, FreeChipButton.transform.position);
                })
                .AddTo(gameObject);

            // The gift badge shows while at least one gift box item exists, including the count
            // seen at subscribe time.
            ManageObjectFacade.LobbyViewModel.GiftBoxItems.ObserveCountChanged(true)
                .Subscribe(count => { NotifyGiftObject.SetActive(count > 0); })
                .AddTo(gameObject);

            HoldemButton.OnClickAsObservable().Subscribe(_ =>
                {
                    OpenMacauLobby(GameType.Holdem);
                })
                .AddTo(gameObject);

            OmahaButton.OnClickAsObservable().Subscribe(_ =>
                {
                    OpenMacauLobby(GameType.Omaha);
                })
                .AddTo(gameObject);
        }

        /// <summary>
        /// Takes the first Normal buy-in table type of the requested game type; if none exists, no
        /// popup opens.
        /// </summary>
        private void OpenMacauLobby(GameType type)
        {
            UpdateTableType();
            var model = _tableTypes.Find(tableType => tableType.GameType.Equals(type));
            if (model != null)
            {
                ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.MacauLobby, new MacauBlindViewModel
                    {
                        GameLevel = _lobbyViewModel.Level,
                        TableTypeId = model.Id,
                        SmallBlind = model.Stake.SmallBlind,
                        BigBlind = model.Stake.BigBlind,
                        GameType = model.GameType,
                        GameBuyInType = model.GameBuyInType,
                    });
            }
        }

        private void UpdateTableType()
        {
            // Table types are loaded on demand, only when the view model's selection is empty, and
            // then filtered to Normal buy-in.
            if (_lobbyViewModel.SelectTableTypes.Count <= 0)
            {
                _lobbyViewModel.UpdateTableTypes();
            }
            _tableTypes.Clear();
            _tableTypes = _lobbyViewModel.SelectTableTypes.Where(table =>
                 table.GameBuyInType.Equals(Weltador.Common.GameBuyInType.Normal)
            ).ToList();
        }

        /// <summary>
        /// The button shows while promotions remain. It is clickable only when the balance is under
        /// 100 and the remaining count has not dropped since the last check. For example, with a
        /// balance of 50, the count going from 3 to 2 after a claim leaves it grey, and the next
        /// check at 2 enables it again. The first check compares against 0.
        /// </summary>
        private void CheckPromotion()
        {
            var active = ManageObjectFacade.HeroModel.TotalBalance.Value < 100 && _prevRemainPromotionCount <= ManageObjectFacade.HeroModel.RemainPromotionCount.Value;
            var state = ManageObjectFacade.HeroModel.RemainPromotionCount.Value > 0;
            FreeChipButton.gameObject.SetActive(state);
            FreeChipButton.interactable = active;
            ChipImage.color = active ? Color.white : Color.gray;
            _prevRemainPromotionCount = ManageObjectFacade.HeroModel.RemainPromotionCount.Value;
        }

        public override void Show(params object[] data)
        {
            base.Show(data);

            _lobbyViewModel
                .ObserveLevel()
                .Where(level => level > 0)
                .Subscribe(level =>
                {
                }).AddTo(CancelerObject);

            // Each show clears leftover item animations, then gives the banner the lobby view
            // model and starts its auto-scroll.
            TakeItemAnimaion.ResetItem();
            LobbyBanner.SetLobbyData(_lobbyViewModel);
            LobbyBanner.SetAutoScroll();
        }
    }
}
