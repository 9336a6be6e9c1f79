/*
 * Shows the player's buddy list in a recycling scroll view. Clicking a row's avatar opens that
 * buddy's profile, and clicking elsewhere on the row selects the buddy for chat. Initialize wires
 * the row filler and one click handler for the whole zone. Show subscribes to the buddy manager's
 * buddy list, pending-invite list and single-buddy updates, and keeps all three subscriptions in
 * one CompositeDisposable that Hide, OnDestroy and the next Show dispose. ScrollPlayers holds the
 * latest list, and rows read it by index, so it is set before SetCount lays rows out.
 */
using Assets.Scripts.GameDataModels.Buddy;
using Assets.Scripts.ManageObject;
using Assets.Scripts.UI.Item;
using Assets.Scripts.Util;
using Norsatix.Services.Protocol.Account;
using System;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UniRx.Triggers;
using Assets.Scripts.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace Assets.Scripts.UI.Popup.Lobby.SubLobby
{
    public class FriendListZone : PcLobbyBase
    {
        private CompositeDisposable _disposable;

        public Util.Display.ReuseComponent FriendList;
        public Button OnlinePlayerButton;
        public Button AddFriendButton;
        public TextExtension NothingText;
        public TextExtension WaitingCountText;
        public GameObject WaitingCountObject;
        public TextExtension BuddyCountText;

        /// <summary>
        /// Each chat selection is pushed with SetValueAndForceNotify, so selecting the same buddy
        /// twice still notifies subscribers.
        /// </summary>
        public UniRx.ReactiveProperty<BuddyInformation> SelectChattingBuddyProperty = new UniRx.ReactiveProperty<BuddyInformation>();

        public BuddyInformation[] ScrollPlayers { get; set; }

        public override void Initialize()
        {
            base.Initialize();
            // ReuseComponent calls BuddyUpdateItem with a row index and a pooled object whenever a
            // row needs filling.
            FriendList.UpdateItem = BuddyUpdateItem;
            this.OnPointerClickAsObservable().Subscribe(eventData =>
            {
                // The avatar check runs first: if any hovered object carries an avatar, the
                // profile popup opens instead of the buddy being selected for chat.
                var target = eventData.hovered.Find(o => o.GetComponent<UIItemAvatar>() != null);
                if (target != null)
                {
                    // The avatar sits inside the row, so the row component is found on a parent
                    // rather than on the hovered object.
                    var uiItem = target.GetComponentInParent<UIItemBuddy>();
                    var buddyInfo = ManageObjectFacade.BuddyManager.GetBuddyInformation(uiItem.UserId);
                    ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.OtherProfile, buddyInfo);
                }
                else
                {
                    var foundTarget = eventData.hovered.Find(o => o.GetComponent<UIItemBuddy>() != null);
                    if (foundTarget == null)
                        return;

                    var buddyItem = foundTarget.GetComponent<UIItemBuddy>();
                    if (buddyItem == null)
                    {
                        return;
                    }
                    var buddyInfo = ManageObjectFacade.BuddyManager.GetBuddyInformation(buddyItem.UserId);
                    if (buddyInfo == null)
                    {
                        return;
                    }
                    // The row is refreshed before the selection is announced, so it shows the
                    // current unread count and last-message state.
                    UpdateItemBuddy(buddyItem, buddyInfo);
                    SelectChattingBuddyProperty.SetValueAndForceNotify(buddyInfo);
                }
            }).AddTo(this.gameObject);
        }

        private void BuddyUpdateItem(int index, GameObject go)
        {
            UIItemBuddy buddyItem = go.GetComponent<UIItemBuddy>();
            // The index stays below the count passed to SetCount, which Show takes from the same
            // array.
            var buddyInfo = ScrollPlayers[index];
            UpdateItemBuddy(buddyItem, buddyInfo);
        }

        private void UpdateItemBuddy(UIItemBuddy itemBuddy, BuddyInformation buddyInfo)
        {
            // The method returns without change when either argument or the manager's message
            // model is missing, so a pooled row keeps whatever it showed before.
            if (itemBuddy == null || buddyInfo == null)
            {
                return;
            }

            var buddyModel = ManageObjectFacade.BuddyManager.GetBuddyMessageModel(buddyInfo);
            if (buddyModel == null)
            {
                return;
            }

            bool isOnline = buddyInfo.IsOnline;
            var bubbleMessageModel = buddyModel.LastMessage;

            // The click handler and the update subscription in Show find rows by matching this
            // UserId.
            itemBuddy.UserId = buddyInfo.UserId;
            itemBuddy.UpdateOnline(isOnline);
            itemBuddy.NickNameText.text = buddyInfo.NickName;
            itemBuddy.AvatarImage.sprite = ManageObjectFacade.SpritePool.GetAvatarSpriteById(buddyInfo.AvatarId);
            itemBuddy.UpdateUnreadCount(buddyModel.UnreadCount);
            itemBuddy.UpdateLastMessage(bubbleMessageModel, isOnline);
            itemBuddy.UpdateLastMessageStatus(bubbleMessageModel, buddyModel.LastReadChatSeq, isOnline);
        }

        /// <summary>
        /// Nulling the field after disposing makes a second call a no-op, so Hide, OnDestroy and
        /// Show can all call this.
        /// </summary>
        private void Disposeable()
        {
            if (_disposable != null)
            {
                _disposable.Dispose();
                _disposable = null;
            }
        }

        public override void ActiveLobby()
        {
            base.ActiveLobby();
        }

        public override void InactiveLobby()
        {
            base.InactiveLobby();
            // The scroll is emptied and the placeholder hidden, so no stale rows show while the
            // lobby is inactive.
            FriendList.SetCount(0);
            NothingText.gameObject.SetActive(false);
        }

        public override void Show(params object[] data)
        {
            base.Show(data);
            // Disposing first keeps repeated Show calls from stacking duplicate subscriptions.
            Disposeable();
            _disposable = new CompositeDisposable();
            ManageObjectFacade.BuddyManager.UpdateBuddyInformation.Where(buddyInfo => buddyInfo != null)
                .Subscribe(buddyInfo =>
                {
                    // Only the pooled row objects are scanned (AutoCreateCount), and the first row
                    // whose UserId matches is refreshed. A buddy without a bound row is skipped.
                    for(int i = 0; i < FriendList.AutoCreateCount; i++)
                    { 
                        var context = FriendList.GetContext<UIItemBuddy>(i);
                        if(context != null &&  buddyInfo.UserId.Equals(context.UserId))
                        {
                            UpdateItemBuddy(context, buddyInfo);
                            break;
                        }
                    }
                }).AddTo(_disposable);

            // ObserveEveryValueChanged checks Value every frame and emits when it changes. A null
            // array counts as zero waiting invitations.
            ManageObjectFacade.BuddyManager.InvitedBuddyList.ObserveEveryValueChanged(v => v.Value).Subscribe(lsit => {
                   UpdateWaitingCount(lsit == null ? 0 : lsit.Length);
            }).AddTo(_disposable);

            ManageObjectFacade.BuddyManager.SubscribedBuddyList.ObserveEveryValueChanged(v => v.Value).Where(lsit => lsit != null).Subscribe(buddyList =>
            {
                var len = buddyList == null ? 0 : buddyList.Length;
                // The array is assigned before SetCount, so the row callbacks that SetCount
                // triggers index into the new list.
                ScrollPlayers = buddyList;
                FriendList.SetCount(len);
                NothingText.gameObject.SetActive(len == 0);
                if (len == 0)
                {
                    NothingText.text = StringTableHelper.FromStringTable("FriendList_EmptyData");
                }
                // For example, 12 buddies with a maximum of 50 shows "12/50".
                BuddyCountText.text = string.Format("{0}/{1}", len, ManageObjectFacade.BuddyManager.MaxBuddyCount);
            }).AddTo(_disposable);
        }

        public void UpdateWaitingCount(int count)
        {
            // At zero the badge object is hidden, but the text is still set.
            WaitingCountObject.SetActive(count > 0);
            WaitingCountText.text = count.ToString();
        }

        public override void Hide()
        {
            base.Hide();
            Disposeable();
        }

        private void OnDestroy()
        {
            Disposeable();
        }
    }
}
