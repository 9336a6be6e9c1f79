/*
 * Shows the player's profile: avatar, nickname, self-introduction, level, chip balance, extra
 * statistics and owned tickets. Initialize wires the buttons and creates the extra-info item. The
 * first Show after Initialize or Hide sets up subscriptions to the hero model. Every Show asks the
 * server for tickets and extra info, and the answers arrive through the hero model's ticket list
 * and a GetUserExtraInfoResponse message. Tickets are laid out PreviewTicketCount to a list row,
 * and UpdateItem maps each row to its slots.
 */
using Assets.Scripts.PrefabsSource;
using Norsatix.Services.Protocol.Account;
using Assets.Scripts.UI.Item;
using Assets.Scripts.Util;
using Assets.Scripts.UI.Popup.Profile;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Assets.Scripts.Services;
using Assets.Scripts.ManageObject;
using UniRx;
using Assets.Scripts.GameDataModels;
using Norsatix.Services.Protocol.GameTable;
using Assets.Scripts.Common;
namespace Assets.Scripts.UI.Popup
{
    public class TicketViewModelPc
    {
        public int TicketTemplateId { get; set; }
        public int Icon { get; set; }
        /// <summary>
        /// The name is not stored; each read looks it up from the tourney service by
        /// TicketTemplateId.
        /// </summary>
        public string Name { get { return ManageObjectFacade.TourneyService.GetTicketTemplateName(TicketTemplateId); } }
        public int Count { get; set; }
        public DateTime Expiration { get; set; }
    }

    public class UIPopupProfilePc : LobbySub
    {
        private TicketViewModelPc[] _ticketViewModels;
        private UIItemUserExtraInfo _userExtraInfo;

        [SerializeField]
        private Transform _hideCheckTransform;

        [SerializeField]
        private Transform _userExtraInfoTransform;

        /// <summary>
        /// Tickets shown per list row. It is used both to count rows in TicketUpdate and to map
        /// slots in UpdateItem.
        /// </summary>
        public int PreviewTicketCount = 2;

        private Profile.ProfileViewPc _profileView;
        private CompositeDisposable _disposable;

        public UIPopupProfilePc()
                                : base()
        { }

        public override void Initialize()
        {
            base.Initialize();
            SetHideCheckTransform(_hideCheckTransform);
            _profileView = GetComponentInChildren<Profile.ProfileViewPc>();
            // The ticket list calls UpdateItem with a row index and that row's object.
            _profileView.TicketList.UpdateItem = UpdateItem;

            _profileView.CloseButton.onClick.AsObservable().Subscribe(_ => {
                Hide();
            }).AddTo(gameObject);

            _profileView.ChangeAvatarButton.onClick.AsObservable().Subscribe(_ => {
                ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.PersonalSetting
                    , new object[] { UIPopupPersonalSetting.SettingType.Normal });
            }).AddTo(gameObject);

            _profileView.ChangePasswordButton.onClick.AsObservable().Subscribe(_ => {
                // With internal interlocking the in-game change-password popup opens. Otherwise
                // the configured URL is opened externally.
                if (ManageObjectFacade.ClientConfigModel.IsInternalInterlocking)
                {
                    ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.ChangePassword);
                }
                else
                {
                    Application.OpenURL(ManageObjectFacade.ClientConfigModel.ChangePasswordUrl);
                }              
            }).AddTo(gameObject);

            _profileView.EditButton.onClick.AsObservable().Subscribe(_ => {
                ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.ProfileMessage);
            }).AddTo(gameObject);

            _userExtraInfo = UIItemUserExtraInfo.InstantiateUserExtraInfo(_userExtraInfoTransform);
        }

        public override void Show(params object[] data)
        {
            base.Show(data);

            // _disposable is null on the first Show and again after each Hide. This stops a second
            // Show without a Hide from adding duplicate subscriptions.
            if (_disposable == null)
            {
                _profileView.Init();
                _userExtraInfo.Init();
                _disposable = new CompositeDisposable();

                // ObserveEveryValueChanged checks the value each frame and emits when it differs,
                // so the view also follows later account changes.
                ManageObjectFacade.HeroModel.AccountViewModel.ObserveEveryValueChanged(v => v.Value).Subscribe(account => 
                {
                    _profileView.AvatarImage.sprite = ManageObjectFacade.SpritePool.GetAvatarSpriteById(account.AvatarId);
                    _profileView.SelfIntroduction.text = account.SelfIntroduction;
                    _profileView.Nickname.text = account.NickName;
                }).AddTo(_disposable);

                ManageObjectFacade.HeroModel.Level.ObserveEveryValueChanged(v => v.Value).Subscribe(level =>
                {
                    _profileView.LevelText.text = string.Format("{0}{1}", StringTableHelper.FromStringTable("ProfileViewLv"), level);
                }).AddTo(_disposable);

                ManageObjectFacade.HeroModel.TotalBalance.ObserveEveryValueChanged(balance => balance.Value).Subscribe(balance =>
                {
                    _profileView.ChipText.text = StringTableHelper.CurrencyFormatString(balance, CurrencyFormat.All);
                }).AddTo(_disposable);

                ManageObjectFacade.HeroModel.Tickets
                    .ObserveEveryValueChanged(v => v.Value)
                    .Where(list => list != null)
                    .Subscribe(TicketUpdate).AddTo(_disposable);

                // Only responses for the hero's own user id are used; replies about other users
                // are ignored.
                MessageBroker.Default.Receive<GetUserExtraInfoResponse>()
                    .Where(userExtraInfo => userExtraInfo.UserId.Equals(ManageObjectFacade.HeroModel.UserId))
                    .Subscribe(userBalance =>
                    {
                        _userExtraInfo.UpdateuserExtraInfo(userBalance.BestHand, userBalance.BiggestWon);

                        _profileView.SelfIntroduction.text = userBalance.StatusText;
                        // Rebuilds the account from its current fields, with the server's status
                        // text as the new self-introduction. Replacing Value lets other observers
                        // of the account see the update.
                        ManageObjectFacade.HeroModel.AccountViewModel.Value = new AccountViewModel(
                            ManageObjectFacade.HeroModel.AccountViewModel.Value.NickName,
                            ManageObjectFacade.HeroModel.AccountViewModel.Value.AvatarId,
                            ManageObjectFacade.HeroModel.AccountViewModel.Value.AvatarType,
                            ManageObjectFacade.HeroModel.AccountViewModel.Value.AvatarUrl,
                            userBalance.StatusText);
                    }).AddTo(CancelerObject);

                // The password button is shown only for Normal login under internal interlocking.
                // Otherwise it is shown only when a change-password URL is set.
                if (ManageObjectFacade.ClientConfigModel.IsInternalInterlocking)
                {
                    _profileView.ChangePasswordButton.gameObject.SetActive(NonMonoInstance<Assets.Scripts.Common.ServiceProvider>.Instance.LoginPlatform == LoginPlatform.Normal);
                }
                else
                {
                    _profileView.ChangePasswordButton.gameObject.SetActive(!string.IsNullOrEmpty(ManageObjectFacade.ClientConfigModel.ChangePasswordUrl));
                }
            }

            // These requests go out on every Show, including repeat shows, so the data is
            // refreshed each time the popup opens.
            SocketClientProtocolSender.Instance.GetTickets();
            SocketClientProtocolSender.Instance.GetUserExtraInfo(ManageObjectFacade.HeroModel.UserId);
        }

        public override void Hide()
        {
            base.Hide();
            // Clears the rows and shows the empty text, so old tickets are not seen on the next
            // open before the list arrives.
            _profileView.TicketList.SetCount(0);
            _profileView.NothingText.gameObject.SetActive(true);

            if (_disposable == null)
                return;

            _disposable.Dispose();
            _disposable = null;
        }

        private void TicketUpdate(List<Ticket> tickets)
        {
            // Each ticket becomes its own view model with Count 1. Icon is never set here.
            _ticketViewModels = tickets.ConvertAll(ticket => new TicketViewModelPc
            {
                TicketTemplateId = ticket.TicketTemplateId,
                Expiration = ticket.ExpirationTime,
                Count = 1
            }).ToArray();

            // This is ceiling division. With 5 tickets and 2 per row: floor 2 and remainder 1 give
            // 3 rows. With 4 tickets: 2 and 0 give 2 rows. With 0 tickets there are 0 rows, and
            // NothingText is shown.
            double floorNum = Math.Truncate((double)_ticketViewModels.Length / (double)PreviewTicketCount);
            int modNum = _ticketViewModels.Length % PreviewTicketCount;
            double count = floorNum + ((modNum > 0) ? 1 : 0);

            _profileView.TicketList.SetCount((int)count);
            _profileView.NothingText.gameObject.SetActive((int)count <= 0);
        }

        private TicketViewModelPc GetTicketViewModel(int index)
        {
            // Returns null past the end of the list, which tells UpdateItem to hide the unused
            // slots in the last row.
            if (_ticketViewModels == null || _ticketViewModels.Length <= index)
            {
                return null;
            }

            return _ticketViewModels[index];
        }

        private void UpdateItem(int index, GameObject go)
        {
            UIItemMyTicketColumn myTicketsColumn = go.GetComponent<UIItemMyTicketColumn>();
            if (myTicketsColumn == null)
                return;

            // With 2 per row, row 1 holds tickets 2 and 3. If there are only 3 tickets, slot 1 of
            // that row asks for index 3, gets null and is hidden.
            for (int i = 0; i < PreviewTicketCount; ++i)
            {
                UIItemMyTicket newMyTicket = myTicketsColumn.GetPreviewTicket(i);
                if (newMyTicket == null)
                    continue;

                // Re-enabled first because a slot hidden in an earlier call may now have a ticket
                // to show.
                newMyTicket.gameObject.SetActive(true);

                int ticketsIndex = (index * PreviewTicketCount) + i;
                var viewModel = GetTicketViewModel(ticketsIndex);
                if (viewModel == null)
                {
                    newMyTicket.gameObject.SetActive(false);
                    continue;
                }

                if (newMyTicket.NameText != null)
                {
                    newMyTicket.NameText.text = viewModel.Name;
                }

                if (newMyTicket.CountText != null)
                {
                    newMyTicket.CountText.text = viewModel.Count.ToString();
                    // The count label shows only above 1. Since TicketUpdate always sets Count to
                    // 1, it stays hidden for tickets built there.
                    newMyTicket.CountText.gameObject.SetActive(viewModel.Count > 1);
                }

                if (newMyTicket.ExpirationText != null)
                {
                    // Unlimited expirations get their own string. Other expirations are converted
                    // to local time before formatting.
                    newMyTicket.ExpirationText.text = StringTimeLocale.IsUnlimitedTicketOrItem(viewModel.Expiration)
                        ? StringTableHelper.FromStringTable("EXPIRATION_DATE_UNLIMITED")
                        : StringTableHelper.FromStringTable("EXPIRATION_DATE", StringTimeLocale.GetDateTimeString(viewModel.Expiration.ToLocalTime()));
                }

                if (newMyTicket.IconImage != null)
                {
                    // This method never assigns a sprite. The icon shows only if one is already
                    // set.
                    newMyTicket.IconImage.gameObject.SetActive(newMyTicket.IconImage.sprite != null);
                }
            }
        }
    }
}
