/*
 * Switches the friend lobby among four sub zones while the friend list zone stays on screen.
 * Selecting a chat buddy or pressing the add-friend or online-player buttons routes through
 * ChangeSubZone. ChangeSubZone hides every other mapped zone and shows the chosen one, forwarding
 * any data. If the buddy currently being chatted with is removed while the chat zone is visible,
 * the view returns to the default zone on the next frame. All subscriptions are bound to the
 * GameObject's lifetime.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.ManageObject;
using Assets.Scripts.UI.Popup.Lobby.SubLobby;
using UniRx;
using UnityEngine;

namespace Assets.Scripts.UI.Popup.Lobby
{
    public class SubMainFriend : PcLobbyBase
    {
        /// <summary>
        /// FriendListZone is not in this map, so ChangeSubZone never hides it.
        /// </summary>
        private Dictionary<SubMainFriendZone, PcLobbyBase> _subZone;

        public OnlinePlayersZone OnlinePlayersZone;
        public FriendListZone FriendListZone;
        public ChattingZone ChattingZone;
        public FriendsRequestZone FriendsRequestZone;
        public DefaultZone DefaultZone;

        public override void Initialize()
        {
            base.Initialize();

            _subZone = new Dictionary<SubMainFriendZone, PcLobbyBase>
            {
                { SubMainFriendZone.Chatting, ChattingZone },
                { SubMainFriendZone.AcceptList, FriendsRequestZone },
                { SubMainFriendZone.Default, DefaultZone },
                { SubMainFriendZone.OnlinePlayer, OnlinePlayersZone },
            };

            // 버디 데이터가 디폴트 또는 선택되었을 경우.
            FriendListZone
                .SelectChattingBuddyProperty
                .Subscribe(buddyInfo =>
                {
                    // A null value means no buddy is selected, so clearing the selection does not
                    // switch zones.
                    if (buddyInfo == null) return;
                    ChangeSubZone(SubMainFriendZone.Chatting, buddyInfo);
                })
                .AddTo(gameObject);

            // 버디 요청 창 열기.
            FriendListZone.AddFriendButton
                .onClick
                .AsObservable()
                .Subscribe(_ => ChangeSubZone(SubMainFriendZone.AcceptList))
                .AddTo(gameObject);

            // 온라인 플레이어 창 열기.
            FriendListZone.OnlinePlayerButton
                .onClick
                .AsObservable()
                .Subscribe(_ => ChangeSubZone(SubMainFriendZone.OnlinePlayer))
                .AddTo(gameObject);

            // 채팅하던 버디 제거 시 처리.
            ManageObjectFacade
                .BuddyManager
                .BuddyList
                .ObserveRemove()
                .Where(_ => ChattingZone.gameObject.activeInHierarchy && ChattingZone.gameObject.activeSelf)
                .Subscribe(buddyInformation =>
                {
                    // With no chat buddy selected there is nothing to compare the removed entry
                    // against.
                    if (FriendListZone.SelectChattingBuddyProperty.Value == null) return;

                    // 채팅하던 버디 제거 시 메인화면으로 이동.
                    if (buddyInformation.Value.UserId.Equals(FriendListZone.SelectChattingBuddyProperty.Value.UserId))
                    {
                        // The switch to the default zone is deferred to the next Update frame
                        // instead of running inside the removal notification.
                        Observable.NextFrame(FrameCountType.Update)
                            .Subscribe(_ =>
                            {
                                ChangeSubZone(SubMainFriendZone.Default);
                            })
                            .AddTo(gameObject);
                    }
                })
                .AddTo(gameObject);
        }
        
        /// <summary>
        /// All four enum values are mapped, so the dictionary lookup finds a zone for any member of
        /// SubMainFriendZone.
        /// </summary>
        private void ChangeSubZone(SubMainFriendZone zoneType, params object[] data)
        {
            // 바꾸려는 서브 존 제외시키기
            var zone = _subZone[zoneType];
            // Zones are matched by Equals against the chosen instance, so only that one zone stays
            // visible.
            var otherZones = _subZone.Values.Where(subZone => !subZone.Equals(zone));
            
            // 다른 서브존 모두 꺼주기
            foreach (var otherZone in otherZones)
            {
                otherZone.Hide();
            }

            zone.Show(data);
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
            // The friend list receives the same data that was passed to this panel.
            FriendListZone.Show(data);

            // Every Show resets the panel to the default zone, which hides any chat or request
            // zone left open earlier.
            ChangeSubZone(SubMainFriendZone.Default);
        }

        public override void Hide()
        {
            base.Hide();
            DefaultZone.Hide();
            OnlinePlayersZone.Hide();
            FriendsRequestZone.Hide();
            FriendListZone.Hide();
        }

        /// <summary>
        /// Keys for the sub zone map. Each value selects one zone shown by ChangeSubZone.
        /// </summary>
        public enum SubMainFriendZone
        {
            Default,
            OnlinePlayer,
            AcceptList,
            Chatting,
        }
    }
}
