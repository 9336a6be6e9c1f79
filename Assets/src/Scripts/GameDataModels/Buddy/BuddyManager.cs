using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.ManageObject;
using Norsatix.Services.Protocol.Account;
using UniRx;
using Weltador.Common;

namespace Assets.Scripts.GameDataModels.Buddy
{
    /// <summary>
    /// The hero's buddies by user id, the lists the lobby shows (friends, requests waiting for the
    /// hero, search results) and one chat per buddy. NotiCount is the requests plus the unread
    /// messages.
    /// </summary>
    public class BuddyManager : SimpleManageObject
    {
        private readonly Dictionary<Guid, BuddyMessageModel> _messageModels = new Dictionary<Guid, BuddyMessageModel>();
        private readonly Subject<BuddyInformation> _updateBuddyInformation = new Subject<BuddyInformation>();
        private readonly Dictionary<long, Guid> _chatChannels = new Dictionary<long, Guid>();

        /// <summary>
        /// Every buddy the hero has or asked for, by user id.
        /// </summary>
        public readonly ReactiveDictionary<Guid, BuddyInformation> BuddyList = new ReactiveDictionary<Guid, BuddyInformation>();

        public readonly ReactiveProperty<BuddyInformation[]> SubscribedBuddyList = new ReactiveProperty<BuddyInformation[]>();
        public readonly ReactiveProperty<BuddyInformation[]> InvitedBuddyList = new ReactiveProperty<BuddyInformation[]>();
        public readonly ReactiveProperty<BuddyInformation[]> SearchBuddyList = new ReactiveProperty<BuddyInformation[]>();
        public readonly ReactiveProperty<int> NotiCount = new ReactiveProperty<int>();

        /// <summary>
        /// Set from the server's buddy list.
        /// </summary>
        public int MaxBuddyCount;

        /// <summary>
        /// Each buddy added or changed.
        /// </summary>
        public IObservable<BuddyInformation> UpdateBuddyInformation
        {
            get { return _updateBuddyInformation; }
        }

        public bool IsCanAddBuddy()
        {
            var buddies = SubscribedBuddyList.Value;
            return (buddies == null ? 0 : buddies.Length) < MaxBuddyCount;
        }

        public BuddyInformation GetBuddyInformation(Guid userId)
        {
            return BuddyList.ContainsKey(userId) ? BuddyList[userId] : null;
        }

        /// <summary>
        /// Replaces the buddies with the server's list.
        /// </summary>
        public void SetBuddyList(IEnumerable<BuddyInformation> buddies)
        {
            BuddyList.Clear();
            foreach (var buddy in buddies ?? new BuddyInformation[0])
            {
                if (buddy != null && buddy.BuddyStatus != BuddyStatus.Deleted)
                    BuddyList[buddy.UserId] = buddy;
            }
            UpdateLists();
        }

        /// <summary>
        /// Adds the buddy, or replaces the one with its user id; a Deleted one is removed. Its
        /// status decides the list it shows in.
        /// </summary>
        public void AddBuddyInformation(BuddyInformation buddy)
        {
            if (buddy.BuddyStatus == BuddyStatus.Deleted)
                BuddyList.Remove(buddy.UserId);
            else
                BuddyList[buddy.UserId] = buddy;
            UpdateLists();
            _updateBuddyInformation.OnNext(buddy);
        }

        public BuddyMessageModel GetBuddyMessageModel(BuddyInformation buddy)
        {
            if (buddy == null)
                return null;

            BuddyMessageModel messageModel;
            if (!_messageModels.TryGetValue(buddy.UserId, out messageModel))
            {
                messageModel = new BuddyMessageModel(buddy.UserId, UpdateNotiCount);
                _messageModels.Add(buddy.UserId, messageModel);
            }
            return messageModel;
        }

        /// <summary>
        /// The buddy list's chat state: each buddy's last message and read mark; it also tells
        /// whose chat a channel is.
        /// </summary>
        public void SetBuddyChats(IEnumerable<BuddyChatInformation> chats)
        {
            foreach (var chat in chats ?? new BuddyChatInformation[0])
            {
                var messageModel = GetBuddyMessageModel(GetBuddyInformation(chat.UserId));
                if (messageModel == null || chat.LastChat == null)
                    continue;
                _chatChannels[chat.LastChat.ChannelId] = chat.UserId;
                messageModel.LastReadChatSeq = Math.Max(messageModel.LastReadChatSeq, chat.LastReadChatSeq);
                messageModel.AddMessage(ToBubbleMessage(chat.LastChat));
                messageModel.UpdateReadCount();
            }
        }

        /// <summary>
        /// Older messages of one chat, found by its channel or by the buddy who wrote in it; added newest
        /// first, as an open chat puts each one above those it shows.
        /// </summary>
        public void AddMessageHistory(BuddyMessageHistoryResponse history)
        {
            Guid buddyId;
            var fromBuddy = history.ChatHistory.FirstOrDefault(message => message.SenderUserId != ManageObjectFacade.HeroModel.UserId);
            if (!_chatChannels.TryGetValue(history.ChannelId, out buddyId) && fromBuddy != null)
                buddyId = fromBuddy.SenderUserId;
            var messageModel = GetBuddyMessageModel(GetBuddyInformation(buddyId));
            if (messageModel == null)
                return;
            _chatChannels[history.ChannelId] = buddyId;
            foreach (var message in history.ChatHistory.OrderByDescending(older => older.ChatSeq))
                messageModel.AddMessage(ToBubbleMessage(message));
        }

        private BubbleMessageModel ToBubbleMessage(BuddyMessageInfo message)
        {
            var hero = ManageObjectFacade.HeroModel;
            var sender = GetBuddyInformation(message.SenderUserId);
            return new BubbleMessageModel
            {
                UserId = message.SenderUserId, IsLocal = message.SenderUserId == hero.UserId, SendBubbleType = SendBubbleType.Text,
                NickName = sender == null ? hero.NickName : sender.NickName, AvatarId = sender == null ? hero.AccountViewModel.Value.AvatarId : sender.AvatarId,
                Message = message.Message, ChatSeq = message.ChatSeq, DateTime = message.ChatTime,
            };
        }

        private void UpdateLists()
        {
            SubscribedBuddyList.Value = BuddyList.Values.Where(buddy => buddy.BuddyStatus == BuddyStatus.Friends).ToArray();
            InvitedBuddyList.Value = BuddyList.Values.Where(buddy => buddy.BuddyStatus == BuddyStatus.WaitingYouFriend).ToArray();
            UpdateNotiCount();
        }

        private void UpdateNotiCount()
        {
            var invited = InvitedBuddyList.Value == null ? 0 : InvitedBuddyList.Value.Length;
            NotiCount.Value = invited + _messageModels.Values.Sum(messageModel => messageModel.UnreadCount);
        }

        public override void UnInitialize()
        {
            foreach (var messageModel in _messageModels.Values)
            {
                messageModel.Disposable.Dispose();
            }
            _messageModels.Clear();
            BuddyList.Clear();
            base.UnInitialize();
        }
    }
}
