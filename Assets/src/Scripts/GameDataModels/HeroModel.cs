/*
 * Holds the logged-in player's state as reactive properties that other code can subscribe to:
 * account info, profile view, balances, tickets, levels and daily-loss limits. Initialize
 * subscribes to HeroAccountInfo. Each non-null value rebuilds the profile view model, records the
 * user id and marks the player logged into the game. A null value marks logout. UnInitialize drops
 * that subscription, and the nickname and avatar setters edit the current profile view model and
 * write it back.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.ManageObject;
using Assets.Scripts.Util;
using Norsatix.Services.Protocol;
using Norsatix.Services.Protocol.Account;
using Weltador.Common.Utilities;
using UniRx;

namespace Assets.Scripts.GameDataModels {
    public class HeroModel : SimpleManageObject {
        private CompositeDisposable _disposable;

        public LoginState LoginState { get; set; }

        public uint UserIdValue { get; set; }

        public Guid UserId { get; set; }

        public DisconnectReason DisconnectReason;

        public ReactiveProperty<AccountInfo> HeroAccountInfo = new ReactiveProperty<AccountInfo>();
        public ReactiveProperty<AccountViewModel> AccountViewModel = new ReactiveProperty<AccountViewModel>();

        public ReactiveProperty<long> TotalBalance = new ReactiveProperty<long>();
        public ReactiveProperty<long> Balance = new ReactiveProperty<long>();
        public ReactiveProperty<long> Ruby = new ReactiveProperty<long>();

        public string NickName { get { return AccountViewModel.Value.NickName; } }

        public ReactiveProperty<List<Ticket>> Tickets = new ReactiveProperty<List<Ticket>>();

        public ReactiveProperty<Int32> Level = new ReactiveProperty<Int32>();
        public ReactiveProperty<Int32> MaxLevel = new ReactiveProperty<Int32>();
        public ReactiveProperty<Boolean> PartnerLevel = new ReactiveProperty<Boolean>();
        public ReactiveProperty<Int32> RemainPromotionCount = new ReactiveProperty<Int32>();
        public ReactiveProperty<Int32> PromotionAmount = new ReactiveProperty<Int32>();

        public Guid RecoveryLoginToken = Guid.Empty;

        public ReactiveProperty<Int64> MaxDailyLoss = new ReactiveProperty<Int64>();
        public ReactiveProperty<Int64> DailyWinLoss = new ReactiveProperty<Int64>();
        public ReactiveProperty<Boolean> isExceededDayLoss = new ReactiveProperty<Boolean>();

        public HeroModel() { }

        /// <summary>
        /// Creates a fresh disposable bag on each call, so it pairs with UnInitialize. UniRx
        /// replays a ReactiveProperty's current value on subscribe, so the initial null at once
        /// sets LoginState to Logout.
        /// </summary>
        public override void Initialize() {
            _disposable = new CompositeDisposable();
            HeroAccountInfo.Subscribe(accountInfo => {
                if (null == accountInfo) {
                    ManageObjectFacade.HeroModel.LoginState = LoginState.Logout;
                    return;
                }
                AccountViewModel.Value = new AccountViewModel(
                    accountInfo.Account.NickName,
                    accountInfo.Account.AvatarId,
                    accountInfo.Account.AvatarType,
                    accountInfo.Account.ImageUrl,
                    string.Empty);
                // UserIdValue is derived from UserId, so the two must be assigned in this order.
                // The daily-loss flag is also cleared for each new account.
                UserId = accountInfo.Account.UserId;
                UserIdValue = GuidHelper.GetValue(UserId);
                isExceededDayLoss.Value = false;
                ManageObjectFacade.HeroModel.LoginState = LoginState.LoggedIntoGame;
            }).AddTo(_disposable);
        }

        public override void UnInitialize() {
            // The null check lets UnInitialize run before Initialize, or twice, without throwing.
            if (null != _disposable) {
                _disposable.Dispose();
                _disposable = null;
            }
        }

        public void SetNickName(string nickName) {
            // Requires AccountViewModel to already hold a value, which happens once non-null
            // account info has been received. Writing back through Value keeps the edit whether
            // the view model is a copy or a shared object.
            var accountView = ManageObjectFacade.HeroModel.AccountViewModel.Value;
            accountView.NickName = nickName;
            ManageObjectFacade.HeroModel.AccountViewModel.Value = accountView;
        }

        public void SetAvatarId(Int32 avatarId, String avatarType, String avatarUrl, String selfIntroduction)
        {
            // Same read-modify-write as SetNickName, with all four profile fields replaced
            // together.
            var accountView = ManageObjectFacade.HeroModel.AccountViewModel.Value;
            accountView.AvatarId = avatarId;
            accountView.AvatarType = avatarType;
            accountView.AvatarUrl = avatarUrl;
            accountView.SelfIntroduction = selfIntroduction;
            ManageObjectFacade.HeroModel.AccountViewModel.Value = accountView;
        }
    }
}
