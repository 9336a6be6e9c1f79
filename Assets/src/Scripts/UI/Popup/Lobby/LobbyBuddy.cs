/*
 * Shows the player's buddy list in a lobby tab. Initialize wires the waiting-list and add-buddy
 * buttons, hands BuddyUpdateItem to the list view as its row-fill callback, and sets a panel click
 * handler that opens a profile for an avatar click and a chat otherwise. Show subscribes to the
 * buddy manager's streams through one CompositeDisposable, which Hide and OnDestroy dispose. Show
 * relies on _lobbyViewModel, which base.Show sets from the first argument.
 */
using System;
using Assets.Scripts.GameDataModels;
using Assets.Scripts.GameDataModels.Buddy;
using Assets.Scripts.ManageObject;
using Assets.Scripts.UI.Item;
using Assets.Scripts.UI.Popup.Buddy;
using Assets.Scripts.UI.Support;
using Assets.Scripts.Util;
using Assets.Scripts.Util.Display;
using Norsatix.Services.Protocol.Account;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Popup.Lobby
{
    public class LobbyBuddy : LobbyBase
    {
        public BuddyListView BuddyListView;

        /// <summary>
        /// Latest subscribed buddy array; BuddyUpdateItem reads it by row index.
        /// </summary>
        public BuddyInformation[] ScrollPlayers { get; set; }
        /// <summary>
        /// Holds the subscriptions made in Show; it is rebuilt on every Show.
        /// </summary>
        CompositeDisposable _disposable;
        IDisposable _buddyDisposable;
        IDisposable _searchBuddyDisposable;

        public override void Initialize()
        {
            base.Initialize();

            BuddyListView.NormalListView.UpdateItem = BuddyUpdateItem;

            BuddyListView.WaitingForAcceptButton.onClick.AsObservable().Subscribe(_ =>
            {
                ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.WaitingForAcceptBuddy);
            }).AddTo(gameObject);
            BuddyListView.AddBuddyButton.onClick.AsObservable().Subscribe(_ =>
            {
                ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.OnlinePlayers);
            }).AddTo(gameObject);

            this.OnPointerClickAsObservable()
                .Subscribe(eventData =>
                {
                    // The avatar is checked first, so a click on an avatar opens the profile
                    // instead of the chat; the enclosing UIItemBuddy supplies the UserId.
                    var avatar = eventData.hovered.Find(o => o.GetComponent<UIItemAvatar>());
                    if (avatar != null)
                    {
                        var item = avatar.GetComponentInParent<UIItemBuddy>();
                        BuddyInformation info = ManageObjectFacade.BuddyManager.GetBuddyInformation(item.UserId);
                        ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.OtherProfile, info);
                    }
                    else
                    {
                        // A click elsewhere on a row opens the chat and redraws that row at once.
                        var itemObject = eventData.hovered.Find(o => o.GetComponent<UIItemBuddy>());
                        if (itemObject == null) return;
                        var item = itemObject.GetComponent<UIItemBuddy>();
                        BuddyInformation info = ManageObjectFacade.BuddyManager.GetBuddyInformation(item.UserId);
                        ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.BuddyChatting, info);

                        UpdateItemBuddy(item, info);
                    }
                }).AddTo(gameObject);
        }

        void BuddyUpdateItem(int index, GameObject go)
        {
            var item = go.GetComponent<UIItemBuddy>();
            BuddyInformation info = ScrollPlayers[index];
            UpdateItemBuddy(item, info);
        }

        void UpdateItemBuddy(UIItemBuddy itemBuddy, BuddyInformation buddyInfo)
        {
            // Rebuilds a row from the buddy's info plus its message model: online state, name,
            // avatar sprite, unread count, and the last message with a status based on the last
            // read sequence.
            BuddyMessageModel buddyMessageModel = ManageObjectFacade.BuddyManager.GetBuddyMessageModel(buddyInfo);
            bool isOnline = buddyInfo.IsOnline;
            BubbleMessageModel lastMessage = buddyMessageModel.LastMessage;
            itemBuddy.UserId = buddyInfo.UserId;
            itemBuddy.UpdateOnline(isOnline);
            itemBuddy.NickNameText.text = buddyInfo.NickName;
            itemBuddy.AvatarImage.sprite = ManageObjectFacade.SpritePool.GetAvatarSpriteById(buddyInfo.AvatarId);
            itemBuddy.UpdateUnreadCount(buddyMessageModel.UnreadCount);
            itemBuddy.UpdateLastMessage(lastMessage, isOnline);
            itemBuddy.UpdateLastMessageStatus(lastMessage, buddyMessageModel.LastReadChatSeq, isOnline);
        }

        /// <summary>
        /// Nulling the field after disposal makes repeated calls harmless.
        /// </summary>
        void Disposeable()
        {
            if (_disposable != null)
            {
                _disposable.Dispose();
                _disposable = null;
            }
        }

        public override void Show(params object[] data)
        {
            base.Show(data);
            // Old subscriptions are dropped before new ones are made, so repeated Show calls do
            // not stack handlers.
            Disposeable();
            _disposable = new CompositeDisposable();

            _lobbyViewModel.HoldSlide.ObserveEveryValueChanged(v => v.Value)
                .Subscribe((slide) =>
                {
                    // While the slide is held horizontally, vertical scrolling is turned off.
                    BuddyListView.NormalScrollRect.vertical = !slide.Equals(SlideDirection.Horizon);
                })
                .AddTo(_disposable);

            ManageObjectFacade.BuddyManager.UpdateBuddyInformation.Where(buddyInfo => buddyInfo != null).Subscribe(
                buddyInfo =>
                {
                    // Only the row whose UserId matches is redrawn; if none matches, nothing
                    // changes.
                    for (int index = 0; index < BuddyListView.NormalListView.AutoCreateCount; ++index)
                    {
                        var item = BuddyListView.NormalListView.GetContext<UIItemBuddy>(index);
                        if (item != null && buddyInfo.UserId.Equals(item.UserId))
                        {
                            UpdateItemBuddy(item, buddyInfo);
                            break;
                        }
                    }
                }).AddTo(_disposable);

            ManageObjectFacade.BuddyManager.InvitedBuddyList.ObserveEveryValueChanged(v => v.Value).Subscribe(
                lsit => { BuddyListView.UpdateWaitingCount(lsit == null ? 0 : lsit.Length); }).AddTo(_disposable);

            ManageObjectFacade.BuddyManager.SubscribedBuddyList.ObserveEveryValueChanged(v => v.Value)
                .Where(lsit => lsit != null).Subscribe((buddyList =>
                {
                    int count = buddyList == null ? 0 : buddyList.Length;
                    ScrollPlayers = buddyList;
                    BuddyListView.NormalListView.SetCount(count);
                    BuddyListView.NormalNothingText.gameObject.SetActive(count == 0);

                    // 데이터가 없을때 문구 출력
                    if(count == 0)
                    {
                        BuddyListView.NormalNothingText.text = StringTableHelper.FromStringTable("FriendList_EmptyData");
                    }
                       

                    // Shows the count over the maximum, for example 12/50.
                    BuddyListView.BuddyCountText.text = String.Format("{0}/{1}", count,
                        ManageObjectFacade.BuddyManager.MaxBuddyCount);
                })).AddTo(_disposable);
        }

        void OnDestroy()
        {
            Disposeable();
        }

        public override void Hide()
        {
            base.Hide();
            Disposeable();
        }
    }
}
