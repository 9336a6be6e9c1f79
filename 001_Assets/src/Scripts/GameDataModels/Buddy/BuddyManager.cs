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
