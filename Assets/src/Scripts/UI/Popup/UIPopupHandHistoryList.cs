/*
 * Shows one table's hand histories in a scrolling list that reuses its row objects. Show reads a
 * table Guid from its data, checks the table exists, takes that table's histories sorted by HandId
 * descending and passes them to SetHandHistory. It also watches the manager's history collection
 * and reloads when that table gains entries. SetHandHistory resizes the list and links each entry
 * to the HandIds of its neighbours. HandHistoryUpdateItem, registered in Initialize, fills each
 * visible row from HandHistories by index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.ManageObject;
using Assets.Scripts.UI.Item;
using Assets.Scripts.UI.Popup.HandHistory;
using Assets.Scripts.UI.Popup.Lobby;
using Assets.Scripts.Util.Display;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Popup
{
    public class UIPopupHandHistoryList : LobbySub
    {
        [SerializeField]
        private Button _closeButton;

        [SerializeField]
        private ReuseComponent _handHistoryList;

        [SerializeField]
        private Animator PopupSlide;

        private Guid _tableId;

        public List<HandHistoryViewModel> HandHistories { get; set; }

        public override void Initialize()
        {
            base.Initialize();

            // The close button does not hide the popup itself; it only fires the animator's
            // "isLeft" trigger. The subscription ends when this gameObject is destroyed.
            this._closeButton.onClick.AsObservable().Subscribe(_ => this.PopupSlide.SetTrigger("isLeft")).AddTo(this.gameObject);

            this._handHistoryList.UpdateItem = new UpdateItem(this.HandHistoryUpdateItem);
        }

        public override void Show(params object[] data)
        {
            base.Show(data);
            this.PopupSlide.SetLayerWeight(0, 0.0f);
            this.PopupSlide.SetLayerWeight(1, 1.0f);

            // If the first argument is not a Guid or the table is not found, nothing is loaded and
            // any earlier list stays as it is.
            if (data.Length > 0 && data[0] is Guid)
            {
                this._tableId = (Guid)data[0];
                var tableById = ManageObjectFacade.MultiTableManager.FindTableByTableId(this._tableId);
                if (tableById != null)
                {
                    this.HandHistories = ManageObjectFacade.HandHistoryManager.GetTableList(this._tableId).OrderByDescending(
                    viewModel =>
                    {
                        return viewModel.HandId;
                    }).ToList();

                    this.SetHandHistory(this._tableId, this.HandHistories);


                    // ThrottleFrame(1) merges several count changes in one frame into a single
                    // refresh. The list reloads only when this table's filtered count grows, so
                    // removals and unchanged counts are ignored.
                    ManageObjectFacade.HandHistoryManager.HandHistoryViewModels.ObserveCountChanged(false).ThrottleFrame(1).Subscribe(count =>
                    {
                        var temp = ManageObjectFacade.HandHistoryManager.HandHistoryViewModels.Where(v => v.TableId.Equals(this._tableId)).OrderByDescending(
                        viewModel =>
                        {
                            return viewModel.HandId;
                        }).ToList();

                        Debug.Log("[test] observer : " + temp.Count + " / " + this.HandHistories.Count);
                        if(temp.Count > this.HandHistories.Count)
                        {
                            this.SetHandHistory(this._tableId, temp);
                        }

                    }).AddTo(this.gameObject);
                }
            }
        }

        public void HideEvent()
        {
            this.Hide();
        }

        public void SetHandHistory(Guid tableId,List<HandHistoryViewModel> handHistories)
        {
            // Switching to another table clears and drops the previous list before the new one is
            // assigned.
            if(this._tableId != tableId)
            {
                this._tableId = tableId;
                if(this.HandHistories != null)
                {
                    this.HandHistories.Clear();
                    this.HandHistories = null;
                }
            }

            // Sorting puts the highest HandId at index 0, whatever order the caller used.
            this.HandHistories = handHistories.OrderByDescending(
                    viewModel =>
                    {
                        return viewModel.HandId;
                    }).ToList();

            
            this._handHistoryList.SetCount(this.HandHistories.Count);

            var handHistoryViewModelCount = handHistories.Count;
            for (var i = 0; i < handHistoryViewModelCount; i++)
            {
                // Prev points to the higher HandId and Next to the lower one, with 0 at the ends.
                // For HandIds [30, 20, 10], hand 20 gets Prev 30 and Next 10, and hand 30 gets
                // Prev 0.
                this.HandHistories[i].PrevHandHistory = i > 0 ? this.HandHistories[i - 1].HandId : 0L;
                this.HandHistories[i].NextHandHistory = i < this.HandHistories.Count - 1 ? this.HandHistories[i + 1].HandId : 0L;
            }
        }

        private void HandHistoryUpdateItem(int index, GameObject go)
        {
            var hhItem = go.GetComponent<UIItemHandHistory>();
            // The index comes from the reused list and stays below the count given to SetCount.
            var viewModel = this.HandHistories[index];
            hhItem.SetData(viewModel);
        }
    }
}
