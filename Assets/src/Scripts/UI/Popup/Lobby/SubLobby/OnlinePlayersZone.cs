/*
 * A lobby panel that lets the player search for other players by keyword and shows the results as
 * a grid of profile cards, four per row. Initialize wires the input field and the search and
 * cancel buttons to SearchPlayer or CancelSearch. It also watches the buddy manager's
 * SearchBuddyList, so each new result is sorted into _searchPlayers and the reuse component is
 * sized to the row count. UpdateSearchPlayerItem fills each row from _searchPlayers, and one click
 * handler on the panel opens either the player's own profile or another player's. Show resets the
 * panel to its default message, and Hide clears the search through the cancel button.
 */
namespace Assets.Scripts.UI.Popup.Lobby.SubLobby
{
    using Assets.Scripts.ManageObject;
    using Assets.Scripts.PrefabsSource;
    using Assets.Scripts.Services;
    using Assets.Scripts.UI;
    using Assets.Scripts.UI.Item;
    using Assets.Scripts.Util;
    using Assets.Scripts.Util.Display;
    using Norsatix.Services.Protocol.Account;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UniRx;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    public class OnlinePlayersZone : PcLobbyBase
    {
        /// <summary>
        /// Cards per row: the row count and each row's first index are derived from it, and each
        /// row prefab is read with this many PlayerProfiles entries.
        /// </summary>
        private const int ColumnCount = 4;
        public GameObject DefaultObject;
        public TextExtension NothingText;
        public Button SearchButton;
        public Button SearchCancelButton;
        public InputFieldExtension SearchInput;
        public ReuseComponent SearchPlayerReuseComponent;
        /// <summary>
        /// Last non-empty search result, sorted online-first and then by nickname; null until the
        /// first such result arrives. Rows read from it by index, and the click handler looks here
        /// for players who are not buddies.
        /// </summary>
        private BuddyInformation[] _searchPlayers;

        private void CancelSearch()
        {
            // Clearing the text before SearchPlayer sends SearchBuddyList down its empty-keyword
            // branch, which hides the cancel button and empties the grid without sending a
            // request.
            this.SearchInput.text = string.Empty;
            this.SearchPlayer();
        }

        private void ChangeSearchInput(string str)
        {
            this.SearchCancelButton.gameObject.SetActive(string.IsNullOrEmpty(str) == false);
        }

        /// <summary>
        /// Sort key: 0 for online and 1 for offline, so ascending order puts online players first.
        /// </summary>
        private int BuddyOnlineSort(BuddyInformation buddy) => 
            !this.IsBuddyOnline(buddy) ? 1 : 0;

        /// <summary>
        /// The local player always counts as online, whatever its IsOnline flag says.
        /// </summary>
        private bool IsBuddyOnline(BuddyInformation buddy) => 
            (ManageObjectFacade.HeroModel.UserId.Equals(buddy.UserId) || buddy.IsOnline);

        public override void InactiveLobby()
        {
            base.InactiveLobby();
            this.SearchPlayerReuseComponent.SetCount(0);
            this.DefaultObject.SetActive(false);
        }

        public override void Initialize()
        {
            base.Initialize();
            // AddTo ties each subscription to this GameObject, so the subscriptions are disposed
            // when it is destroyed.
            this.SearchInput.OnValueChanged.AsObservable<string>().Subscribe<string>(new Action<string>(this.ChangeSearchInput)).AddTo(base.gameObject);
            this.SearchInput.OnDone.AsObservable<string>().Subscribe<string>(delegate (string _) {
                this.SearchPlayer();
            }).AddTo(base.gameObject);
            this.SearchButton.onClick.AsObservable().Subscribe<Unit>(delegate (Unit _) {
                this.SearchPlayer();
            }).AddTo(base.gameObject);
            this.SearchCancelButton.onClick.AsObservable().Subscribe<Unit>(delegate (Unit _) {
                this.CancelSearch();
            }).AddTo(base.gameObject);
            this.SearchPlayerReuseComponent.UpdateItem = new UpdateItem(this.UpdateSearchPlayerItem);
            // Clicks are handled once for the whole panel: the first hovered object carrying a
            // UIItemPlayerProfile is taken, and clicks on anything else are ignored.
            this.OnPointerClickAsObservable().Subscribe<PointerEventData>(delegate (PointerEventData eventData) {
                GameObject go = eventData.hovered.Find(o => o.GetComponent<UIItemPlayerProfile>());
                if (go == null)
                {
                    return;
                }
                UIItemPlayerProfile playerProfile = go.GetComponent<UIItemPlayerProfile>();
                if (playerProfile.UserId.Equals(ManageObjectFacade.HeroModel.UserId))
                {
                    ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.Profile, new object[0]);
                }
                else
                {
                    BuddyInformation buddyInformation = ManageObjectFacade.BuddyManager.GetBuddyInformation(playerProfile.UserId);
                    // A player missing from the buddy list is looked up in the last search result;
                    // that entry's BuddyStatus is set to None in place before its profile opens.
                    if (buddyInformation == null && _searchPlayers != null)
                    {
                        buddyInformation = _searchPlayers.FirstOrDefault(player => player.UserId.Equals(playerProfile.UserId));
                        if (buddyInformation == null)
                        {
                            return;
                        }
                        buddyInformation.BuddyStatus = Weltador.Common.BuddyStatus.None;
                    }
                    if (buddyInformation == null)
                    {
                        return;
                    }
                    ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.OtherProfile, buddyInformation);
                }
            }).AddTo(base.gameObject);
            // The value is polled every Update frame, and Skip(1) drops the value present at
            // subscription, so only later results redraw the grid.
            ManageObjectFacade.BuddyManager.SearchBuddyList.ObserveEveryValueChanged((v => v.Value), FrameCountType.Update).Skip(1).Subscribe<BuddyInformation[]>(delegate (BuddyInformation[] list) {
                this.SearchPlayerReuseComponent.gameObject.SetActive(true);
                // A null list counts as empty and shows the not-found text, while _searchPlayers
                // keeps the previous result.
                int length = (list == null) ? 0 : list.Length;
                if (length > 0)
                {
                    this._searchPlayers =
                        Enumerable.ToArray((from buddy in list 
                                                orderby BuddyOnlineSort(buddy) 
                                                    select buddy).ThenBy(buddy => buddy.NickName, new NickNameCompare()));
                    // Rows round up: 9 players / 4 = 2.25, giving 3 rows, with one card shown in
                    // the last row.
                    int count = (int) Math.Ceiling((double) (((float) length) / ColumnCount));
                    this.SearchPlayerReuseComponent.SetCount(count);
                    this.SearchCancelButton.gameObject.SetActive(true);
                    this.DefaultObject.SetActive(false);
                }
                else
                {
                    this.SearchPlayerReuseComponent.SetCount(0);
                    this.DefaultObject.SetActive(true);
                    this.NothingText.text = StringTableHelper.FromStringTable("FindPlayerNotFound");
                }
            }).AddTo(base.gameObject);
        }

        public override void Show(params object[] data)
        {
            base.Show(data);
            this.SearchInput.text = string.Empty;
            this.SearchCancelButton.gameObject.SetActive(false);
            this.DefaultObject.SetActive(true);
            this.NothingText.text = StringTableHelper.FromStringTable("OnlinePlayerZoneDefaultText");
        }

        private void SearchBuddyList(string keyword)
        {
            if (string.IsNullOrEmpty(keyword))
            {
                this.SearchCancelButton.gameObject.SetActive(false);
                this.SearchPlayerReuseComponent.gameObject.SetActive(false);
                this.SearchPlayerReuseComponent.SetCount(0);
            }
            else if (keyword.Length >= 2)
            {
                // Keywords of two or more characters go to the server; the answer arrives later
                // through the SearchBuddyList subscription made in Initialize.
                SocketClientProtocolSender.Instance.SearchBuddy(keyword);
            }
            else
            {
                // A one-character keyword shows a modal alert, with 2 as its format argument, and
                // no request is sent.
                PrefabsSource.SystemAlert.SetMessage("AlertLabel", "InputTextRawCount", new object[] { 2 }, ButtonType.Ok).SetDialog(DialogType.Modal);
            }
        }

        private void SearchPlayer()
        {
            this.SearchBuddyList(this.SearchInput.text);
        }

        /// <summary>
        /// Row index covers players 4*index to 4*index+3, so row 2 covers 8 to 11. Cards past the
        /// end of _searchPlayers are hidden, which fills the last, partial row.
        /// </summary>
        public void UpdateSearchPlayerItem(int index, GameObject go)
        {
            int firstIndex = ColumnCount * index;
            UIItemPlayerProfilesColumn defineComponent = go.GetComponent<UIItemPlayerProfilesColumn>();
            for (int i = 0; i < ColumnCount; i++)
            {
                UIItemPlayerProfile profile = defineComponent.PlayerProfiles[i];
                int playerIndex = firstIndex + i;
                if (playerIndex >= _searchPlayers.Length)
                {
                    profile.gameObject.SetActive(false);
                }
                else
                {
                    profile.gameObject.SetActive(true);

                    var info = _searchPlayers[playerIndex];
                    profile.UpdateOnline(IsBuddyOnline(info));
                    profile.UserId = info.UserId;
                    profile.NickNameText.text = info.NickName;
                    profile.AvatarImage.sprite = ManageObjectFacade.SpritePool.GetAvatarSpriteById(info.AvatarId);
                }
            }
        }

        public override void ActiveLobby()
        {
            base.ActiveLobby();
        }

        public override void Hide()
        {
            base.Hide();
            // Invoking the cancel button's click runs CancelSearch through the subscription made
            // in Initialize, clearing the input and the results.
            this.SearchCancelButton.onClick.Invoke();
        }

        private class NickNameCompare : IComparer<string>
        {
            /// <summary>
            /// Case-insensitive ordinal comparison, used as the secondary sort key after online
            /// status.
            /// </summary>
            public int Compare(string nickName1, string nickName2) =>
                string.Compare(nickName1, nickName2, StringComparison.OrdinalIgnoreCase);
        }
    }
}
