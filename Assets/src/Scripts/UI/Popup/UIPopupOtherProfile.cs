/*
 * Shows another user's profile along with a buddy action button. Show expects a BuddyInformation
 * in data[0] and passes it to UpdateProfile. UpdateProfile fills the view from that object and
 * asks the server for extra info, whose response arrives through MessageBroker and is matched by
 * user id. The buddy button acts on the current BuddyStatus, and the BuddyManager update stream
 * keeps _buddyInfo and the button label in step. Hide clears _buddyInfo, which disables both the
 * button handler and the update stream until the next Show.
 */
using Assets.Scripts.ManageObject;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.Services;
using Assets.Scripts.UI.Popup.Lobby;
using Assets.Scripts.UI.Popup.Profile;
using Assets.Scripts.Util;
using Norsatix.Services.Protocol.Account;
using Weltador.Common;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Popup
{
    /// <summary>
    /// 다른 사용자의 프로필을 확인할 수 있는 팝업
    /// </summary>
    public class UIPopupOtherProfile : LobbySub
    {
        /// <summary>
        /// Found among the children in Initialize.
        /// </summary>
        private OtherProfileView _profileView;

        /// <summary>
        /// 현재 띄워진 다른 유저의 프로필
        /// </summary>
        private BuddyInformation _buddyInfo;

        [SerializeField]
        private Transform _hideCheckTransform;
        [SerializeField]
        private Transform _userExtraInfoTransform;

        private Item.UIItemUserExtraInfo _userExtraInfo;

        public override void Initialize()
        {
            base.Initialize();

            SetHideCheckTransform(_hideCheckTransform);

            _profileView = GetComponentInChildren<OtherProfileView>();

            _profileView.CloseButton.onClick.AsObservable().Subscribe(_ => Hide()).AddTo(this.gameObject);

            // Clicks are ignored while no profile is shown.
            _profileView.AddBuddyButton.onClick.AsObservable().Where(_ => _buddyInfo != null)
                .Subscribe(_ =>
                {
                    // Addme 시 최대 수 넘어가면 경고 처리
                    if (_buddyInfo.BuddyStatus.Equals(BuddyStatus.None) || _buddyInfo.BuddyStatus.Equals(BuddyStatus.WaitingYouFriend))
                    {
                        // The limit is checked only for actions that would add a friend, meaning a
                        // new request or accepting one. When the list is full, a modal alert
                        // appears and the popup stays open.
                        if (!ManageObjectFacade.BuddyManager.IsCanAddBuddy())
                        {
                            SystemAlert.SetMessage("AlertLabel", StringTableHelper.FromStringTable("ErrorMaximumNumberOfFriends"), ButtonType.Ok)
                                .SetDialog(DialogType.Modal, this.gameObject);
                            return;
                        }
                    }
                    switch (_buddyInfo.BuddyStatus)
                    {
                        // Any status not listed falls through to the None branch and is treated as
                        // a new request.
                        default:
                        case BuddyStatus.None:
                            // The buddy is stored locally only if BuddyManager does not already
                            // know this user.
                            if (ManageObjectFacade.BuddyManager.GetBuddyInformation(_buddyInfo.UserId) == null)
                            {
                                ManageObjectFacade.BuddyManager.AddBuddyInformation(_buddyInfo);
                            }
                            SocketClientProtocolSender.Instance.RequestAddBuddy(_buddyInfo.UserId);
                            PeriodMessage.SetMessage("Request Buddy", _buddyInfo.NickName);
                            break;

                        case BuddyStatus.SentfriendWaiting: // 버디 요청 취소
                            SocketClientProtocolSender.Instance.CancelAddBuddy(_buddyInfo.UserId);
                            PeriodMessage.SetMessage("Cancel Buddy", _buddyInfo.NickName);
                            break;

                        case BuddyStatus.WaitingYouFriend: // 버디 수락
                            SocketClientProtocolSender.Instance.AcceptAddBuddy(_buddyInfo.UserId);
                            break;

                        case BuddyStatus.Friends: // 버디 해지
                            SocketClientProtocolSender.Instance.UnsubscribeBuddy(_buddyInfo.UserId);
                            PeriodMessage.SetMessage("Delete Buddy", _buddyInfo.NickName);
                            break;
                    }
                    // After any action the popup closes, which also clears _buddyInfo.
                    Hide();
                }).AddTo(this.gameObject);

            // Updates for other users are dropped. A matching update replaces the cached info and
            // relabels the button, for example changing None to SentfriendWaiting after a request.
            ManageObjectFacade.BuddyManager.UpdateBuddyInformation.Where(buddy => buddy != null && _buddyInfo != null).Subscribe(buddy =>
            {
                if (_buddyInfo.UserId.Equals(buddy.UserId))
                {
                    _buddyInfo = buddy;
                    UpdateStatus(buddy.BuddyStatus);
                }
            }).AddTo(this.gameObject);

            _profileView.DonateChipsButton.OnClickAsObservable().Subscribe(_ =>
            {
                // The current profile is passed on to the donate popup. The button that opens it
                // is visible only for friends.
                ManageObjectFacade.FlowManager.AddSubPopup(Scripts.UI.PopupStyle.DonateChips, _buddyInfo);
            }).AddTo(this.gameObject);

            // Created once here and reused by every later Show.
            _userExtraInfo = Item.UIItemUserExtraInfo.InstantiateUserExtraInfo(_userExtraInfoTransform);
        }

        /// <summary>
        /// 친구 버튼 변경
        /// </summary>
        /// <param name="status"></param>
        private void UpdateStatus(BuddyStatus status)
        {
            // Each case gives the button the sprite and label of the action the click handler
            // performs for that status. The donate button is hidden in all cases except Friends.
            switch (status)
            {
                default:
                case BuddyStatus.None:
                    _profileView.AddBuddyButton.GetComponent<Image>().sprite = _profileView.AcceptButtonSprite;
                    _profileView.AddBuddyButton.GetComponentInChildren<TextExtension>().text = StringTableHelper.FromStringTable("Add Buddy");
                    _profileView.DonateChipsButton.gameObject.SetActive(false);
                    break;

                case BuddyStatus.SentfriendWaiting: // 버디 요청 취소
                    _profileView.AddBuddyButton.GetComponent<Image>().sprite = _profileView.HangButtonSprite;
                    _profileView.AddBuddyButton.GetComponentInChildren<TextExtension>().text = StringTableHelper.FromStringTable("Cancel Buddy Request");
                    _profileView.DonateChipsButton.gameObject.SetActive(false);
                    break;

                case BuddyStatus.WaitingYouFriend: // 버디 수락
                    _profileView.AddBuddyButton.GetComponent<Image>().sprite = _profileView.AcceptButtonSprite;
                    _profileView.AddBuddyButton.GetComponentInChildren<TextExtension>().text = StringTableHelper.FromStringTable("Accept");
                    _profileView.DonateChipsButton.gameObject.SetActive(false);
                    break;

                case BuddyStatus.Friends: // 버디 해지
                    _profileView.AddBuddyButton.GetComponent<Image>().sprite = _profileView.HangButtonSprite;
                    _profileView.AddBuddyButton.GetComponentInChildren<TextExtension>().text = StringTableHelper.FromStringTable("Hang Out Buddy");
                    // For friends, donating is offered only when EnableRegulation is false.
                    _profileView.DonateChipsButton.gameObject.SetActive(!ManageObjectFacade.ClientConfigModel.EnableRegulation);
                    break;
            }
        }

        /// <summary>
        /// Fills the view at once from the cached BuddyInformation, then requests fresh data. The
        /// response subscription set up in Show updates the view a second time.
        /// </summary>
        private void UpdateProfile(BuddyInformation buddyInfo)
        {
            UpdateStatus(buddyInfo.BuddyStatus);
            // The extra info item is reset before this user's BestHand and BiggestWon arrive.
            _userExtraInfo.Init();
            _profileView.InitProfile(
                buddyInfo.NickName,
                ManageObjectFacade.SpritePool.GetAvatarSpriteById(buddyInfo.AvatarId),
                buddyInfo.Level,
                buddyInfo.Balance,
                buddyInfo.StatusText);

            SocketClientProtocolSender.Instance.GetUserExtraInfo(buddyInfo.UserId);

            // Assigned last, so the button and the update stream act on the new user only after
            // the view has been filled.
            _buddyInfo = buddyInfo;
        }

        public override void Show(params object[] data)
        {
            base.Show(data);
            // With no data, the popup hides immediately, after base.Show has already run. A
            // non-null first element of another type makes the cast throw InvalidCastException.
            if (data.Length < 1)
            {
                Hide();
                return;
            }
            if ((BuddyInformation)data[0] == null)
            {
                Hide();
                return;
            }

            var buddyInfo = (BuddyInformation)data[0];

            UpdateProfile(buddyInfo);

            // New subscriptions are made on each Show and tied to CancelerObject. Responses for
            // any other user id are ignored.
            MessageBroker.Default.Receive<GetUserExtraInfoResponse>().Where(userExtraInfo =>
            {
                return buddyInfo != null && buddyInfo.UserId.Equals(userExtraInfo.UserId);
            }).Subscribe(userExtraInfo =>
            {
                // Server values overwrite the avatar, level, balance and status text taken from
                // the cached info.
                _profileView.UpdateProfile(
                    ManageObjectFacade.SpritePool.GetAvatarSpriteById(userExtraInfo.AvatarId),
                    userExtraInfo.Level,
                    userExtraInfo.Balance,
                    userExtraInfo.StatusText);
                _userExtraInfo.UpdateuserExtraInfo(
                    userExtraInfo.BestHand,
                    userExtraInfo.BiggestWon);
            }).AddTo(CancelerObject);

            MessageBroker.Default.Receive<DonateChipsResponse>().Subscribe(response =>
            {
                // Only a successful donation closes the popup, and any other result leaves it
                // open.
                if (response.Result == ResultCode.Success)
                {
                    Hide();
                }
            }).AddTo(CancelerObject);
        }
        public override void Hide()
        {
            base.Hide();
            // Cleared after base.Hide, so clicks and buddy updates are ignored until another Show.
            _buddyInfo = null;
        }
    }
}
