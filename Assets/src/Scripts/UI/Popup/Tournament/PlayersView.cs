/*
 * Shows a tournament's players ordered by place and lets the user jump to a player's table.
 * UpdateTourney stores the view model and sets the column header by entry status. It then
 * refreshes the player list once a second while the object is active in the hierarchy, and again
 * whenever the entry status changes. Each refresh copies the sorted players into _itemList and
 * resizes the list. UpdateItem fills a row from _itemList, choosing colours and the chips column
 * by whether the tournament is completed, running or neither. Start wires click handlers on the
 * pre-created rows; they look up the row's UserId and call JoinTourneyTable.
 */
using Assets.Scripts.ManageObject;
using Assets.Scripts.Platform;
using Assets.Scripts.UI.Popup;
using Assets.Scripts.UI.Popup.Profile;
using Assets.Scripts.Util;
using Assets.Scripts.Util.Display;
using Assets.TableData;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Popup.Tournament
{
    public class PlayersView : MonoBehaviour
    {
        public ReuseComponent ListView;
        /// <summary>
        /// Header for the chips column. UpdateTourney switches it between the results label and the
        /// chips label.
        /// </summary>
        public TextExtension ChipsText;

        /// <summary>
        /// Holds the timer and status subscriptions for the current tournament. It is replaced for
        /// each new tournament and disposed in OnDestroy.
        /// </summary>
        private CompositeDisposable _disposable;
        private GameDataModels.Tourney.TourneyViewModel _tourneyViewModel;

        /// <summary>
        /// Players sorted by place from the last refresh. List row indexes map straight into it,
        /// and click handlers search it by UserId.
        /// </summary>
        private readonly List<GameDataModels.Tourney.TourneyPlayerViewModel> _itemList = new List<GameDataModels.Tourney.TourneyPlayerViewModel>();

        private void Start()
        {
            ListView.UpdateItem = UpdateItem;

            // Handlers are attached once, the first time IsCreated turns true, to the first
            // AutoCreateCount row objects. Rows are reused, so each handler reads item.UserId at
            // click time instead of holding on to one player.
            ListView.IsCreated
                .ObserveEveryValueChanged(v => v.Value)
                .Where(x => x).Take(1)
                .Subscribe(_ =>
                {
                    for (int i = 0; i < ListView.AutoCreateCount; i++)
                    {
                        var item = ListView.GetContext<ItemPlayerView>(i);
                        item.Bg1.OnDoubleClick()
                            .Subscribe(__ =>
                            {
                                // UpdateItem writes UserId to the row, so a click resolves to
                                // whichever player the row shows now. An id with no match in
                                // _itemList does nothing.
                                var model = _itemList.FirstOrDefault(x => x.UserId.Equals(item.UserId));
                                if (model == null)
                                    return;
                                this.JoinTourneyTable(model.TableId);
                            })
                            .AddTo(this.gameObject);
                        item.Bg2.OnDoubleClick()
                            .Subscribe(__ =>
                            {
                                var model = _itemList.FirstOrDefault(x => x.UserId.Equals(item.UserId));
                                if (model == null)
                                    return;
                                this.JoinTourneyTable(model.TableId);
                            })
                            .AddTo(this.gameObject);
                        // Not every row has a join button, so the button is wired only when it is
                        // present.
                        if (item.JoinTableButton != null)
                            item.JoinTableButton.OnClickAsObservable()
                                .Subscribe(__ =>
                                {
                                    var model = _itemList.FirstOrDefault(x => x.UserId.Equals(item.UserId));
                                    if (model == null)
                                        return;
                                    this.JoinTourneyTable(model.TableId);
                                })
                                .AddTo(this.gameObject);
                    }
                }).AddTo(this.gameObject);
        }
        private void OnDestroy()
        {
            this.Dispose();
        }

        public void SetData(GameDataModels.Tourney.TourneyViewModel data)
        {
            this.UpdateTourney(data);
        }
        public void UpdateTourney(GameDataModels.Tourney.TourneyViewModel tourneyViewModel)
        {
            if (tourneyViewModel == null)
                return;
            // The same TourneyId as the current one leaves the rows, subscriptions and header as
            // they are.
            if (_tourneyViewModel != null && _tourneyViewModel.TourneyId.Equals(tourneyViewModel.TourneyId)) 
                return;

            ListView.Clear();

            this.Dispose();
            this._disposable = new CompositeDisposable();

            this._tourneyViewModel = tourneyViewModel;

            // The results label is used when the tournament is Completed, and the chips label for
            // any other status.
            this.ChipsText.text = tourneyViewModel.TourneyEntryStatus.Value.Equals(Norsatix.Services.Protocol.TourneyEntryStatus.Completed) ? StringTableHelper.FromStringTable("TourneyLobbyPlayersItemResults") : StringTableHelper.FromStringTable("TourneyLobbyPlayersItemChips");

            // Ticks are skipped while the object is inactive in the hierarchy. The timer is added
            // to _disposable, so switching tournaments stops it, and it is also tied to the game
            // object.
            this._disposable.Add(
                Observable.Interval(TimeSpan.FromSeconds(1)).Where(_ => this.gameObject.activeInHierarchy)
                .Subscribe(_ => 
                {
                    this.UpdatePlayers(tourneyViewModel);
                })
                .AddTo(this.gameObject));
            // A status change refreshes at once instead of waiting for the next tick, because
            // colours, the chips column and the join buttons all depend on status.
            tourneyViewModel.TourneyEntryStatus
                .ObserveEveryValueChanged(v => v.Value)
                .Subscribe(_ =>
                {
                    this.UpdatePlayers(tourneyViewModel);
                })
                .AddTo(this._disposable);

            // The first fill, so rows appear without waiting for the first tick.
            this.UpdatePlayers(tourneyViewModel);
        }

        private void Dispose()
        {
            if (this._disposable != null)
            {
                this._disposable.Dispose();
                this._disposable = null;
            }
        }

        private void UpdatePlayers(GameDataModels.Tourney.TourneyViewModel tourneyViewModel)
        {
            // Players are sorted by Place in ascending order, so places 3, 1 and 2 become rows 1,
            // 2 and 3. _itemList is rebuilt in full on each call, so the count passed to SetCount
            // matches _itemList.Count.
            var list = tourneyViewModel.AllPlayers.Values.OrderBy(x => x.Place.Value).ToList();
            if (_itemList.Count != 0)
                _itemList.Clear();
            for (int i = 0; i < list.Count; i++)
            {
                _itemList.Add(list[i]);
            }
            this.ListView.SetCount(list.Count);
        }

        private void UpdateItem(int index, GameObject go)
        {
            ItemPlayerView itemPlayerView = go.GetComponent<ItemPlayerView>();

            // Even indexes show Bg1 and odd ones show Bg2, which alternates the row backgrounds.
            if ((index % 2).Equals(0))
            {
                itemPlayerView.Bg1.gameObject.SetActive(true);
                itemPlayerView.Bg2.gameObject.SetActive(false);
            }
            else
            {
                itemPlayerView.Bg1.gameObject.SetActive(false);
                itemPlayerView.Bg2.gameObject.SetActive(true);
            }

            // Colours are reset to the default first, because a reused row may still carry the
            // colours of the player it showed before.
            itemPlayerView.Rank.color = itemPlayerView.Chips.color = itemPlayerView.Player.color = itemPlayerView.DefaultColor;

            var model = _itemList[index];
            if (model == null)
            {
                // A null entry shows a dash in every column and leaves the row's UserId unchanged.
                itemPlayerView.Rank.text = "-";
                itemPlayerView.Player.text = "-";
                itemPlayerView.Chips.text = "-";
                return;
            }

            // Stores the player's id on the row so the click handlers from Start can find this
            // player.
            itemPlayerView.UserId = model.UserId;

            // Rank and chips are made visible here because a reused row may have been hidden by
            // the default case below.
            itemPlayerView.Rank.gameObject.SetActive(true);
            itemPlayerView.Chips.gameObject.SetActive(true);
            // The join button shows only while the tournament is Running; the running and
            // completed helpers then adjust it per player.
            if (itemPlayerView.JoinTableButton != null)
                itemPlayerView.JoinTableButton.gameObject.SetActive(_tourneyViewModel.TourneyEntryStatus.Value.Equals(Norsatix.Services.Protocol.TourneyEntryStatus.Running));

            itemPlayerView.Rank.text = model.Place.ToString();
            itemPlayerView.Player.text = model.NickName;

            // Completed and Running use their helpers. Any other status hides rank and chips and
            // marks only the local player with LocalColor.
            switch (_tourneyViewModel.TourneyEntryStatus.Value)
            {
                case Norsatix.Services.Protocol.TourneyEntryStatus.Completed:
                    this.SetItemPlayerViewCompletedColor(itemPlayerView, model);
                    break;
                case Norsatix.Services.Protocol.TourneyEntryStatus.Running:
                    this.SetItemPlayerViewRunningColor(itemPlayerView, model);
                    break;
                default:
                    itemPlayerView.Rank.gameObject.SetActive(false);
                    itemPlayerView.Chips.gameObject.SetActive(false);
                    itemPlayerView.Rank.color = itemPlayerView.Chips.color = itemPlayerView.Player.color = ManageObjectFacade.HeroModel.UserId.Equals(model.UserId) ? itemPlayerView.LocalColor : itemPlayerView.DefaultColor;
                    break;
            }
        }

        private void SetItemPlayerViewCompletedColor(ItemPlayerView item, GameDataModels.Tourney.TourneyPlayerViewModel player)
        {
            if (item == null || player == null)
                return;

            long prize = 0;

            int myPlace = player.Place.Value;
            Norsatix.Services.Protocol.TourneyPrizePoolItem payoutInfo = null;
            if (_tourneyViewModel.PrizePools.Value != null)
            {
                // Takes the first prize band whose PlaceBegin to PlaceEnd range holds this place.
                // With bands 1–1 and 2–3, place 3 matches the second band. If there is no prize
                // pool, no matching band or an award that does not parse, prize stays 0.
                payoutInfo = _tourneyViewModel.PrizePools.Value.FirstOrDefault(x => myPlace >= x.PlaceBegin && myPlace <= x.PlaceEnd);
                if (payoutInfo != null && double.TryParse(payoutInfo.Award, out var dparse)) prize = (long)dparse;
            }

            // The local player always gets LocalColor. Others get InTheMoneyColor if their place
            // pays and DroppedOutColor if it does not.
            if (ManageObjectFacade.HeroModel.UserId.Equals(player.UserId))
            {
                item.Rank.color = item.Chips.color = item.Player.color = item.LocalColor;
            }
            else
            {
                item.Rank.color = item.Chips.color = item.Player.color = prize > 0 ? item.InTheMoneyColor : item.DroppedOutColor;
            }

            // A paying place shows the prize in the All format; otherwise the row shows the
            // finished label.
            item.Chips.text = prize > 0 ? StringTableHelper.CurrencyFormatString(prize, CurrencyFormat.All) : StringTableHelper.FromStringTable("TourneyLobbyStatusFinished");
            // The join button is hidden because the tournament has ended.
            if (item.JoinTableButton != null)
                item.JoinTableButton.gameObject.SetActive(false);
        }
        private void SetItemPlayerViewRunningColor(ItemPlayerView item, GameDataModels.Tourney.TourneyPlayerViewModel player)
        {
            if (item == null || player == null)
                return;

            long prize = 0;

            int myPlace = player.Place.Value;
            Norsatix.Services.Protocol.TourneyPrizePoolItem payoutInfo = null;
            if (_tourneyViewModel.PrizePools.Value != null)
            {
                // The same band lookup as the completed case; prize stays 0 if nothing matches or
                // the award does not parse.
                payoutInfo = _tourneyViewModel.PrizePools.Value.FirstOrDefault(x => myPlace >= x.PlaceBegin && myPlace <= x.PlaceEnd);
                if (payoutInfo != null && double.TryParse(payoutInfo.Award, out var dparse)) prize = (long)dparse;
            }

            // Colours are chosen in this order: the local player first, then dropped-out players,
            // then everyone else in the default colour. A dropped-out player's chips column still
            // uses InTheMoneyColor if their place pays.
            if (ManageObjectFacade.HeroModel.UserId.Equals(player.UserId))
            {
                item.Rank.color = item.Chips.color = item.Player.color = item.LocalColor;
            }
            else if (player.IsDroppedOut.Value)
            {
                item.Rank.color = item.Player.color = item.DroppedOutColor;
                item.Chips.color = prize > 0 ? item.InTheMoneyColor : item.DroppedOutColor;
            }
            else
            {
                item.Rank.color = item.Chips.color = item.Player.color = item.DefaultColor;
            }

            // A dropped-out player shows the prize in the Contraction format, or the finished
            // label if the place does not pay. A player still in shows their chip count with comma
            // grouping.
            if (player.IsDroppedOut.Value)
            {
                item.Chips.text = prize > 0 ? StringTableHelper.CurrencyFormatString(prize, CurrencyFormat.Contraction) : StringTableHelper.FromStringTable("TourneyLobbyStatusFinished");
            }
            else
            {
                item.Chips.text = StringTableHelper.CurrencyCommaString(player.Chips.Value);
            }

            if (item.JoinTableButton != null)
            {
                if (player.IsDroppedOut.Value)
                {
                    item.JoinTableButton.gameObject.SetActive(false);
                }
                else
                {
                    item.JoinTableButton.gameObject.SetActive(true);
                    // The table number is the 1-based position of the player's TableId among the
                    // Tables keys. A TableId that is not in Tables gives IndexOf −1, so the text
                    // reads 0.
                    item.JoinTableText.text = (_tourneyViewModel.Tables.Keys.ToList().IndexOf(player.TableId) + 1).ToString();
                }
            }
        }

        /// <summary>
        /// Acts only for a non-empty id, a set view model, a Running tournament and a table the
        /// view model knows. If the table manager has no table with that id, it rechecks waiting
        /// tourney tables when any are queued. Otherwise it marks the tournament as observed and
        /// queues a join request built from the table's connection info. If the manager already has
        /// the table, that table is shown. Once past the checks, the tournament info popup is
        /// hidden.
        /// </summary>
        private void JoinTourneyTable(Guid tableId)
        {
            if (tableId.Equals(Guid.Empty)) return;
            if (_tourneyViewModel == null) return;
            if (_tourneyViewModel.TourneyEntryStatus.Value != Norsatix.Services.Protocol.TourneyEntryStatus.Running) return;

            var table = _tourneyViewModel.GetTourneyTable(tableId);
            if (table == null) return;

            var tourneyTable = ManageObjectFacade.MultiTableManager.FindTableByTableId(table.Id);
            if (tourneyTable == null)
            {
                if (ManageObjectFacade.MultiTableManager.TableWaitTourney.Count > 0)
                {
                    ManageObjectFacade.MultiTableManager.CheckWaitTouney(_tourneyViewModel.TourneyId);
                }
                else
                {
                    this._tourneyViewModel.IsObserving = true;
                    // The request takes its name and id from the view model, and its host address
                    // and port from the table's ServiceConnectInfo.
                    ManageObjectFacade.MultiTableManager.AddNewTableJoinRequest(new TableJoinRequesetItem()
                    {
                        TableName = _tourneyViewModel.TourneyName,
                        TourneyId = _tourneyViewModel.TourneyId,
                        TableForLobby = table.TableForLobby,
                        IsTourneyStart = false,
                        IsImmigration = false,
                        IpAddress = table.ServiceConnectInfo.HostUrl.GetIPEndPointByDns(table.ServiceConnectInfo.HostPort).Address.ToString(),
                        Port = table.ServiceConnectInfo.HostPort,
                        JoinGameType = Weltador.Common.JoinGameType.Tourney
                    });
                }
            }
            else
            {
                // 單桌
                if (ManageObjectFacade.FlowManager.CurStyle != PopupStyle.GameTableMain)
                {
                    // The screen changes only when another style is current; the table is then
                    // shown by its TableIndex.
                    ManageObjectFacade.FlowManager.Change(PopupStyle.GameTableMain);
                }
                ManageObjectFacade.MultiTableManager.ShowTableByTableIndex(tourneyTable.TableIndex);
            }
            ManageObjectFacade.PopupManager.Hide(PopupStyle.TourneyInfo);
        }
    }
}
