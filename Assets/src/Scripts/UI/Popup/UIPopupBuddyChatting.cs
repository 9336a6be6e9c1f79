using System;
using System.Linq;
using Assets.Scripts.GameDataModels;
using Assets.Scripts.GameDataModels.Buddy;
using Assets.Scripts.ManageObject;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.Services;
using Assets.Scripts.UI.Item;
using Assets.Scripts.UI.Popup.Buddy;
using Assets.Scripts.Util;
using Norsatix.Services.Protocol.Account;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace Assets.Scripts.UI.Popup
{
    /// <summary>
    /// Chat with one buddy (mobile), the popup form of the PC ChattingZone: the conversation,
    /// read marks, older history paged in when scrolled to the top, and input only while the
    /// buddy is online. Show takes the BuddyInformation.
    /// </summary>
    public class UIPopupBuddyChatting : LobbySub
    {
        [SerializeField] private BuddyChattingView _buddyChattingView;

        private ChattingView _chattingView;
        private BuddyInformation _buddyInformation;
        private BuddyMessageModel _buddyMessageModel;

        public override void Initialize()
        {
            base.Initialize();

            var prefab = ResourcesLoadExtensions.Load<GameObject>("UI/ChattingView");
            var chatObject = Instantiate(prefab);
            chatObject.transform.SetParent(_buddyChattingView.ChattingViewTransform);
            chatObject.transform.localScale = Vector3.one;
            chatObject.transform.localPosition = Vector3.zero;
            _chattingView = chatObject.GetComponent<ChattingView>();
            _chattingView.MessageSender = message => SocketClientProtocolSender.Instance.SendBuddyMessage(_buddyInformation.UserId, message);

            _buddyChattingView.BackButton.OnClickAsObservable().Subscribe(_ => Hide()).AddTo(gameObject);

            _chattingView.CannotButton.OnClickAsObservable()
                .Subscribe(_ => PeriodMessage.SetMessage("OfflineCanNotBuddyMessages"))
                .AddTo(gameObject);

            // Only a tap on an avatar opens the buddy's profile.
            _chattingView.MessagesTransform.OnPointerClickAsObservable()
                .Where(eventData => _buddyInformation != null && eventData.hovered.Find(o => o.GetComponent<UIItemAvatar>()) != null)
                .Subscribe(_ => ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.OtherProfile, _buddyInformation))
                .AddTo(gameObject);

            ManageObjectFacade.BuddyManager.UpdateBuddyInformation
                .Where(buddy => buddy != null && _buddyInformation != null && buddy.UserId.Equals(_buddyInformation.UserId))
                .Subscribe(buddy => UpdateProfile())
                .AddTo(gameObject);

            // Near the top (0.9 and above) the messages before the oldest loaded one are asked
            // for, one request at a time.
            _chattingView.ScrollRect.verticalScrollbar.onValueChanged.AsObservable()
                .Where(value => value >= 0.9f && _buddyMessageModel != null && ManageObjectFacade.LobbyViewModel.CanUpdateBuddyMessageHistory)
                .Subscribe(_ => RequestHistoryBefore(OldestChatSeq()))
                .AddTo(gameObject);
        }

        public override void Show(params object[] data)
        {
            base.Show(data);

            _buddyInformation = data.Length > 0 ? data[0] as BuddyInformation : null;
            if (_buddyInformation == null)
            {
                Hide();
                return;
            }

            _buddyMessageModel = ManageObjectFacade.BuddyManager.GetBuddyMessageModel(_buddyInformation);
            _chattingView.ClearChat();
            foreach (var message in _buddyMessageModel.MessageList)
            {
                AddMessage(message);
            }

            UpdateProfile();
            _buddyMessageModel.MessageList.ObserveAdd().Subscribe(added => AddMessage(added.Value)).AddTo(CancelerObject);

            // Everything up to the newest message is marked read, on the server and here.
            var newest = _buddyMessageModel.MessageList.LastOrDefault(model => model.ChatSeq != null);
            if (newest != null)
            {
                SocketClientProtocolSender.Instance.ReadBuddyMessage(ManageObjectFacade.HeroModel.UserId, _buddyInformation.UserId, newest.ChatSeq.Value);
                _buddyMessageModel.LastReadChatSeq = newest.ChatSeq.Value;
                _buddyMessageModel.UpdateReadCount();
            }

            // With a single loaded message there is nothing to scroll; earlier history is asked
            // for at once.
            if (newest != null && newest.ChatSeq == OldestChatSeq())
            {
                RequestHistoryBefore(newest.ChatSeq);
            }
        }

        public override void Hide()
        {
            base.Hide();
            _buddyInformation = null;
            _buddyMessageModel = null;
            if (_chattingView != null) _chattingView.ClearChat();
        }

        private int? OldestChatSeq()
        {
            var oldest = _buddyMessageModel.MessageList.FirstOrDefault(model => model.ChatSeq != null);
            return oldest == null ? null : oldest.ChatSeq;
        }

        private void RequestHistoryBefore(int? chatSeq)
        {
            // Sequence 1 is the first message ever, so there is nothing before it.
            if (chatSeq == null || chatSeq.Value <= 1)
            {
                return;
            }

            SocketClientProtocolSender.Instance.GetBuddyMessageHistory(ManageObjectFacade.HeroModel.UserId, _buddyInformation.UserId, chatSeq.Value - 1);
            ManageObjectFacade.LobbyViewModel.CanUpdateBuddyMessageHistory = false;
        }

        /// <summary>
        /// A message not newer than the oldest one loaded is history and goes on top. Text is
        /// bad-word masked.
        /// </summary>
        private void AddMessage(BubbleMessageModel message)
        {
            if (_buddyInformation == null || message == null)
            {
                return;
            }

            var text = BadWordTableHelper.FilterBadWord(message.Message);
            var nickName = message.IsLocal ? null : message.NickName;
            var avatar = message.IsLocal ? null : ManageObjectFacade.SpritePool.GetAvatarSpriteById(message.AvatarId);
            var oldest = OldestChatSeq();
            if (message.ChatSeq != null && oldest != null && _buddyMessageModel.MessageList.Count > 1 && message.ChatSeq.Value <= oldest.Value)
            {
                _chattingView.AddHistoryMessage(message.UserId, message.IsLocal, text, nickName, avatar);
                return;
            }

            _chattingView.AddMessage(message.UserId, message.IsLocal, text, nickName, avatar);
            _buddyMessageModel.UpdateReadCount();
        }

        private void UpdateProfile()
        {
            var isOnline = _buddyInformation.IsOnline;
            _buddyChattingView.TitleText.text = string.Format("{0}({1})", _buddyInformation.NickName, StringTableHelper.FromStringTable(isOnline ? "Online" : "Offline"));
            _chattingView.Enabled = isOnline;
        }
    }
}
