/*
 * Each Show subscribes to successful GetLeaderBoardResponse messages and requests the board; every
 * reply replaces _users and redraws. The top items take ranks 0 up to TopRank.Length - 1, the
 * reusable list takes the rest with its row index offset by the number of top items, and SetItem
 * fills both from the same array. A click anywhere on the popup is resolved to the hovered rank
 * item.
 */
using System;
using System.Linq;
using Assets.Scripts.ManageObject;
using Assets.Scripts.Services;
using Assets.Scripts.UI.Item;
using Assets.Scripts.UI.Popup.PopupView;
using Assets.Scripts.Util;
using Norsatix.Services.Protocol.Account;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using Weltador.Common;

namespace Assets.Scripts.UI.Popup
{
    /// <summary>
    /// The chip leaderboard: the first three on the top items, the rest in the scrolling list.
    /// Tapping a player opens that player's profile.
    /// </summary>
    public class UIPopupRank : LobbySub
    {
        [SerializeField] private Transform _hideCheckTransform;
        [SerializeField] private RankView _rankView;

        /// <summary>
        /// Starts empty so list callbacks that run before the first reply find no user.
        /// </summary>
        private LeaderBoardUser[] _users = new LeaderBoardUser[0];

        public override void Initialize()
        {
            base.Initialize();
            SetHideCheckTransform(_hideCheckTransform);

            _rankView.ButtonClose.OnClickAsObservable().Subscribe(_ => Hide()).AddTo(gameObject);
            // With three top items, list row 0 gets rankIndex 3 and shows rank 4.
            _rankView.RankListReuseComponent.UpdateItem = (index, go) => SetItem(go.GetComponent<UIItemRank>(), index + _rankView.TopRank.Length);

            this.OnPointerClickAsObservable().Subscribe(eventData =>
            {
                // Takes the first hovered object with a UIItemRank; an item whose user was cleared
                // opens nothing.
                var found = eventData.hovered.Find(o => o.GetComponent<UIItemRank>() != null);
                var user = found == null ? null : found.GetComponent<UIItemRank>().LeaderBoardUser;
                if (user != null)
                {
                    // The buddy manager's information is preferred, falling back to one built from
                    // the leaderboard entry.
                    ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.OtherProfile, ManageObjectFacade.BuddyManager.GetBuddyInformation(user.UserId) ?? user.GetBuddyInformation());
                }
            }).AddTo(gameObject);
        }

        public override void Show(params object[] data)
        {
            base.Show(data);
            // Subscribed before the request is sent so a quick reply is not missed; failed replies
            // are ignored and the previous board stays.
            MessageBroker.Default.Receive<GetLeaderBoardResponse>()
                .Where(response => response.Result == ResultCode.Success)
                .Subscribe(UpdateLeaderBoard)
                .AddTo(CancelerObject);
            SocketClientProtocolSender.Instance.GetLeaderBoard();
        }

        private void UpdateLeaderBoard(GetLeaderBoardResponse response)
        {
            // A null list counts as empty.
            _users = response.LeaderBoardUsers == null ? new LeaderBoardUser[0] : response.LeaderBoardUsers.ToArray();
            for (var i = 0; i < _rankView.TopRank.Length; i++)
            {
                // Top items beyond the number of users are hidden, and SetItem clears their user
                // so they cannot open a profile.
                _rankView.TopRank[i].gameObject.SetActive(i < _users.Length);
                SetItem(_rankView.TopRank[i], i);
            }

            // Ten users with three top items give seven list rows; fewer users than top items give
            // 0, not a negative count.
            _rankView.RankListReuseComponent.SetCount(Math.Max(0, _users.Length - _rankView.TopRank.Length));
        }

        /// <summary>
        /// rankIndex 0 is first place; PC rows alternate their backgrounds from there.
        /// </summary>
        private void SetItem(UIItemRank item, int rankIndex)
        {
            // Clearing the user matters because items are reused; the texts of a cleared item keep
            // their old values.
            item.LeaderBoardUser = rankIndex < _users.Length ? _users[rankIndex] : null;
            if (item.LeaderBoardUser == null)
            {
                return;
            }

            item.RankText.text = (rankIndex + 1).ToString();
            item.NickNameText.text = item.LeaderBoardUser.NickName;
            item.BalanceText.text = StringTableHelper.CurrencyFormatString(item.LeaderBoardUser.Balance, CurrencyFormat.Contraction);
            item.AvatarImage.sprite = ManageObjectFacade.SpritePool.GetAvatarSpriteById(item.LeaderBoardUser.AvatarId);
            if (item.OddBackgroundImage != null && item.EvenBackgroundImage != null)
            {
                // First place (rankIndex 0) shows the odd background, second the even one,
                // matching the 1-based rank shown.
                item.OddBackgroundImage.gameObject.SetActive(rankIndex % 2 == 0);
                item.EvenBackgroundImage.gameObject.SetActive(rankIndex % 2 == 1);
            }
        }
    }
}
