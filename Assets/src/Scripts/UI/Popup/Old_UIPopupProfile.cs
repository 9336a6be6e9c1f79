/*
 * Shows the local player's profile popup: nickname, avatar, self-introduction, level, chip
 * balance, ruby count, a ticket list and extra stats from the server. Initialize runs once; it
 * wires the view's buttons and creates the extra-info item. On the first Show after Initialize or
 * after each Hide, Show subscribes to hero-model values. On every Show it then asks the server for
 * tickets and extra info. Hide disposes those subscriptions and empties the ticket list. Ticket
 * data goes from TicketUpdate into _ticketViewModels, and the list's SetCount then calls
 * UpdateItem for each row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.GameDataModels;
using Assets.Scripts.ManageObject;
using Assets.Scripts.Services;
using Assets.Scripts.UI.Item;
using Assets.Scripts.UI.Popup.Lobby;
using Assets.Scripts.UI.Popup.Profile;
using Assets.Scripts.Util;
using Assets.Scripts.Util.Display;
using Norsatix.Services.Protocol.Account;

using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


namespace Assets.Scripts.UI.Popup
{
    /// <summary>
    /// Display data for one row of the ticket list; Name is not stored but looked up from the
    /// tourney service each time it is read.
    /// </summary>
    public class TicketViewModel
    {
        public int TicketTemplateId { get; set; }
        public int Icon { get; set; }
        public string Name { get { return ManageObjectFacade.TourneyService.GetTicketTemplateName(TicketTemplateId); } }
        public int Count { get; set; }
        public DateTime Expiration { get; set; }
    }
    
    public class UIPopupProfile : LobbySub
    {
        /// <summary>
        /// Written by TicketUpdate and read by UpdateItem by row index; stays null until the first
        /// non-null ticket list arrives.
        /// </summary>
        private TicketViewModel[] _ticketViewModels;
        private UIItemUserExtraInfo _userExtraInfo;

        [SerializeField]
        private Transform _hideCheckTransform;
        [SerializeField]
        private Transform _userExtraInfoTransform;

        private ProfileView _profileView;

        /// <summary>
        /// Null means the hero-model subscriptions are not active; Show creates it and Hide
        /// disposes and clears it, so Show's setup runs again after every Hide.
        /// </summary>
        private CompositeDisposable _disposable;

        public override void Initialize()
        {
            base.Initialize();
            SetHideCheckTransform(_hideCheckTransform);
            _profileView = GetComponentInChildren<ProfileView>();
            // The ticket list calls UpdateItem for each row it fills, so this must be set before
            // any SetCount.
            _profileView.TicketList.UpdateItem = UpdateItem;

            _profileView.ButtonClose.OnClickAsObservable().Subscribe(_ =>
            {
                Hide();
            }).AddTo(this.gameObject);

            // The profile, edit and edit-profile buttons all open the same PersonalSetting
            // sub-popup in Normal mode.
            _profileView.ProfileButton.OnClickAsObservable()
                .Subscribe(_ =>
                {
                    ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.PersonalSetting, UIPopupPersonalSetting.SettingType.Normal);
                }).AddTo(this.gameObject);

            _profileView.ButtonEdit.OnClickAsObservable()
                .Subscribe(_ =>
                {
                    ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.PersonalSetting, UIPopupPersonalSetting.SettingType.Normal);
                }).AddTo(this.gameObject);

            _profileView.ButtonEditProfile.OnClickAsObservable()
                .Subscribe(_ =>
                {
                    ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.PersonalSetting, UIPopupPersonalSetting.SettingType.Normal);
                }).AddTo(this.gameObject);
                

            _userExtraInfo = UIItemUserExtraInfo.InstantiateUserExtraInfo(_userExtraInfoTransform);
        }

        public override void Show(params object[] data)
        {
            base.Show(data);

            if (_disposable == null)
            {
                _profileView.Init();
                _userExtraInfo.Init();
                _disposable = new CompositeDisposable();

                // ObserveEveryValueChanged checks the value every frame and pushes only when it
                // differs, so each label updates once per change.
                ManageObjectFacade.HeroModel.AccountViewModel.ObserveEveryValueChanged(v => v.Value).Subscribe(account =>
                {
                    // A null nickname becomes an empty string.
                    _profileView.TitleText.text = account.NickName ?? string.Empty;
                    _profileView.AvatarImage.sprite = ManageObjectFacade.SpritePool.GetAvatarSpriteById(account.AvatarId);
                    _profileView.SelfIntroduction.text = account.SelfIntroduction;
                }).AddTo(_disposable);

                ManageObjectFacade.HeroModel.Level.ObserveEveryValueChanged(v => v.Value).Subscribe(level =>
                {
                    _profileView.LvText.text = string.Format("{0}{1}", "ProfileViewLv".FromStringTable(), level);
                }).AddTo(_disposable);

                ManageObjectFacade.HeroModel.TotalBalance.ObserveEveryValueChanged(balance => balance.Value).Subscribe(balance =>
                {
                    _profileView.ChipText.text = StringTableHelper.CurrencyFormatString(balance, CurrencyFormat.All);
                }).AddTo(_disposable);

                
                ManageObjectFacade.HeroModel.Ruby.ObserveEveryValueChanged(ruby => ruby.Value).Subscribe(ruby =>
                {
                    if (_profileView.RubyText != null)
                    {
                        _profileView.RubyText.Value = ruby;
                    }
                }).AddTo(_disposable);

                // Null ticket lists are dropped, so the list keeps its current rows until a real
                // list arrives.
                _disposable.Add(ManageObjectFacade.HeroModel.Tickets.ObserveEveryValueChanged(v => v.Value).Where(list => list != null).Subscribe(TicketUpdate));

                // Takes only responses for the local user. The handler rebuilds AccountViewModel,
                // copying four fields and replacing the status text, which fires the account
                // subscription above. Its lifetime follows CancelerObject rather than _disposable,
                // so Hide does not end it.
                MessageBroker.Default.Receive<GetUserExtraInfoResponse>()
                    .Where(userExtraInfo => userExtraInfo.UserId.Equals(ManageObjectFacade.HeroModel.UserId))
                    .Subscribe(userBalance =>
                    {
                        _userExtraInfo.UpdateuserExtraInfo(userBalance.BestHand, userBalance.BiggestWon);
                        _profileView.SelfIntroduction.text = userBalance.StatusText;
                        ManageObjectFacade.HeroModel.AccountViewModel.Value = new AccountViewModel(
                            ManageObjectFacade.HeroModel.AccountViewModel.Value.NickName,
                            ManageObjectFacade.HeroModel.AccountViewModel.Value.AvatarId,
                            ManageObjectFacade.HeroModel.AccountViewModel.Value.AvatarType,
                            ManageObjectFacade.HeroModel.AccountViewModel.Value.AvatarUrl,
                            userBalance.StatusText);
                    }).AddTo(CancelerObject);
            }

            // Sent on every Show; the replies reach the popup through the subscriptions above.
            SocketClientProtocolSender.Instance.GetTickets();
            SocketClientProtocolSender.Instance.GetUserExtraInfo(ManageObjectFacade.HeroModel.UserId);
        }

        public override void Hide()
        {
            base.Hide();
            // Leaves the popup showing an empty list and the "nothing" text until the next ticket
            // list arrives.
            _profileView.TicketList.SetCount(0);
            _profileView.NothingText.gameObject.SetActive(true);
            if (_disposable == null)
            {
                return;
            }
            _disposable.Dispose();
            _disposable = null;
        }

        private void TicketUpdate(List<Ticket> tickets)
        {
            // Each Ticket becomes its own row with Count 1, and tickets with the same template are
            // not merged. For example, three tickets give three rows.
            _ticketViewModels = tickets.ConvertAll(ticket => new TicketViewModel {TicketTemplateId = ticket.TicketTemplateId, Expiration = ticket.ExpirationTime, Count = 1}).ToArray();

            _profileView.TicketList.SetCount(_ticketViewModels.Length);
            _profileView.NothingText.gameObject.SetActive(_ticketViewModels.Length == 0);
        }

        private void UpdateItem(int index, GameObject go)
        {
            // Rows without a UIItemMyTicket component are left untouched.
            var item = go.GetComponent<UIItemMyTicket>();

            if (item == null)
            {
                return;
            }

            var ticket = _ticketViewModels[index];
            item.NameText.text = ticket.Name;
            item.CountText.text = ticket.Count.ToString();
            // The count label appears only when Count is above 1.
            item.CountText.gameObject.SetActive(ticket.Count > 1);
            // Unlimited tickets show a fixed string; all others show the expiration converted to
            // local time.
            item.ExpirationText.text = ticket.Expiration.IsUnlimitedTicketOrItem() ? "EXPIRATION_DATE_UNLIMITED".FromStringTable() : "EXPIRATION_DATE".FromStringTable(ticket.Expiration.ToLocalTime().GetDateTimeString());

            // The icon is visible only if the row's image already holds a sprite.
            item.IconImage.gameObject.SetActive(item.IconImage.sprite != null);
        }
    }
}
