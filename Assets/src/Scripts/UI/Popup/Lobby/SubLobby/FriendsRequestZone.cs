/*
 * Lists incoming buddy requests in a recycling scroll view, with accept and decline buttons on
 * each row; clicking a row opens the requester's profile. Initialize binds the button handlers to
 * each pooled row once, when the pool is first created. Each handler reads the row's UserId at
 * click time, so a recycled row acts on whichever request it currently shows. Show subscribes to
 * the invited list to size the scroll, and each row is filled straight from
 * BuddyManager.InvitedBuddyList by index.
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
using Assets.Scripts.Services;
using Assets.Scripts.PrefabsSource;

namespace Assets.Scripts.UI.Popup.Lobby.SubLobby
{
    public class FriendsRequestZone : PcLobbyBase
    {
        private CompositeDisposable _disposable;

        public Util.Display.ReuseComponent RequestFriendList;
        public TextExtension NothingText;

        public UniRx.ReactiveProperty<BuddyInformation> SelectChattingBuddyProperty = new UniRx.ReactiveProperty<BuddyInformation>();

        public BuddyInformation[] ScrollPlayers { get; set; }

        public override void Initialize()
        {
            base.Initialize();
            RequestFriendList.UpdateItem = WaitingBuddyUpdateItem;
            // Take(1) binds the handlers only on the first true emission, so each pooled row gets
            // one accept and one decline handler.
            RequestFriendList.IsCreated.Where(b => b).Take(1).Subscribe(isCreated => {
                for (int i = 0; i < RequestFriendList.AutoCreateCount; i++)
                {
                    var context = RequestFriendList.GetContext<UIItemWaitingBuddy>(i);
                    // A Guid.Empty UserId marks a row that has not been filled, so clicks on it
                    // send nothing.
                    context.AcceptButton.onClick.AsObservable().Where(_ => !context.UserId.Equals(Guid.Empty)).Subscribe(_ =>
                    {
                        // The buddy limit is checked before sending. At the limit a modal alert is
                        // shown and no accept request goes out.
                        if (!ManageObjectFacade.BuddyManager.IsCanAddBuddy())
                        {
                            SystemAlert.SetMessage("AlertLabel", StringTableHelper.FromStringTable("ErrorMaximumNumberOfFriends"), ButtonType.Ok).SetDialog(DialogType.Modal, gameObject);
                            return;
                        }

                        SocketClientProtocolSender.Instance.AcceptAddBuddy(context.UserId);
                    }).AddTo(gameObject);

                    context.DeclineButton.onClick.AsObservable().Where(_ => !context.UserId.Equals(Guid.Empty)).Subscribe(_ =>
                    {
                        SocketClientProtocolSender.Instance.DeclineAddBuddy(context.UserId);
                        PeriodMessage.SetMessage("Buddy Declined");
                    }).AddTo(gameObject);
                }
            }).AddTo(gameObject);
            this.OnPointerClickAsObservable().Subscribe(eventData =>
            {
                // The handler finds the request row among the objects under the pointer and opens
                // that user's profile popup.
                var foundTarget = eventData.hovered.Find(o => o.GetComponent<UIItemWaitingBuddy>() != null);
                if (foundTarget == null)
                    return;

                var buddyItem = foundTarget.GetComponent<UIItemWaitingBuddy>();
                var buddyInfo = ManageObjectFacade.BuddyManager.GetBuddyInformation(buddyItem.UserId);
                ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.OtherProfile, buddyInfo);
            }).AddTo(this.gameObject);
        }

        public override void Show(params object[] data)
        {
            base.Show(data);
            Disposeable();
            _disposable = new CompositeDisposable();

            // A null list counts as zero. The length also bounds the indexes
            // WaitingBuddyUpdateItem receives.
            ManageObjectFacade.BuddyManager.InvitedBuddyList.ObserveEveryValueChanged(v => v.Value).Subscribe(lsit => {
                var len = lsit == null ? 0 : lsit.Length;
                RequestFriendList.SetCount(len);
                NothingText.gameObject.SetActive(len == 0);
            }).AddTo(CancelerObject);
        }


        private void WaitingBuddyUpdateItem(int index, GameObject go)
        {
            UIItemWaitingBuddy buddyItem = go.GetComponent<UIItemWaitingBuddy>();
            // Reads the manager's current array directly, so the index must be within the length
            // last passed to SetCount.
            var buddyInfo = ManageObjectFacade.BuddyManager.InvitedBuddyList.Value[index];
            buddyItem.UserId = buddyInfo.UserId;
            buddyItem.UpdateOnline(buddyInfo.IsOnline);
            buddyItem.NickNameText.text = buddyInfo.NickName;
            buddyItem.AvatarImage.sprite = ManageObjectFacade.SpritePool.GetAvatarSpriteById(buddyInfo.AvatarId);
        }

        private void Disposeable()
        {
            if (_disposable != null)
            {
                _disposable.Dispose();
                _disposable = null;
            }
        }

        public override void Hide()
        {
            base.Hide();
            Disposeable();
            // Emptying the scroll on hide keeps old request rows from showing when the zone next
            // appears.
            RequestFriendList.SetCount(0);
        }

        private void OnDestroy()
        {
            Disposeable();
        }
    }
}
