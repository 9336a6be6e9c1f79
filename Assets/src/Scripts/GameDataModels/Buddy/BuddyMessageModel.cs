using System;
using System.Linq;
using UniRx;

namespace Assets.Scripts.GameDataModels.Buddy
{
    /// <summary>
    /// The chat with one buddy, oldest message first. Messages from the buddy numbered above
    /// LastReadChatSeq are unread.
    /// </summary>
    public class BuddyMessageModel
    {
        private readonly Action _onReadCountChanged;

        public readonly Guid BuddyUserId;

        public readonly ReactiveCollection<BubbleMessageModel> MessageList = new ReactiveCollection<BubbleMessageModel>();

        /// <summary>
        /// Holds the views' subscriptions to this chat; disposed with the buddy manager.
        /// </summary>
        public readonly CompositeDisposable Disposable = new CompositeDisposable();

        public int LastReadChatSeq;

        public int UnreadCount { get; private set; }

        public BuddyMessageModel(Guid buddyUserId, Action onReadCountChanged)
        {
            BuddyUserId = buddyUserId;
            _onReadCountChanged = onReadCountChanged;
        }

        public BubbleMessageModel LastMessage
        {
            get { return MessageList.LastOrDefault(); }
        }

        /// <summary>
        /// Keeps the list in ChatSeq order, so history goes in before the later messages; a
        /// message already held is dropped.
        /// </summary>
        public void AddMessage(BubbleMessageModel message)
        {
            if (message.ChatSeq != null && MessageList.Any(item => item.ChatSeq == message.ChatSeq))
                return;

            var later = message.ChatSeq == null ? null : MessageList.FirstOrDefault(item => item.ChatSeq != null && item.ChatSeq.Value > message.ChatSeq.Value);
            if (later != null)
                MessageList.Insert(MessageList.IndexOf(later), message);
            else
                MessageList.Add(message);

            UpdateReadCount();
        }

        public void UpdateReadCount()
        {
            UnreadCount = MessageList.Count(message => !message.IsLocal && message.ChatSeq != null && message.ChatSeq.Value > LastReadChatSeq);
            if (_onReadCountChanged != null)
                _onReadCountChanged();
        }
    }
}
