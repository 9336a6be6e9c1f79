/*
 * Runs a one-to-one chat with the buddy passed to Show. It renders that buddy's cached message
 * list and appends each message later added to it. Older history is requested by chat sequence
 * number in two cases: on Show, when the newest message is also the oldest sequenced one, and when
 * the scrollbar value reaches 0.9 or more. Both requests clear the shared
 * CanUpdateBuddyMessageHistory flag on the lobby view model. Show also reports the newest sequence
 * as read. The nickname label and input state follow the buddy's online status through
 * BuddyManager updates. Hide clears the buddy and drops the list subscription.
 */
using System;
using System.Linq;
using Assets.Scripts.GameDataModels;
using Assets.Scripts.GameDataModels.Buddy;
using Assets.Scripts.ManageObject;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.Services;
using Assets.Scripts.UI.Item;
using Assets.Scripts.Util;
using Norsatix.Services.Protocol.Account;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Scripts.UI.Popup.Lobby.SubLobby
{
    public class ChattingZone : PcLobbyBase
    {
        public ChattingView ChattingView;

        public TextExtension NickNameText;

        /// <summary>
        /// Null while hidden; the click handler and AddMessage ignore events until Show sets it.
        /// </summary>
        private BuddyInformation _buddyInformation;

        private BuddyMessageModel _buddyMessageModel;

        private Sprite _avatarSprite;

        /// <summary>
        /// Subscription to additions on the current buddy's list; it is also added to that model's
        /// Disposable.
        /// </summary>
        private IDisposable _disposable;

        public override void Initialize()
        {
            base.Initialize();


            ChattingView.MessageSender = MessageSender;

            // A click opens a profile only when an avatar item is among the hovered objects. It
            // always opens the shown buddy's profile, not the profile of whoever sent the clicked
            // message.
            ChattingView.MessagesTransform.OnPointerClickAsObservable()
                .Where(_ => _buddyInformation != null).Subscribe(eventData =>
                {
                    var clickedObject = eventData.hovered.Find(o => o.GetComponent<UIItemAvatar>());
                    if (clickedObject == null)
                        return;

                    ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.OtherProfile, _buddyInformation);
                }).AddTo(gameObject);

            ChattingView.CannotButton.onClick.AsObservable().Subscribe(eventData =>
            {
                PeriodMessage.SetMessage("OfflineCanNotBuddyMessages");
            }).AddTo(gameObject);

            // Only updates concerning the buddy on screen refresh the profile.
            ManageObjectFacade.BuddyManager.UpdateBuddyInformation.Where(buddy => buddy != null && _buddyInformation != null && _buddyInformation.UserId.Equals(buddy.UserId))
                .Subscribe(buddy =>
            {
                UpdateProfile();
            }).AddTo(gameObject);


            ChattingView.ScrollRect.verticalScrollbar.onValueChanged.AsObservable().Where(_ =>
            {
                return gameObject.activeSelf && gameObject.activeInHierarchy && _buddyMessageModel != null && _buddyMessageModel.MessageList != null;
            }).Subscribe(value =>
            {
                // The first sequenced entry is taken as the oldest loaded message.
                var minBubbleMessageModel =
                    _buddyMessageModel.MessageList.FirstOrDefault(model => model.ChatSeq != null);
                if (minBubbleMessageModel == null || minBubbleMessageModel.ChatSeq == null)
                    return;

                // A history request asks for the sequence just below the oldest loaded one, so
                // paging stops at 1. For example, oldest 40 requests from 39.
                if (minBubbleMessageModel.ChatSeq.Value <= 1)
                    return;

                if (value >= 0.9)
                {
                    if (ManageObjectFacade.LobbyViewModel.CanUpdateBuddyMessageHistory)
                    {
                        SocketClientProtocolSender.Instance.GetBuddyMessageHistory(ManageObjectFacade.HeroModel.UserId, _buddyInformation.UserId,
                            minBubbleMessageModel.ChatSeq.Value - 1);
                        // Cleared so further scroll events send no duplicate request until the
                        // flag is set true again.
                        ManageObjectFacade.LobbyViewModel.CanUpdateBuddyMessageHistory = false;
                    }
                }
            }).AddTo(gameObject);
        }

        public override void ActiveLobby()
        {
            base.ActiveLobby();
        }

        public override void InactiveLobby()
        {
            base.InactiveLobby();
        }


        public override void Show(params object[] data)
        {
            base.Show(data);

            // A missing argument or a null first argument hides the zone instead of showing an
            // empty chat.
            if (data.Length < 1 || (BuddyInformation)data[0] == null)
            {
                Hide();
                return;
            }

            _buddyInformation = (BuddyInformation)data[0];
            _buddyMessageModel = ManageObjectFacade.BuddyManager.GetBuddyMessageModel(_buddyInformation);
            _avatarSprite = ManageObjectFacade.SpritePool.GetAvatarSpriteById(_buddyInformation.AvatarId);
            ChattingView.ClearChat();
            // Reset to 0 before replaying, so the scrollbar size checks in AddMessage start from
            // an empty-view value.
            ChattingView.ScrollRect.verticalScrollbar.size = 0;

            // During replay only the oldest sequenced message passes the history test in
            // AddMessage. With sequences 5, 6 and 7, 5 >= 5 takes the history path, while 6 and 7
            // are appended normally.
            foreach (var bubbleMessageModel in _buddyMessageModel.MessageList)
            {
                AddMessage(bubbleMessageModel);
            }

            UpdateProfile();

            // Dropping the old subscription first keeps a re-Show from adding each new message
            // twice.
            DisposeMessageUpdate();

            _disposable = _buddyMessageModel.MessageList.ObserveAdd().Subscribe(buddyMessage =>
            {
                AddMessage(buddyMessage.Value);
            }).AddTo(_buddyMessageModel.Disposable);

            
            var maxBubbleMessageModel = _buddyMessageModel.MessageList.LastOrDefault(model => model.ChatSeq != null);
            if (maxBubbleMessageModel != null && maxBubbleMessageModel.ChatSeq != null)
            {
                //이때는 최대의 메신저 조회를 함.
                SocketClientProtocolSender.Instance.ReadBuddyMessage(ManageObjectFacade.HeroModel.UserId, _buddyInformation.UserId,
                    maxBubbleMessageModel.ChatSeq.Value);
                // The local read marker is updated right away so the unread count reflects the
                // read report without waiting.
                _buddyMessageModel.LastReadChatSeq = maxBubbleMessageModel.ChatSeq.Value;
                _buddyMessageModel.UpdateReadCount();
            }

            if (_buddyMessageModel.LastMessage == null || _buddyMessageModel.LastMessage.ChatSeq == null)
                return;

            if (_buddyMessageModel.LastMessage.ChatSeq.Value <= 1)
                return;

            var minBubbleMessageModel = _buddyMessageModel.MessageList.FirstOrDefault(model => model.ChatSeq != null);
            if (minBubbleMessageModel == null)
                return;

            // The nullable values compare by value. Equal means only one sequenced message is
            // loaded, so history is fetched now instead of waiting for a scroll. For example, a
            // lone message 12 requests from 11.
            if (_buddyMessageModel.LastMessage.ChatSeq == minBubbleMessageModel.ChatSeq)
            {
                SocketClientProtocolSender.Instance.GetBuddyMessageHistory(ManageObjectFacade.HeroModel.UserId, _buddyInformation.UserId,
                    _buddyMessageModel.LastMessage.ChatSeq.Value - 1);
                ManageObjectFacade.LobbyViewModel.CanUpdateBuddyMessageHistory = false;
            }
        }

        public override void Hide()
        {
            base.Hide();
            // Nulling the buddy makes AddMessage ignore any late additions.
            _buddyInformation = null;
            ChattingView.ClearChat();
            DisposeMessageUpdate();
        }

        private void OnDestroy()
        {
            Disposeable();
        }

        /// <summary>
        /// Decides whether a message is prepended as history or appended as new. The model is
        /// re-read from BuddyManager rather than taken from the field.
        /// </summary>
        private void AddMessage(BubbleMessageModel bubbleMessageModel)
        {
            if (_buddyInformation == null)
                return;
            if (bubbleMessageModel == null)
                return;

            var buddyMessageModel = ManageObjectFacade.BuddyManager.GetBuddyMessageModel(_buddyInformation);
            if (buddyMessageModel == null)
                return;

            UIItemChatMessage uiBubbleMessage = null;
            // With one message or fewer in the list, every message goes to the normal path.
            if (bubbleMessageModel.ChatSeq != null && buddyMessageModel.MessageList.Count > 1)
            {
                var firstChatSeq =
                    buddyMessageModel.MessageList.First(model => model.ChatSeq != null).ChatSeq;

                // A sequence at or below the oldest loaded one marks a history message.
                if (firstChatSeq != null && bubbleMessageModel.ChatSeq != null && firstChatSeq.Value >= bubbleMessageModel.ChatSeq.Value)
                {
                    // Vector2.right is (1,0), a bottom pivot, so height added by prepended history
                    // extends upward and the lower edge stays in place.
                    if (ChattingView.ScrollRect.verticalScrollbar.size <= 1f
                        && ChattingView.VLayoutRectTransform.pivot != Vector2.right)
                    {
                        ChattingView.VLayoutRectTransform.pivot = Vector2.right;
                    }

                    uiBubbleMessage = ChattingView.AddHistoryMessage(bubbleMessageModel.UserId,
                        bubbleMessageModel.IsLocal, BadWordTableHelper.FilterBadWord(bubbleMessageModel.Message),
                        bubbleMessageModel.IsLocal ? null : bubbleMessageModel.NickName,
                        bubbleMessageModel.IsLocal ? null : ManageObjectFacade.SpritePool.GetAvatarSpriteById(bubbleMessageModel.AvatarId));
                    // History messages return here, so they skip the read count update below.
                    return;
                }
            }

            // Vector2.up is (0,1), a top pivot, so new messages extend the layout downward. It is
            // only switched once the scrollbar size reaches 1.
            if (ChattingView.ScrollRect.verticalScrollbar.size >= 1f
                && ChattingView.VLayoutRectTransform.pivot != Vector2.up)
            {
                ChattingView.VLayoutRectTransform.pivot = Vector2.up;
            }
            // Text passes the bad word filter, and local messages get no name or avatar.
            uiBubbleMessage = ChattingView.AddMessage(bubbleMessageModel.UserId,
                bubbleMessageModel.IsLocal, BadWordTableHelper.FilterBadWord(bubbleMessageModel.Message),
                bubbleMessageModel.IsLocal ? null : bubbleMessageModel.NickName,
                bubbleMessageModel.IsLocal ? null : ManageObjectFacade.SpritePool.GetAvatarSpriteById(bubbleMessageModel.AvatarId));


            buddyMessageModel.UpdateReadCount();
        }

        private void DisposeMessageUpdate()
        {
            if (_disposable != null)
            {
                _disposable.Dispose();
                _disposable = null;
            }
        }

        /// <summary>
        /// Requires _buddyInformation to be set. An offline buddy disables the chat view's input,
        /// which is why CannotButton explains that offline buddies cannot be messaged.
        /// </summary>
        private void UpdateProfile()
        {
            var isOnline = _buddyInformation.IsOnline;
            NickNameText.text = string.Format("{0}({1})", _buddyInformation.NickName,
                StringTableHelper.FromStringTable(isOnline ? "Online" : "Offline"));

            ChattingView.Enabled = isOnline;
        }

        private void MessageSender(string message)
        {
            // The text is only sent here; nothing is added to the view locally.
            SocketClientProtocolSender.Instance.SendBuddyMessage(_buddyInformation.UserId, message);
        }

        private void Disposeable()
        {
            DisposeMessageUpdate();
        }
    }
}
