/*
 * Shows the lobby's private tables in a scrolling list and lets the user create a table, search by
 * keyword, pull to refresh, page in more tables and tap a row to open its details. Initialize
 * wires the controls once, with subscriptions tied to the game object, while Show builds the
 * subscriptions that last only while the panel is visible and Hide or OnDestroy disposes them.
 * _searchMode picks the data source: the manager's paged PrivateTables or its SearchedTables.
 * Either source replaces ScrollTableList, which the list view reads back through
 * PrivateUpdateItem. Cover images come from the sprite pool or from a URL, and _waitCoverLoad
 * records which URL each row is currently waiting for.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Common;
using Assets.Scripts.GameDataModels.PrivateTable;
using Assets.Scripts.ManageObject;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.Services;
using Assets.Scripts.UI.Item;
using Assets.Scripts.UI.Popup.PrivateTable;
using Assets.Scripts.Util;
using Assets.Scripts.Util.Display;
using Weltador.Common;
using SA.Common.Models;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Scripts.UI.Popup.Lobby
{
    public class LobbyPrivateList : LobbyBase
    {
        public PrivateListView PrivateListView;

        /// <summary>
        /// Holds the subscriptions made in Show. It is rebuilt on each Show and disposed by
        /// Disposeable on Hide or OnDestroy.
        /// </summary>
        private CompositeDisposable _disposable;
        /// <summary>
        /// Subscription to the normal paged list while not searching. It is also added to
        /// _disposable, so disposing either one ends it.
        /// </summary>
        private IDisposable _privateTableDisposable;

        /// <summary>
        /// Array currently shown by the list. PrivateUpdateItem indexes into it, and whichever
        /// source is active replaces it as a whole.
        /// </summary>
        private PrivateTableViewModel[] ScrollTableList
        { get; set; }

        /// <summary>
        /// Maps a row item to the cover URL it is now waiting for. A later GetCoverImage or
        /// LoadCoverImage for the same item removes or overwrites the entry, so a download that
        /// finishes late no longer counts for that row.
        /// </summary>
        private readonly Dictionary<UIItemPrivate, string> _waitCoverLoad = new Dictionary<UIItemPrivate, string>();

        /// <summary>
        /// false means the normal paged list and true means search results. Show subscribes to it
        /// to swap the data source.
        /// </summary>
        private readonly ReactiveProperty<bool> _searchMode = new ReactiveProperty<bool>();
        private IDisposable _searchTablesDisposable;
        /// <summary>
        /// Gate for requesting the next page. It is set from IsShowMore when a page list arrives
        /// and cleared once a request is sent, so reaching the bottom sends one request per list
        /// update.
        /// </summary>
        private bool _canTryLoading;

        public override void Initialize()
        {
            base.Initialize();

            // The list view calls this with an index and the row's game object whenever a row has
            // to be filled.
            PrivateListView.NormalListView.UpdateItem = PrivateUpdateItem;

            // _searchMode is still false here, so the cancel button is hidden.
            ChangeSearchInput(null);

            PrivateListView.CreateButton.OnClickAsObservable()
                           .Subscribe(_ =>
                           {
                               // For example, with a limit of 3, a user who owns 2 tables gets the
                               // purchase popup, and one who owns 3 gets the limit alert.
                               if (ManageObjectFacade.PrivateTableManager.OwnerPrivateTables.Count <
                                   ManageObjectFacade.PrivateTableManager.Config.ManagerInfo
                                                     .MaxCreatePrivateTablePerUser)
                               {
                                   ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.PurchaseTable);
                               }
                               else
                               {
                                   SystemAlert
                                       .SetMessage("AlertLabel", StringTableHelper.FromStringTableKey(UnityClientError
                                           .ErrorPrivateLimitExceeded),
                                           ButtonType.Ok)
                                       .SetDialog(DialogType.Modal);
                               }
                           })
                           .AddTo(gameObject);

            // Every keystroke only updates the cancel button's visibility. The search itself runs
            // on Done or on the search button.
            PrivateListView.SearchInput.onValueChanged.AsObservable()
                           .Subscribe(ChangeSearchInput)
                           .AddTo(gameObject);

            PrivateListView.SearchInput.OnDone.AsObservable()
                           .Subscribe(_ => { SearchPrivate(); })
                           .AddTo(gameObject);

            PrivateListView.SearchButton.OnClickAsObservable()
                           .Subscribe(_ => { SearchPrivate(); })
                           .AddTo(gameObject);

            PrivateListView.SearchCancelButton.OnClickAsObservable()
                           .Subscribe(_ => { CancelSearch(); })
                           .AddTo(gameObject);

            PrivateListView.NormalScrollRect.onValueChanged.AsObservable()
                           .Subscribe(position =>
                           {
                               // position is the ScrollRect's normalized position, where y = 0 is
                               // the bottom. At 0.1 or below, the view is within the last tenth of
                               // the content, so the page after PageIndex is requested.
                               if (_canTryLoading && position.y <= 0.1)
                               {
                                   ManageObjectFacade.PrivateTableManager.GetPrivateTablePage(
                                       ManageObjectFacade.PrivateTableManager.PageIndex + 1);
                                   _canTryLoading = false;
                               }
                           })
                           .AddTo(gameObject);

            // ObserveEveryValueChanged checks the pull amount each frame. Each change while it is
            // above 0.8 calls Refresh, which asks for page 1 again.
            PrivateListView.ScrollRefresh.RefreshPercent.ObserveEveryValueChanged(v => v.Value)
                           .Where(v => v > 0.8)
                           .Subscribe(_ => { Refresh(); })
                           .AddTo(gameObject);

            this.OnPointerClickAsObservable().Subscribe(
                    eventData =>
                    {
                        // hovered lists the objects under the pointer. Find takes the first one
                        // that has a UIItemPrivate component.
                        GameObject lastOne = eventData.hovered.Find(o => o.GetComponent<UIItemPrivate>());

                        if (lastOne == null)
                        {
                            return;
                        }

                        // GetComponentInParent also checks the object itself, so it returns the
                        // component that Find matched.
                        UIItemPrivate scoreItem = lastOne.GetComponentInParent<UIItemPrivate>();
                        OnJoin(scoreItem.PrivateTableViewModel);
                    })
                .AddTo(gameObject);

            CancelSearch();
        }

        private void OnJoin(PrivateTableViewModel privateTable)
        {
            UIPopupPrivateTableDetail.ConfirmType confirmType;
            // Unknown states fall through to the same Join confirmation as None, Ban and Invited.
            switch (privateTable.TableState)
            {
                default:
                case PrivateTableState.None:
                case PrivateTableState.Ban:
                case PrivateTableState.Invited:
                    confirmType = UIPopupPrivateTableDetail.ConfirmType.Join;
                    break;
                case PrivateTableState.MyRoom:
                case PrivateTableState.Registered:
                    confirmType = UIPopupPrivateTableDetail.ConfirmType.Enter;
                    break;
                case PrivateTableState.Joined:
                    confirmType = UIPopupPrivateTableDetail.ConfirmType.Wait;
                    break;
            }

            ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.PrivateTableDetail, confirmType, privateTable);
        }

        /// <summary>
        /// Safe to call repeatedly, because the null check turns the second call from Hide followed
        /// by OnDestroy into a no-op.
        /// </summary>
        private void Disposeable()
        {
            if (_disposable == null)
                return;

            _disposable.Dispose();
            _disposable = null;
        }

        /// <summary>
        /// An empty keyword makes SearchBuddyList leave search mode, which brings back the normal
        /// list.
        /// </summary>
        private void CancelSearch()
        {
            PrivateListView.SearchInput.text = string.Empty;
            SearchPrivate();
        }

        private void ChangeSearchInput(string str)
        {
            // The button stays visible while results are shown, even after the text is cleared, so
            // the user can still leave search mode.
            PrivateListView.SearchCancelButton.gameObject.SetActive(_searchMode.Value ||
                                                                    !(string.IsNullOrEmpty(str)));
        }

        private void SearchPrivate()
        {
            SearchBuddyList(PrivateListView.SearchInput.text);
        }

        /// <summary>
        /// An empty keyword ends search mode, and 3 or more characters send a search request and
        /// enter search mode. One or two characters, e.g. "ab", only show an alert that takes 3 as
        /// its argument and leave the mode unchanged. Results come back through SearchedTables.
        /// </summary>
        private void SearchBuddyList(string keyword)
        {
            if (string.IsNullOrEmpty(keyword))
            {
                PrivateListView.SearchCancelButton.gameObject.SetActive(false);
                _searchMode.Value = false;
            }
            else if (keyword.Length >= 3)
            {
                SocketClientProtocolSender.Instance.SearchTable(keyword, TableInformationType.Private);

                // ReactiveProperty emits only when the value changes, so a second search made
                // while already searching keeps the existing SearchedTables subscription, which
                // then receives the new results.
                _searchMode.Value = true;
            }
            else
            {
                SystemAlert
                    .SetMessage("AlertLabel", "InputTextRawCount", 3, ButtonType.Ok)
                    .SetDialog(DialogType.Modal);
            }
        }

        public override void Show(params object[] data)
        {
            base.Show(data);

            // Drops any subscriptions left from an earlier Show so none is doubled.
            Disposeable();

            _disposable = new CompositeDisposable();

            // Vertical scrolling is turned off while the lobby is sliding horizontally, so a
            // sideways swipe does not also scroll the list.
            _lobbyViewModel.HoldSlide.ObserveEveryValueChanged(v => v.Value)
                           .Subscribe(slide => { PrivateListView.NormalScrollRect.vertical = !slide.Equals(SlideDirection.Horizon); })
                           .AddTo(_disposable);

            // A single table that changed is matched by Id against the rows already created, and
            // only that row is redrawn. The loop stops at the first match.
            ManageObjectFacade.PrivateTableManager.LastUpdatePrivateTable.Subscribe(privateTable =>
            {
                for (int i = 0; i < PrivateListView.NormalListView.AutoCreateCount; i++)
                {
                    UIItemPrivate item = PrivateListView.NormalListView.GetContext<UIItemPrivate>(i);

                    if (item == null || item.PrivateTableViewModel == null)
                        continue;

                    if (!item.PrivateTableViewModel.Id.Equals(privateTable.Id))
                        continue;

                    UpdatePrivateItem(item, privateTable);
                    
                    break;
                }
            }).AddTo(_disposable);

            // ReactiveProperty sends its current value on subscribe, so one source is chosen at
            // once, the normal list after Initialize's CancelSearch.
            _searchMode
                       .Subscribe(searchMode =>
                       {
                           if (searchMode == false)
                           {
                               // Leaving search mode ends the search-result subscription before
                               // the paged list takes over.
                               if (_searchTablesDisposable != null)
                               {
                                   _searchTablesDisposable.Dispose();
                                   _searchTablesDisposable = null;
                               }

                               _privateTableDisposable = ManageObjectFacade.PrivateTableManager.PrivateTables
                                                                           .ObserveEveryValueChanged(v => v.Value)
                                                                           .Subscribe(tables =>
                                                                           {
                                                                               // A null array is treated as an empty list.
                                                                               int count = tables == null ? 0 : tables.Length;
                                                                               ScrollTableList = tables;
                                                                               // The suffix row and the paging gate both follow
                                                                               // IsShowMore, so scrolling can only request more
                                                                               // pages when the manager reports more.
                                                                               PrivateListView.NormalListView.IsSuffixView = ManageObjectFacade.PrivateTableManager.IsShowMore;
                                                                               _canTryLoading = ManageObjectFacade.PrivateTableManager.IsShowMore;
                                                                               PrivateListView.NormalListView.SetCount(count);
                                                                               PrivateListView.NormalNothingText.gameObject.SetActive(count == 0);

                                                                               if (count == 0)
                                                                               {
                                                                                   PrivateListView.NormalNothingText.text = StringTableHelper.FromStringTable("LobbyNotHavePrivateList");
                                                                               }
                                                                           })
                                                                           .AddTo(_disposable);
                    // Pull to refresh works only on the normal list.
                    PrivateListView.ScrollRefresh.enabled = true;
                }
                else
                {
                    // Entering search mode stops the paged list from overwriting the results.
                    if (_privateTableDisposable != null)
                    {
                        _privateTableDisposable.Dispose();
                        _privateTableDisposable = null;
                    }

                    // Skip(1) drops the first value delivered after subscribing, so only results
                    // that arrive later fill the list.
                    _searchTablesDisposable = ManageObjectFacade.PrivateTableManager.SearchedTables.Skip(1)
                                                                .Subscribe(tables =>
                                                                {
                                                                    int count = tables == null ? 0 : tables.Length;

                                                                    ScrollTableList = tables;
                                                                
                                                                    PrivateListView.NormalListView.IsSuffixView = false;
                                                                    // Paging is turned off on the next frame, so the
                                                                    // scroll handler never requests a page for search
                                                                    // results.
                                                                    Observable.NextFrame()
                                                                              .Subscribe(_ =>
                                                                              {
                                                                                  _canTryLoading = false;
                                                                              })
                                                                              .AddTo(_disposable);

                                                                    PrivateListView.NormalListView.SetCount(count);

                                                                    PrivateListView.NormalNothingText.gameObject.SetActive(count == 0);

                                                                    if (count == 0)
                                                                    {
                                                                        PrivateListView.NormalNothingText.text = StringTableHelper.FromStringTable("LobbyNotHaveSearchList");
                                                                    }
                                                                })
                                                                .AddTo(_disposable);
                    // Pull to refresh is off while results are shown, because Refresh reloads the
                    // paged list.
                    PrivateListView.ScrollRefresh.enabled = false;
                }


            }).AddTo(_disposable);
        }

        private void OnDestroy()
        {
            Disposeable();
        }

        public override void Hide()
        {
            base.Hide();
            Disposeable();
        }

        public override void Refresh()
        {
            // Page 1 arrives through the PrivateTables subscription set up in Show.
            ManageObjectFacade.PrivateTableManager.GetPrivateTablePage(1);
        }

        private void PrivateUpdateItem(int index, GameObject go)
        {
            UIItemPrivate item = go.GetComponent<UIItemPrivate>();
            // SetCount was given ScrollTableList's length, which keeps index inside the array.
            PrivateTableViewModel privateTable = ScrollTableList[index];
            UpdatePrivateItem(item, privateTable, index);
        }

        private void UpdatePrivateItem(UIItemPrivate item, PrivateTableViewModel privateTable, int index = 0)
        {
            // A non-zero CoverImageId comes from the sprite pool. An id of 0 with no custom URL
            // falls back to pool sprite 1, and an id of 0 with a URL downloads the image.
            if (privateTable.CoverImageId == 0)
            {
                if (privateTable.CustomCoverImageUrl == null)
                {
                    GetCoverImage(item, 1);
                }
                else
                {
                    LoadCoverImage(item, privateTable.CustomCoverImageUrl);
                }
            }
            else
            {
                GetCoverImage(item, privateTable.CoverImageId);
            }

            // Update Item Data.
            item.PrivateTableViewModel = privateTable;
            item.TableNameText.text = privateTable.Name;
            item.OwnerNameText.text = privateTable.OwnerName;

            switch (privateTable.GameType)
            {
                default:
                case GameType.Holdem:
                    item.GameTypeText.text = StringTableHelper.FromStringTable("CategoryHoldem");
                    break;

                case GameType.Omaha:
                    item.GameTypeText.text = StringTableHelper.FromStringTable("CategoryOmaha");
                    break;
            }

            item.LockObject.SetActive(privateTable.IsAutoRegister == false);

            item.PlayersText.text = privateTable.MemberCount.ToString();

            item.LiveObject.SetActive(privateTable.IsTableActive);

            // Long topics are cut to 32 characters plus "...". A 40-character topic shows its
            // first 32 characters and the dots, and a topic of exactly 32 characters is shown
            // whole.
            if (privateTable.Topic.Length <= 32)
            {
                item.TopicText.text = privateTable.Topic;
            }
            else
            {
                item.TopicText.text = string.Format("{0}...", privateTable.Topic.Substring(0, 32));
            }

            // Even indices get NormalBgColor and odd ones PointBgColor, which gives the rows
            // alternating colors.
            item.BgImage.color = (index % 2 == 0) ? item.NormalBgColor : item.PointBgColor;

            // Rows are reused for other tables, so the previous table's unread-count subscription
            // is ended first.
            if (item.Disposable != null)
            {
                item.Disposable.Dispose();
                item.Disposable = null;
            }

            if (privateTable.IsOwner)
            {
                // For owners, the row's unread badge follows JoinedCount. AddTo(item) also ends
                // the subscription when the item is destroyed.
                if (item.Disposable == null)
                    item.Disposable = privateTable.JoinedCount.ObserveEveryValueChanged(v => v.Value).Subscribe(item.UpdateUnreadCount).AddTo(item);
            }
            else
            {
                // Non-owners always show a count of 0.
                item.UpdateUnreadCount(0);
            }

            // StatusImage
            switch (privateTable.TableState)
            {
                case PrivateTableState.MyRoom:
                    item.StatusImage.gameObject.SetActive(true);
                    item.StatusImage.sprite = item.OwnerAndMemberSprite;
                    item.StatusText.text = StringTableHelper.FromStringTable("PrivateStatusOwner");
                    break;

                case PrivateTableState.Registered:
                    item.StatusImage.gameObject.SetActive(true);
                    item.StatusImage.sprite = item.OwnerAndMemberSprite;
                    item.StatusText.text = StringTableHelper.FromStringTable("PrivateStatusMember");
                    break;

                case PrivateTableState.Joined:
                    item.StatusImage.gameObject.SetActive(true);
                    item.StatusImage.sprite = item.JoinedSprite;
                    item.StatusText.text = StringTableHelper.FromStringTable("PrivateStatusJoined");
                    break;

                case PrivateTableState.Ban:
                    item.StatusImage.gameObject.SetActive(true);
                    item.StatusImage.sprite = item.BanSprite;
                    item.StatusText.text = StringTableHelper.FromStringTable("PrivateStatusBan");
                    break;

                case PrivateTableState.Invited:
                    item.StatusImage.gameObject.SetActive(true);
                    item.StatusImage.sprite = item.InviteSprite;
                    item.StatusText.text = StringTableHelper.FromStringTable("PrivateStatusInvited");
                    break;

                default:
                    item.StatusImage.gameObject.SetActive(false);
                    break;
            }

            // The owner marker and the invite effect are set on every update, so a reused row does
            // not keep them from a previous table.
            item.OwnerGameObject.SetActive(privateTable.IsOwner);
            item.EffectAniGameObject.SetActive(privateTable.TableState == PrivateTableState.Invited);
        }

        /// <summary>
        /// Uses a pool sprite, hides the loading indicator and removes any pending URL, so a
        /// download that finishes later will not replace this sprite.
        /// </summary>
        private void GetCoverImage(UIItemPrivate item, int coverImageId)
        {
            item.CoverImage.sprite = ManageObjectFacade.SpritePool.GetCoverImageSprite(coverImageId);
            item.CoverImageLoading.SetActive(false);

            if (_waitCoverLoad.ContainsKey(item))
            {
                _waitCoverLoad.Remove(item);
            }
        }

        /// <summary>
        /// Records the URL this row now wants, replacing any earlier one. A URL already in
        /// LocalCache is applied at once, and otherwise the loading indicator is shown and a new
        /// loader is started.
        /// </summary>
        private void LoadCoverImage(UIItemPrivate item, string url)
        {
            if (!_waitCoverLoad.ContainsKey(item))
            {
                _waitCoverLoad.Add(item, url);
            }
            else
            {
                _waitCoverLoad[item] = url;
            }

            if (WWWTextureLoader.LocalCache.ContainsKey(url))
            {
                item.CoverImage.sprite = WWWTextureLoader.LocalCache[url].ToSprite();
                item.CoverImageLoading.SetActive(false);
            }
            else
            {
                item.CoverImageLoading.SetActive(true);
                WWWTextureLoader imageLoader = WWWTextureLoader.Create();

                // The callback checks _waitCoverLoad when it runs. If no row still waits for this
                // URL, the texture is ignored.
                imageLoader.OnLoad += texture =>
                {
                    // check is waiting list
                    if (!_waitCoverLoad.ContainsValue(url))
                    {
                        return;
                    }

                    // If several rows wait for the same URL, only the first one found gets the
                    // texture.
                    UIItemPrivate imageItem = _waitCoverLoad.FirstOrDefault(pair => pair.Value == url).Key;

                    // An inactive row is dropped from the waiting list without being updated.
                    if (!imageItem.gameObject.activeSelf)
                    {
                        _waitCoverLoad.Remove(imageItem);
                        return;
                    }

                    // With a null texture, the sprite and the loading indicator are left as they
                    // are.
                    if (texture == null)
                        return;

                    imageItem.CoverImage.sprite = texture.ToSprite();
                    item.CoverImageLoading.SetActive(false);
                };
                imageLoader.LoadTexture(url);
            }
        }
    }
}
