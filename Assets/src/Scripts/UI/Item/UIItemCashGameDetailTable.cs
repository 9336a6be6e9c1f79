/*
 * Shows a preview of one cash-game table in the lobby: seat slots holding player items, a dealer
 * icon, a highlight when the local hero is seated and a join button. On Start it spawns one player
 * item per seat and wires its observers, so the per-seat updates find no items before then.
 * Callers push server data through UpdateTablePlayers, UpdateReservedPlayers and
 * UpdatePreviewTableViewModel, each matching items to players by seat position. The player's
 * choice goes out through TakeSeatIndex, and the table reacts to TablePlayerCount, which callers
 * set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.GameDataModels.Table;
using Assets.Scripts.ManageObject;
using Assets.Scripts.UI.Item;
using Assets.Scripts.Util;
using Norsatix.Services.Protocol.GameTable;

using Weltador.Common;
using Weltador.Holdem;

using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Item
{
    public class UIItemCashGameDetailTable : MonoBehaviour
    {
        [Header("[TableSeatGroup]")]
        public GameObject TableSeatParent;

        [Header("[TableInfoGroup]")]
        public TextExtension GameTypeText;
        public TextExtension BuyInRangeText;
        public Button JoinButton;
        public List<GameObject> ListSeat;
        public List<Image> SeatImageList;
        public List<Image> DealerImageList;

        [Header("[TableLoadingGroup]")]
        public GameObject Loading;
        public Image TableImage;

        public Image TableHighlightImage;
        /// <summary>
        /// Starts at -2 before any choice; the join button sets -1, and clicking a seat sets that
        /// seat's position in _itemTablePlayerList.
        /// </summary>
        public readonly ReactiveProperty<int> TakeSeatIndex = new ReactiveProperty<int>(-2);
        /// <summary>
        /// Set by callers; more than one player turns the child animator on, while one or fewer
        /// turns it off and hides all dealer icons.
        /// </summary>
        public readonly ReactiveProperty<int> TablePlayerCount = new ReactiveProperty<int>(0);
        /// <summary>
        /// One item per seat in ListSeat order, filled by Initialize; entry j is matched to players
        /// whose SeatIndex is j.
        /// </summary>
        private readonly List<UIItemTablePlayerPC> _itemTablePlayerList = new List<UIItemTablePlayerPC>();
        public float ColorFadeDuration = 0.5f;
        private Assets.Scripts.Util.AnimatorPlayer _animatorPlayer;

        private void Awake()
        {
            // The animator is optional; every use checks it for null.
            _animatorPlayer = GetComponentInChildren<Assets.Scripts.Util.AnimatorPlayer>();
        }

        private void Start()
        {
            Initialize();
        }

        public void SetActiveTable(bool value)
        {
            if(TableSeatParent != null)
            {
                TableSeatParent.SetActive(value);
            }

            if(JoinButton != null)
            {
                JoinButton.gameObject.SetActive(value);
            }

            // Dealer icons are hidden on every call, whether the table is being shown or hidden.
            ResetDealerIcon();
        }

        /// <summary>
        /// Returns the preview to its empty look: animator off, seated players cleared, seats, join
        /// button, dealer icons and hero highlight hidden.
        /// </summary>
        public void Clear()
        {
            if(_animatorPlayer != null)
            {
                _animatorPlayer.SetActive(false);
            }
            ResetItemTablePlayer();
            SetActiveTable(false);
            TableHighlightImage.gameObject.SetActive(false);
        }

        public void UpdatePreviewTableViewModel(PreviewTableViewModel previewTableViewModel)
        {
            if (previewTableViewModel == null)
            {
                Clear();
                return;
            }

            // Pushes the new buy-in range into every item, then either clears an empty seat or
            // redraws its current player so the range takes effect.
            for (int i = _itemTablePlayerList.Count, j = 0; j < i; ++j)
            {
                var itemTablePlayer = _itemTablePlayerList[j];
                if (itemTablePlayer == null) { continue; }
                itemTablePlayer.MinBuyin = previewTableViewModel.MinBuyIn;
                itemTablePlayer.MaxBuyin = previewTableViewModel.MaxBuyIn;

                if (itemTablePlayer.TablePlayer == null)
                {
                    itemTablePlayer.Clear();
                    continue;
                }

                itemTablePlayer.UpdateTablePlayer(itemTablePlayer.TablePlayer);
            }
        }

        public void UpdateTablePlayers(List<TablePlayer> tablePlayes)
        {
            if (tablePlayes == null || 0 >= tablePlayes.Count)
            {
                ResetItemTablePlayer();
                if (TableHighlightImage.gameObject.activeSelf)
                {
                    TableHighlightImage.gameObject.SetActive(false);
                }
                return;
            }

            // The highlight marks a table where the hero already sits; the same result decides
            // below whether empty seats offer a place to sit.
            var withPlayer = tablePlayes.FirstOrDefault(player => player.UserId.Equals(ManageObjectFacade.HeroModel.UserId));
            TableHighlightImage.gameObject.SetActive(withPlayer != null);

            for (int i = 0, j = _itemTablePlayerList.Count; i < j; ++i)
            {
                var itemTablePlayer = _itemTablePlayerList[i];
                if (itemTablePlayer == null) { continue; }
                // Each item gets the player whose SeatIndex equals the item's position, or null
                // when that seat is empty.
                itemTablePlayer.UpdateTablePlayer(tablePlayes.FirstOrDefault(player => player.SeatIndex.Equals(i)));

                if (itemTablePlayer.TablePlayer == null)
                {
                    // Empty seats show the empty and reserve markers only while the hero is not
                    // seated at this table.
                    itemTablePlayer.SetActiveEmptySeat(withPlayer == null);
                    itemTablePlayer.SetActiveReserveSeat(withPlayer == null);
                    continue;
                }

                // Only the dealer's seat moves the dealer icon; with no dealer in the list the
                // icons stay as they were.
                if (!itemTablePlayer.TablePlayer.PlayerPosition.Equals(PlayerPositionType.Dealer))
                {
                    continue;
                }

                ShowDealerAt(i);
            }
        }

        public void UpdateReservedPlayers(List<ReservedPlayer> reservedPlayers)
        {
            var count = _itemTablePlayerList.Count;

            // No reservations clears the reserve marker on every seat.
            if (reservedPlayers == null || reservedPlayers.Count <= 0)
            {
                for (int i = 0; i < count; ++i)
                {
                    _itemTablePlayerList[i].SetActiveReserveSeat(false);
                }

                return;
            }

            for ( var i = 0; i < count; i++ )
            {
                var player = _itemTablePlayerList[ i ];
                if ( player == null )
                {
                    continue;
                }

                // A seat shows as reserved when any reservation carries its index.
                var reserved = reservedPlayers.FirstOrDefault( player1 => player1.SeatIndex.Equals( i ) );

                player.SetActiveReserveSeat( reserved != null );
            }
        }

        /// <summary>
        /// Runs once from Start. Loading is switched on and off within this same call, so the grey
        /// fade is followed at once by the fade back to white.
        /// </summary>
        private void Initialize()
        {
            // 기본 설정
            SetActiveLoading(true);
            for (int i = 0; i < ListSeat.Count; ++i)
            {
                var itemPlayerPrefab = ItemManager.ItemFactory<UIItemTablePlayerPC>();
                // A missing prefab skips the seat, which shifts later items' positions in
                // _itemTablePlayerList relative to ListSeat.
                if (itemPlayerPrefab == null) { continue; }

                var itemPlayer = UnityEngine.Object.Instantiate(itemPlayerPrefab);
                itemPlayer.transform.SetParent(ListSeat[i].transform);
                itemPlayer.name = itemPlayerPrefab.name;
                itemPlayer.transform.localPosition = Vector3.zero;
                itemPlayer.transform.localScale = Vector3.one;

                // HACK: property가 false일때도 통과되므로 무조건 true일 때로 바꾸어 줌
                itemPlayer.TakeSeat.ObserveEveryValueChanged(v => v.Value).Where(v => v).Subscribe(_ =>
                {
                    // The index is looked up at click time, not captured here, and TakeSeat is set
                    // back to false so the next click is seen as a new change.
                    TakeSeatIndex.Value = _itemTablePlayerList.FindIndex(player => player.Equals(itemPlayer));
                    itemPlayer.TakeSeat.Value = false;
                }).AddTo(itemPlayer);

                _itemTablePlayerList.Add(itemPlayer);
            }

            for (int i = 0, j = SeatImageList.Count; i < j; ++i)
            {
                // Seat images start disabled; nothing in this class turns them on again.
                SeatImageList[i].enabled = false;
            }

            // ObserveEveryValueChanged checks the value each frame and also emits the first value,
            // so the starting count of 0 resets the dealer icons right away.
            TablePlayerCount.ObserveEveryValueChanged(v => v.Value).Subscribe(count =>
            {
                if (_animatorPlayer != null)
                {
                    _animatorPlayer.SetActive(count > 1);
                }

                if (count <= 1)
                {
                    ResetDealerIcon();
                }
            }).AddTo(gameObject);

            JoinButton.onClick.AsObservable().Subscribe(_ =>
            {
                // -1 lies below every seat position, so observers can tell a join-button click
                // from a seat click.
                TakeSeatIndex.Value = -1;
            }).AddTo(gameObject);

            SetActiveLoading(false);
        }

        /// <summary>
        /// Shows the icon at index and hides every other active icon.
        /// </summary>
        private void ShowDealerAt(int index)
        {
            // An index past the end leaves the icons unchanged, so an earlier dealer icon stays
            // visible.
            if (DealerImageList == null || DealerImageList.Count <= index)
            {
                return;
            }

            for (int i = DealerImageList.Count, j = 0; j < i; ++j)
            {
                var image = DealerImageList[j];

                if (j.Equals(index))
                {
                    image.gameObject.SetActive(true);
                    continue;
                }

                // Only icons that are currently active are switched off.
                if (!image.gameObject.activeSelf)
                {
                    continue;
                }

                image.gameObject.SetActive(false);
            }
        }

        private void SetActiveLoading(bool value)
        {
            Loading.SetActive(value);
            JoinButton.gameObject.SetActive(!value);
            // The third argument makes the fade run on unscaled time and the last one leaves alpha
            // untouched, so only RGB changes over ColorFadeDuration.
            TableImage.CrossFadeColor(value ? Color.grey : Color.white, ColorFadeDuration, true, false);

            for (int i = ListSeat.Count, j = 0; j < i; ++j)
            {
                ListSeat[j].SetActive(!value);
            }
        }

        /// <summary>
        /// Clears only items that currently hold a player; empty items are left as they are.
        /// </summary>
        private void ResetItemTablePlayer()
        {
            for (int i = _itemTablePlayerList.Count, j = 0; j < i; ++j)
            {
                var itemTablePlayer = _itemTablePlayerList[j];
                if (itemTablePlayer == null) { continue; }
                if (itemTablePlayer.TablePlayer == null) { continue; }
                itemTablePlayer.Clear();
            }
        }

        /// <summary>
        /// Hides every active dealer icon, skipping null entries.
        /// </summary>
        private void ResetDealerIcon()
        {
            for (int i = DealerImageList.Count, j = 0; j < i; ++j)
            {
                var image = DealerImageList[j];
                if (image == null) { continue; }
                if (!image.gameObject.activeSelf) { continue; }
                image.gameObject.SetActive(false);
            }
        }
    }

}
