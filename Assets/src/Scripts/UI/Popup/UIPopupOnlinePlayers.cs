/*
 * Lists players found by a nickname search in a grid of four profiles per row, and opens a profile
 * popup when one is clicked. A search starts from the text field and goes out through
 * SocketClientProtocolSender. Results come back through BuddyManager.SearchBuddyList, whose change
 * handler sorts them into _searchPlayers and sizes the reuse component, which then calls
 * UpdateSearchPlayerItem for each visible row. Clicks are caught on the whole popup and resolved
 * to a profile item under the pointer. Hide clears the search by invoking the cancel button, so
 * the next Show starts with an empty list.
 */
using Assets.Scripts.ManageObject;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.Services;
using Assets.Scripts.UI.Item;
using Assets.Scripts.UI.Popup.Buddy;
using Assets.Scripts.UI.Popup.Lobby;
using Assets.Scripts.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using Norsatix.Services.Protocol.Account;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;

using BaseBuddyStatus = Weltador.Common.BuddyStatus;


namespace Assets.Scripts.UI.Popup
{
    public class UIPopupOnlinePlayers : LobbySub
    {
        /// <summary>
        /// Compares nicknames ordinally and case-insensitively, so "abc" and "ABC" are equal and
        /// the result does not depend on culture.
        /// </summary>
        private class NickNameCompare : IComparer<string>
        {
            public int Compare(string nickName1, string nickName2)
            {
                return string.Compare(nickName1, nickName2, StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Profiles per row of the reuse component. Both the row count and the per-row indexes are
        /// derived from it.
        /// </summary>
        const int ColumnCount = 4;

        private OnlinePlayersView _onlinePlayersView;

        // Lobby Player
        private Norsatix.Services.Protocol.LobbyPlayer[] _lobbyPlayers;

        // 搜尋出來的 Player
        private BuddyInformation[] _searchPlayers;

        // 搜尋玩家用
        private IDisposable _searchBuddyDisposable;

        public Transform _hideCheckTransform = null;

        private IDisposable _autoRefreshDisposable;

        #region unity monobehaviour
        public override void Initialize()
        {
            base.Initialize();

            SetHideCheckTransform(_hideCheckTransform);

            _onlinePlayersView = GetComponentInChildren<OnlinePlayersView>();

            // bind button back
            _onlinePlayersView.BackButton.onClick.AsObservable().Subscribe(_ => Hide()).AddTo(gameObject);
            _onlinePlayersView.SearchInput.onValueChanged.AsObservable().Subscribe(ChangeSearchInput).AddTo(gameObject);
            _onlinePlayersView.SearchInput.OnDone.AsObservable().Subscribe(_ => SearchPlayer()).AddTo(gameObject);
            _onlinePlayersView.SearchButton.onClick.AsObservable().Subscribe(_ => SearchPlayer()).AddTo(gameObject);
            _onlinePlayersView.SearchCancelButton.onClick.AsObservable().Subscribe(_ => CancelSearch()).AddTo(gameObject);

            _onlinePlayersView.SearchPlayerReuseComponent.UpdateItem = UpdateSearchPlayerItem;

            this.OnPointerClickAsObservable()
                .Subscribe(eventData =>
                {
                    // Uses the first hovered object that carries a UIItemPlayerProfile, so a click
                    // on a child of a profile item still finds the item.
                    GameObject go = eventData.hovered.Find(o => o.GetComponent<UIItemPlayerProfile>());
                    if (go == null)
                    {
                        return;
                    }
                    UIItemPlayerProfile profile = go.GetComponent<UIItemPlayerProfile>();

                    // 點選到大廳裡的自己則開啟個人檔案
                    if (profile.UserId.Equals(ManageObjectFacade.HeroModel.UserId))
                    {
                        ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.Profile);
                        return;
                    }

                    // 查看玩家基本資料
                    BuddyInformation buddyInfo = ManageObjectFacade.BuddyManager.GetBuddyInformation(profile.UserId);

                    // buddyInfo 等於 null，代表此人不在自己的好友名單，嘗試從搜尋出來的名單裡進行尋找。
                    if (buddyInfo == null && _searchPlayers != null)
                    {
                        // Players who aren't buddies are looked up in the latest search results.
                        // The found entry is set to BuddyStatus None before it is passed on, and
                        // that changes the entry held in _searchPlayers itself.
                        buddyInfo = _searchPlayers.FirstOrDefault(player => player.UserId.Equals(profile.UserId));

                        if (buddyInfo == null)
                        {
                            return;
                        }
                        BaseBuddyStatus unBuddyType = BaseBuddyStatus.None;
                        buddyInfo.BuddyStatus = unBuddyType;

                    }

                    // Reached when neither lookup found the user, or when no search has returned
                    // yet.
                    if (buddyInfo == null)
                    {
                        return;
                    }

                    ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.OtherProfile, buddyInfo);
                })
                .AddTo(gameObject);

            // on searching finish
            ManageObjectFacade.BuddyManager.SearchBuddyList
                .ObserveEveryValueChanged(v => v.Value).Skip(1).Subscribe(list =>
                {
                    // ObserveEveryValueChanged first emits the starting value, and Skip(1) drops
                    // it, so only results that arrive after Initialize update the list. The list
                    // is made visible even when there are zero results.
                    _onlinePlayersView.SearchPlayerReuseComponent.gameObject.SetActive(true);

                    int playerCount = list == null ? 0 : list.Length;
                    if (playerCount > 0)
                    {
                        // Online players come first, with the local user counted as online, and
                        // then players are ordered by nickname.
                        _searchPlayers = list.OrderBy(buddy => BuddyOnlineSort(buddy)).ThenBy(buddy => buddy.NickName, new NickNameCompare()).ToArray();
                        // Rows needed for the results: 9 players gives ceil(9 / 4.0) = 3 rows, and
                        // the last row holds one player.
                        int columnCount = (int)Math.Ceiling(playerCount / (float)ColumnCount);
                        _onlinePlayersView.SearchPlayerReuseComponent.SetCount(columnCount);

                        _onlinePlayersView.SearchCancelButton.gameObject.SetActive(true);
                        _onlinePlayersView.NothingText.gameObject.SetActive(false);
                    }
                    else
                    {
                        // With no results the grid is emptied and the not-found text is shown; the
                        // cancel button keeps its current state.
                        _onlinePlayersView.SearchPlayerReuseComponent.SetCount(0);

                        _onlinePlayersView.NothingText.gameObject.SetActive(true);
                        _onlinePlayersView.NothingText.text = StringTableHelper.FromStringTable("FindPlayerNotFound");
                    }
                }).AddTo(gameObject);
        }

        // 清除好友搜尋
        void CancelSearch()
        {
            // Searching with empty text takes the empty branch of SearchBuddyList, which hides and
            // empties the result list.
            _onlinePlayersView.SearchInput.text = string.Empty;
            SearchPlayer();
        }

        void ChangeSearchInput(string str)
        {
            _onlinePlayersView.SearchCancelButton.gameObject.SetActive(!string.IsNullOrEmpty(str));
        }

        void SearchPlayer()
        {
            SearchBuddyList(_onlinePlayersView.SearchInput.text);
        }

        // 進行搜尋
        void SearchBuddyList(string keyword)
        {
            // An empty keyword sends nothing and clears the results.
            if (string.IsNullOrEmpty(keyword))
            {
                _onlinePlayersView.SearchCancelButton.gameObject.SetActive(false);
                _onlinePlayersView.SearchPlayerReuseComponent.gameObject.SetActive(false);
                _onlinePlayersView.SearchPlayerReuseComponent.SetCount(0);
            }
            // 至少需要兩個字
            else if (keyword.Length >= 2)
            {
                // This only sends the request. Results arrive later through the SearchBuddyList
                // subscription set in Initialize.
                SocketClientProtocolSender.Instance.SearchBuddy(keyword);
            }
            else
            {
                // A single character shows a modal alert with 2 as its message argument and sends
                // nothing.
                SystemAlert.SetMessage("AlertLabel", "InputTextRawCount", new object[] { 2 }, ButtonType.Ok)
                .SetDialog(DialogType.Modal);
            }
        }

        int BuddyOnlineSort(BuddyInformation buddy)
        {
            return IsBuddyOnline(buddy) ? 0 : 1;
        }

        bool IsBuddyOnline(BuddyInformation buddy)
        {
            // The local user counts as online even if the entry's IsOnline is false.
            return ManageObjectFacade.HeroModel.UserId.Equals(buddy.UserId) || buddy.IsOnline;
        }

        public override void Show(params object[] data)
        {
            base.Show(data);

            // Each Show resets the field and shows the default empty-zone text. Results from an
            // earlier opening were already cleared by Hide.
            _onlinePlayersView.SearchInput.text = string.Empty;
            _onlinePlayersView.SearchCancelButton.gameObject.SetActive(false);

            _onlinePlayersView.NothingText.gameObject.SetActive(true);
            _onlinePlayersView.NothingText.text = StringTableHelper.FromStringTable("OnlinePlayerZoneDefaultText");
        }

        public override void Hide()
        {
            base.Hide();

            // Invoking the cancel button's click runs CancelSearch, which clears the field and
            // hides the result list.
            _onlinePlayersView.SearchCancelButton.onClick.Invoke();
        }

        #endregion

        /// <summary>
        /// 更新玩家搜尋的資訊
        /// </summary>
        public void UpdateSearchPlayerItem(int index, GameObject go)
        {
            // Converts the row index to the first player index; for example, row 2 starts at
            // player 8. Slots past the end of _searchPlayers are hidden, so with 9 players row 2
            // shows one profile and hides three.
            int baseIndex = ColumnCount * index;

            UIItemPlayerProfilesColumn itemOfPlayerColumn = go.GetComponent<UIItemPlayerProfilesColumn>();
            for (int innerIndex = 0; innerIndex < ColumnCount; innerIndex++)
            {
                UIItemPlayerProfile profile = itemOfPlayerColumn.PlayerProfiles[innerIndex];

                int playerIndex = baseIndex + innerIndex;
                // 如果超過最大人數 不顯示
                if (playerIndex >= _searchPlayers.Length)
                {
                    profile.gameObject.SetActive(false);
                    continue;
                }

                profile.gameObject.SetActive(true);

                BuddyInformation buddy = _searchPlayers[playerIndex];
                profile.UpdateOnline(IsBuddyOnline(buddy));
                // The UserId stored on the item lets the pointer-click handler find this player
                // again.
                profile.UserId = buddy.UserId;
                profile.NickNameText.text = buddy.NickName;
                profile.AvatarImage.sprite = ManageObjectFacade.SpritePool.GetAvatarSpriteById(buddy.AvatarId);
            }
        }
    }
}
