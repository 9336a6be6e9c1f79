/*
 * Shows one recorded poker hand in a popup and can save it as an image. Show takes a
 * HandHistoryViewModel and SetHandHistory fills the header, the seat ring (through a coroutine)
 * and the per-street betting sheet from it. The prev and next buttons swap in neighbouring hands
 * fetched from the hand history manager by id. SaveImage hides the controls, scrolls the street
 * sheet page by page, and stitches each page and then the table area into one texture. That
 * texture is then sent to the device gallery on mobile or written as a PNG on other platforms.
 * Hide clears the Selected flag and resets every pooled view so the next hand starts from a blank
 * popup.
 */
using Assets.Scripts.Common;
using Assets.Scripts.ManageObject;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.TableUI.CardUI;
using Assets.Scripts.UI.Popup.HandHistory;
using Assets.Scripts.Util;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Weltador.Holdem.Elements.Cards;
using System;
using Debug = Assets.Scripts.Util.Debug;
using SA.Common.Pattern;
using System.Linq;
using UniRx;

namespace Assets.Scripts.UI.Popup
{
    public class UIPopupHandHistory : PopupSub
    {
        /// <summary>
        /// Handed to SetHideCheckTransform during Initialize.
        /// </summary>
        [SerializeField]
        private Transform _hideCheckTransform;
        [SerializeField]
        private HandHistoryTableView _tableView;
        [SerializeField]
        private HandHistoryStreetSheetView _streetSheetView;
        [SerializeField]
        private TextExtension _tableName;
        [SerializeField]
        private TextExtension _tableBlind;
        [SerializeField]
        private TextExtension _tableId;
        /// <summary>
        /// Its local scale converts the layout sizes of the two capture regions into screen pixels
        /// in GetScreenShotRect.
        /// </summary>
        [SerializeField]
        private RectTransform _gameTableCanvas;
        /// <summary>
        /// Screen region holding the table; it is captured last and sits above all sheet pages in
        /// the saved image.
        /// </summary>
        [SerializeField]
        private RectTransform _saveScreenRectTable;
        /// <summary>
        /// Visible window of the street sheet; each screenshot page is one window-height of the
        /// scrolled content.
        /// </summary>
        [SerializeField]
        private RectTransform _saveScreenRectStreet;
        [SerializeField]
        private ScrollRect _scrollRectStreet;
        [SerializeField]
        private Button _closeButton;
        [SerializeField]
        private Button _saveButton;
        [SerializeField]
        private Button _prevButton;
        [SerializeField]
        private Button _nextButton;
        /// <summary>
        /// Colour and font size pairs for the earned-amount label: colour follows the sign of the
        /// amount, size follows the player's winner flag.
        /// </summary>
        [SerializeField]
        private Color _winTotalEarnedColor;
        [SerializeField]
        private Color _loseTotalEarnedColor;
        [SerializeField]
        private int _winTotalEarnedSize;
        [SerializeField]
        private int _loseTotalEarnedSize;

        /// <summary>
        /// Hand currently on display; null between Hide and the next SetHandHistory, and most
        /// methods below read it without a null check.
        /// </summary>
        private HandHistoryViewModel _handHistoryViewModel;
        private int _maxPlayers;

        #region override

        /// <summary>
        /// Button subscriptions are bound to the popup's GameObject with AddTo, so they are
        /// disposed when it is destroyed and are registered only once here.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            SetHideCheckTransform(_hideCheckTransform);

            _saveButton.gameObject.SetActive(true);
            // Prev and next stay hidden until UpdateMoveHistory finds neighbouring hand ids.
            _prevButton.gameObject.SetActive(false);
            _nextButton.gameObject.SetActive(false);

            _closeButton.onClick.AsObservable().Subscribe(_ =>
            {
                Hide();
            }).AddTo(gameObject);

            _saveButton.onClick.AsObservable().Subscribe(_ =>
            {
                SaveScreenShot();
            }).AddTo(gameObject);

            _prevButton.onClick.AsObservable().Subscribe(_ =>
            {
                MoveHandHistory(_handHistoryViewModel.PrevHandHistory);
            }).AddTo(gameObject);

            _nextButton.onClick.AsObservable().Subscribe(_ =>
            {
                MoveHandHistory(_handHistoryViewModel.NextHandHistory);
            }).AddTo(gameObject);

            _streetSheetView.Init();
        }

        /// <summary>
        /// Clears the Selected flag on the shown hand before ClearHandHistory drops the reference.
        /// </summary>
        public override void Hide()
        {
            base.Hide();

            if (_handHistoryViewModel != null)
            {
                _handHistoryViewModel.Selected.Value = false;
            }
            ClearHandHistory();
        }

        /// <summary>
        /// A neighbour id of zero or less means there is no hand in that direction, so the matching
        /// button is hidden.
        /// </summary>
        private void UpdateMoveHistory()
        {
            _prevButton.gameObject.SetActive(_handHistoryViewModel.PrevHandHistory > 0);
            _nextButton.gameObject.SetActive(_handHistoryViewModel.NextHandHistory > 0);
        }
        #endregion

        /// <summary>
        /// Data is only applied when the first argument is a HandHistoryViewModel; otherwise the
        /// previous state stays.
        /// </summary>
        public override void Show(params object[] data)
        {
            base.Show(data);

            if (data.Length > 0 &&
                data[0] is HandHistoryViewModel)
            {
                SetHandHistory((HandHistoryViewModel)data[0]);
            }

            // Restores the buttons, vertical scrolling and scrollbar that SaveImage turns off
            // while capturing.
            _saveButton.gameObject.SetActive(true);
            _closeButton.gameObject.SetActive(true);

            _scrollRectStreet.vertical = true;
            if (_scrollRectStreet.verticalScrollbar == null)
            {
                _scrollRectStreet.verticalScrollbar = _streetSheetView.ScrollBarVertical;
            }
        }

        /// <summary>
        /// Resets the scroll position and hides every pooled seat, card, street row and pot label
        /// without destroying them, so they can be reused for the next hand.
        /// </summary>
        private void ClearHandHistory()
        {
            _scrollRectStreet.content.localPosition = Vector3.zero;

            _handHistoryViewModel = null;
            _tableView.HandPlayers.ListTablePlayerView.ForEach(delegate (HandHistoryPlayerView view)
            {
                view.gameObject.SetActive(false);
            });

            _tableView.CommunityCards.ForEach(delegate (CommunityCard view)
            {
                view.Hide();
            });

            _streetSheetView.ListStreetViews.ForEach(delegate (HandHistoryStreetListView listView)
            {
                listView.ListBettingView.ForEach(delegate (HandHistoryStreetView view)
                {
                    view.gameObject.SetActive(false);
                });
            });

            _streetSheetView.TotalPots.ForEach(delegate (TextExtension view)
            {
                view.gameObject.SetActive(false);
            });
        }

        /// <summary>
        /// Content is scrolled back to the top before anything is rebuilt, so a new hand never
        /// opens part-way down the sheet.
        /// </summary>
        private void SetHandHistory(HandHistoryViewModel handHistoryViewModel)
        {
            _scrollRectStreet.content.localPosition = Vector3.zero;
            _handHistoryViewModel = handHistoryViewModel;
            _handHistoryViewModel.Selected.Value = true;

            // Only when the hand's table is still open in the client is a display name rebuilt
            // from the table kind (ring, tourney, dump or plain name) and passed to UpdateDetail;
            // otherwise the model is shown as stored.
            var fromClientGameTable = ManageObjectFacade.MultiTableManager.FindTableByTableId(_handHistoryViewModel.TableId);
            if (fromClientGameTable != null)
            {
                string name = string.Empty;
                if (fromClientGameTable.TableViewModel.IsRing)
                {
                    name = $"{ManageObjectFacade.LobbyTableListModel.GetTableTypeName(fromClientGameTable.TableViewModel.TableId)} {fromClientGameTable.TableViewModel.TableForLobby.Name.Suffix}";
                }
                else if (fromClientGameTable.TableViewModel.IsTourney)
                {
                    name = _handHistoryViewModel.TourneyName;
                }
                else if (fromClientGameTable.TableViewModel.IsDumpTable)
                {
                    name = StringTableHelper.FromStringTable("DumpTableName");
                }
                else
                {
                    name = $"{fromClientGameTable.TableViewModel.Name}";
                }
                ManageObjectFacade.HandHistoryManager.UpdateDetail(_handHistoryViewModel, name);
            }
            _tableName.text = _handHistoryViewModel.TableName;
            // Both blinds use the contracted currency format, joined as "small / big".
            _tableBlind.text = $"{GetCurrencyAmount(_handHistoryViewModel.SmallBlind, CurrencyFormat.Contraction)} / {GetCurrencyAmount(_handHistoryViewModel.BigBlind, CurrencyFormat.Contraction)}";
            _tableId.text = $"#{_handHistoryViewModel.HandId}";

            SetTableView();
            SetSheetView();

            // Runs last so the prev and next buttons reflect the hand just loaded.
            UpdateMoveHistory();
        }

        /// <summary>
        /// Picks the virtual-chip or real-currency formatter from the hand's IsVirtualChip flag, so
        /// it needs _handHistoryViewModel to be set.
        /// </summary>
        private string GetCurrencyAmount(long amount, CurrencyFormat format = CurrencyFormat.Contraction)
        {
            return _handHistoryViewModel.IsVirtualChip ? StringTableHelper.VirtualCurrencyFormatString(amount, format) : StringTableHelper.CurrencyFormatString(amount, format);
        }

        private void SetTableView()
        {
            // Seats are filled in a coroutine because the ring layout must be built a frame before
            // its player views can be used.
            StartCoroutine(SetTablePlayers());

            // The total pot label is filled but left hidden.
            _tableView.TotalPot.gameObject.SetActive(false);
            _tableView.TotalPot.text = $"Total Pot : {GetCurrencyAmount(_handHistoryViewModel.TotalPot, CurrencyFormat.Contraction)}";
            // Opens the first N slots, where N is the number of recorded community cards; with
            // three recorded cards, slots 0 to 2 show card sprites and every later slot is hidden.
            for (int i = 0, max = _tableView.CommunityCards.Count; i < max; i++)
            {
                var isOpen = i < _handHistoryViewModel.CommunityCards.Count;
                var cardView = _tableView.CommunityCards[i];
                if (isOpen)
                {
                    cardView.Sprite = ManageObjectFacade.SpritePool.GetCardSprite(_handHistoryViewModel.CommunityCards[i].Ordinal);
                    cardView.HandHistoryOpenCard();
                }
                else
                {
                    cardView.Hide();
                }
            }
        }

        /// <summary>
        /// Builds the seat ring for the hand's table size, waits for the end of the frame so the
        /// views exist, then stops quietly if no player list was created.
        /// </summary>
        private IEnumerator SetTablePlayers()
        {
            _tableView.LoadRing(_handHistoryViewModel.MaxPlayer);

            yield return new WaitForEndOfFrame();

            if (_tableView.HandPlayers == null)
            {
                yield break;
            }

            _tableView.HandPlayers.ListTablePlayerView.ForEach(delegate (HandHistoryPlayerView playerView)
            {
                playerView.gameObject.SetActive(false);
            });

            foreach (var player in _handHistoryViewModel.HandHistoryPlayerViewModels)
            {
                // SeatIndex indexes the pooled seat list directly, so it must fall inside the ring
                // built by LoadRing.
                var view = _tableView.HandPlayers.ListTablePlayerView[player.SeatIndex];
                view.gameObject.SetActive(true);
                view.Avatar.sprite = ManageObjectFacade.SpritePool.GetAvatarSpriteById(player.AvatarId);
                view.Avatar.gameObject.SetActive(true);
                view.Dealer.gameObject.SetActive(player.IsDealtPlayer);
                view.Winner.gameObject.SetActive(player.IsWinner);
                view.Balance.text = $"{GetCurrencyAmount(player.Balance, CurrencyFormat.Contraction)}";
                view.NickName.text = player.NickName;
                var totalEarnedAmount = player.TotalEarnedAmount;
                // Any amount that is not positive gets a "-" sign and its absolute value: -1500
                // becomes "-" followed by the formatted 1500; zero hides both the label and its
                // parent below.
                view.TotalEarned.text = $"{(totalEarnedAmount > 0 ? "+" : "-")}{GetCurrencyAmount(Math.Abs(totalEarnedAmount), CurrencyFormat.Contraction)}";
                view.TotalEarned.color = totalEarnedAmount > 0 ? _winTotalEarnedColor : _loseTotalEarnedColor;
                view.TotalEarned.fontSize = player.IsWinner ? _winTotalEarnedSize : _loseTotalEarnedSize;
                view.TotalEarned.gameObject.SetActive(totalEarnedAmount != 0);
                view.TotalEarned.transform.parent.gameObject.SetActive(totalEarnedAmount != 0);
                view.PotGameObject.SetActive(player.IsWinner);
                view.PotAmount.gameObject.SetActive(false);

                // The hero's own hole cards are always shown when recorded, even when not revealed at showdown.
                var isShowCard = (player.IsShowCard || ManageObjectFacade.HeroModel.UserId.Equals(player.PlayerId)) && player.HoleCards != null;
                view.ShowCard.gameObject.SetActive(isShowCard);
                if (isShowCard)
                {
                    view.ShowCard.SetCard(_handHistoryViewModel.GameType, player.HoleCards.ToList(), false);
                }

                // The sit-out icon appears for players with no hole cards, an empty hand, or the
                // sit-out flag; the text only for the flag.
                view.SitOutIcon.SetActive(player.HoleCards == null || (player.HoleCards != null && player.HoleCards.Length == 0) || player.IsSitOut);
                view.SitOutText.SetActive(player.IsSitOut);
            }
        }

        /// <summary>
        /// Lays out each street column as a downward stack of rows, then sizes the shared sheet
        /// content to the tallest column.
        /// </summary>
        private void SetSheetView()
        {
            float maxSize = 0f;
            foreach (var listView in _streetSheetView.ListStreetViews)
            {
                List<HandHistoryStreetViewModel> streetViewModels = null;
                if (_handHistoryViewModel.HandHistoryStreetViewModels.ContainsKey(listView.State))
                {
                    streetViewModels = _handHistoryViewModel.HandHistoryStreetViewModels[listView.State];
                }

                // Adds more pooled rows when a street has more actions than views; extra views
                // beyond the action count are hidden in the loop.
                var listViewCount = listView.ListBettingView.Count;
                if (streetViewModels != null &&
                    listViewCount < streetViewModels.Count)
                {
                    listView.AddStreet(streetViewModels.Count - listViewCount);
                    listViewCount = streetViewModels.Count;
                }

                float decreaseSize = 0f;

                for (int i = 0; i < listViewCount; i++)
                {
                    bool isObjectActive = streetViewModels != null && i < streetViewModels.Count;
                    // Rows carrying best-hand cards are hidden until showdown has started for the
                    // hand.
                    if (isObjectActive &&
                        streetViewModels[i].BestHandCards != null &&
                        !_handHistoryViewModel.IsShowdownStarted)
                    {
                        isObjectActive = false;
                    }

                    var view = listView.ListBettingView[i];
                    view.gameObject.SetActive(isObjectActive);

                    if (isObjectActive)
                    {
                        var viewModel = streetViewModels[i];
                        // Each visible row is placed at the running offset, which grows more
                        // negative as rows stack down the column.
                        view.transform.localPosition = new Vector3(0, decreaseSize, 0);
                        view.BettingMsg.text = viewModel.ActionMsg;

                        var isActionAmount = viewModel.ActionAmount > 0;
                        if (isActionAmount)
                        {
                            view.BettingAmount.text = GetCurrencyAmount(viewModel.ActionAmount, CurrencyFormat.Contraction);
                        }
                        view.BettingAmount.gameObject.SetActive(isActionAmount);

                        view.SetShowCard(_handHistoryViewModel.GameType, viewModel.ShowCards);
                        // Looks up the acting player's hole cards by PlayerIndex, so that index
                        // must be valid and those cards non-null.
                        view.SetBestCards(viewModel.BestHandCards, _handHistoryViewModel.HandHistoryPlayerViewModels[viewModel.PlayerIndex].HoleCards.ToList());
                        view.SetPlayer(ManageObjectFacade.SpritePool.GetAvatarSpriteById(viewModel.AvatarId), viewModel.NickName, viewModel.IsHero);

                        view.AllIn.SetActive(viewModel.IsAllIn);
                        // Row height depends on its content: best-hand rows take 130, shown-card
                        // rows 100, and plain rows 90 plus 20 for an amount and 20 for all-in,
                        // minus 10 for the hero; a hero bet that is not all-in gives 90 + 20 - 10
                        // = 100.
                        float subSize = 0f;
                        if (viewModel.BestHandCards != null)
                        {
                            view.BestAmount.text = viewModel.ActionMsg;
                            subSize = 130f;
                        }
                        else if (viewModel.ShowCards != null)
                        {
                            subSize = 100f;
                        }
                        else
                        {
                            subSize = 90f + (isActionAmount == true ? 20 : 0) + (viewModel.IsAllIn == true ? 20 : 0) - (viewModel.IsHero == true ? 10 : 0);
                        }
                        decreaseSize -= subSize;
                    }
                }

                // The column's total height is the absolute offset; the largest across all columns
                // becomes the sheet height.
                var tmpSize = Math.Abs(decreaseSize);
                if (maxSize < tmpSize)
                {
                    maxSize = Math.Abs(tmpSize);
                }
            }
            _streetSheetView.SheetContent.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, maxSize);

            foreach (var potView in _streetSheetView.TotalPots)
            {
                // Each pot label's GameObject name is parsed as a StreetType, so every label must
                // be named exactly after a member or Enum.Parse throws.
                var stateType = (StreetType)Enum.Parse(typeof(StreetType), potView.name);
                potView.gameObject.SetActive(true);
                if (_handHistoryViewModel.StreetTotalPots.ContainsKey(stateType))
                {
                    potView.text = $"{GetCurrencyAmount(_handHistoryViewModel.StreetTotalPots[stateType], CurrencyFormat.Contraction)}";
                }
                else
                {
                    // A street without a recorded pot shows a blank for Blinds and the hand's
                    // overall total pot for any other street.
                    potView.text = $" ";
                    if (!stateType.Equals(StreetType.Blinds))
                    {
                        potView.text = GetCurrencyAmount(_handHistoryViewModel.TotalPot, CurrencyFormat.Contraction);
                    }
                }
            }
        }

        /// <summary>
        /// Deselects the current hand, then loads the neighbour by id through the same path Show
        /// uses.
        /// </summary>
        private void MoveHandHistory(long handHistory)
        {
            _handHistoryViewModel.Selected.Value = false;
            SetHandHistory(ManageObjectFacade.HandHistoryManager.Get(handHistory));
        }

        void SaveScreenShot()
        {
            StartCoroutine(SaveImage());
        }

        /// <summary>
        /// Scales the region's size by the canvas scale to get pixels; the centred rectangle only
        /// provides that size, while the origin comes from the anchored position scaled per axis. A
        /// 800x600 region at scale 1.5 anchored at (100, 50) gives (150, 75, 1200, 900).
        /// </summary>
        Rect GetScreenShotRect(RectTransform rectTrans)
        {
            var rectSize = rectTrans.rect.size * _gameTableCanvas.localScale.y;
            var circlePoint = new Vector2((Screen.width - rectSize.x) / 2, (Screen.height - rectSize.y) / 2);
            var rect = new Rect(circlePoint, rectSize);

            float x = rectTrans.anchoredPosition.x * _gameTableCanvas.localScale.x;
            float y = rectTrans.anchoredPosition.y * _gameTableCanvas.localScale.y;
            int width = (int)rect.width;
            int height = (int)rect.height;

            return new Rect(x, y, width, height);
        }

        IEnumerator SaveImage()
        {
            // Controls and the scrollbar are hidden so they do not appear in the captured pixels;
            // Show turns them back on.
            _saveButton.gameObject.SetActive(false);
            _closeButton.gameObject.SetActive(false);
            _prevButton.gameObject.SetActive(false);
            _nextButton.gameObject.SetActive(false);

            _scrollRectStreet.content.localPosition = Vector3.zero;
            _scrollRectStreet.vertical = false;
            if (_scrollRectStreet.verticalScrollbar != null)
            {
                _scrollRectStreet.verticalScrollbar = null;
            }

            // Waits for the frame to render with the controls gone before measuring and reading
            // pixels.
            yield return new WaitForEndOfFrame();

            var tableRect = GetScreenShotRect(_saveScreenRectTable);
            var streetRect = GetScreenShotRect(_saveScreenRectStreet);

            // Pages needed to cover the sheet: one plus the whole number of extra window heights.
            // Content 2500 high in a 1000-high window gives 1 + 2 = 3 pages.
            var count = 1;
            if (_scrollRectStreet.content.rect.height > _saveScreenRectStreet.rect.height)
            {
                count += (int)(_scrollRectStreet.content.rect.height / _saveScreenRectStreet.rect.height);
            }
            Debug.Log($"[test] screenShot size : {tableRect.width} | {tableRect.height + (streetRect.height * count)}");
            Texture2D texture;
            try
            {
                // The texture is tall enough for every sheet page plus the table area; if creating
                // it throws, a failure message is shown and the popup closes.
                texture = new Texture2D((int)tableRect.width, (int)(tableRect.height + (streetRect.height * count)), TextureFormat.RGB24, true);
            }
            catch (Exception e)
            {
                Debug.Log($"screenShot : {e}");
                if (Application.platform.Equals(RuntimePlatform.Android) ||
                    Application.platform.Equals(RuntimePlatform.IPhonePlayer))
                {
                    PeriodMessage.SetMessage("HandHistorySaveFail");
                }
                else
                {
                    SystemAlert.SetMessage("AlertLabel", $"{StringTableHelper.FromStringTable("HandHistorySaveFail")}", ButtonType.Ok).SetDialog(DialogType.Modal);
                }
                SystemLoading.Hide(this);
                Hide();
                yield break;
            }

            // Starts scrolled to the last page; with three pages of 1000 that is offset 2000, then
            // 1000, then 0. Each page is written above the previous one, so the last page lands at
            // the bottom of the texture and the top of the sheet just under the table.
            var move = (int)(_saveScreenRectStreet.rect.height * (count - 1));
            _scrollRectStreet.content.localPosition = new Vector3(0, move, 0);
            yield return new WaitForEndOfFrame();

            int line = 0;
            for (int i = 0; i < count; i++)
            {
                texture.ReadPixels(new Rect(streetRect.x, streetRect.y, streetRect.width, streetRect.height), 0, line, true);
                move -= (int)_saveScreenRectStreet.rect.height;
                line += (int)streetRect.height;

                _scrollRectStreet.content.localPosition = new Vector3(0, move, 0);
                yield return new WaitForEndOfFrame();
            }
            // The table area goes above all sheet pages, at the row offset reached after the loop.
            texture.ReadPixels(new Rect(tableRect.x, tableRect.y, tableRect.width, tableRect.height), 0, line, true);

            texture.Apply();

            // The loading indicator covers the encoding and save steps that follow.
            SystemLoading.Show(SystemLoading.LoadingSize.Big, this);

            yield return new WaitForEndOfFrame();

            if (Application.platform.Equals(RuntimePlatform.Android) ||
               Application.platform.Equals(RuntimePlatform.IPhonePlayer))
            {
                // The handler removes itself first so it runs once per save, and the texture is
                // only destroyed after the gallery reports the result because the save still uses
                // it.
                Action<UM_ImageSaveResult> onImageSaved = null;
                onImageSaved = result =>
               {
                   Singleton<UM_Camera>.Instance.OnImageSaved -= onImageSaved;
                   Destroy(texture);
                   SystemLoading.Hide(this);
                   PeriodMessage.SetMessage("HandHistorySaveComplete");
                   Hide();
               };
                Singleton<UM_Camera>.Instance.OnImageSaved += onImageSaved;
                Singleton<UM_Camera>.Instance.SaveImageToGalalry(texture);
            }
            else
            {
                // On desktop the pixels are copied out as PNG bytes, so the texture can be
                // released at once.
                var imageByte = texture.EncodeToPNG();
                Destroy(texture);

                var localFolder = string.Empty;

                // macOS and Windows save to the user's pictures folder; any other platform uses
                // Unity's persistent data path.
                if (Application.platform.Equals(RuntimePlatform.OSXEditor) ||
                    Application.platform.Equals(RuntimePlatform.OSXPlayer))
                {
                    localFolder = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
                }
                else if (Application.platform.Equals(RuntimePlatform.WindowsEditor) ||
                    Application.platform.Equals(RuntimePlatform.WindowsPlayer))
                {
                    Debug.Log("[test] path : " + Environment.GetFolderPath(Environment.SpecialFolder.MyPictures));
                    localFolder = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
                }
                else
                {
                    localFolder = Application.persistentDataPath;
                }

                // File name is built from game type, both blinds and the hand id, so saving the
                // same hand again writes to the same path.
                var filename = $"{_handHistoryViewModel.GameType} - {GetCurrencyAmount(_handHistoryViewModel.SmallBlind, CurrencyFormat.Contraction)}_{GetCurrencyAmount(_handHistoryViewModel.BigBlind, CurrencyFormat.Contraction)} - #{_handHistoryViewModel.HandId} {"HandHistory"}.png";
                var path = $"{localFolder}/{filename}";
                System.IO.File.WriteAllBytes(path, imageByte);

                yield return new WaitForEndOfFrame();

                SystemLoading.Hide(this);

                // On this project version the alert shows the saved path with a close button and
                // an open-folder button; choosing Ok opens the pictures folder. Other versions
                // show a short completion message.
                if (NonMonoInstance<ServiceProvider>.Instance.ProjectVersion.Equals(ProjectVersion.CalmevikPc))
                {
                    SystemAlert.SetMessage("AlertLabel", $"{path}\n\n{StringTableHelper.FromStringTable("HandSummarySuccessSaveScreen")}", ButtonType.All,
                        new string[] { "ButtonClose", "ButtonOpenFolder" }, (type, isTimeOut) =>
                        {
                            if (type.Equals(ButtonType.Ok))
                            {
                                Application.OpenURL($"file://{Environment.GetFolderPath(Environment.SpecialFolder.MyPictures)}");
                            }
                        }).SetDialog(DialogType.Modal);
                }
                else
                {
                    PeriodMessage.SetMessage("HandHistorySaveComplete");
                }
                Hide();
            }
        }
    }
}
