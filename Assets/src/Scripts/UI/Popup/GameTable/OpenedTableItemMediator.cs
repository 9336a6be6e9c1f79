/*
 * Connects one opened-table item's view model to its OpenedTableItemView. BindViewModel resets the
 * view, then relays turn, sit-out and hole-card changes into it, keeping every subscription in one
 * CompositeDisposable that Clear disposes. ItemViewModel must be assigned before BindViewModel.
 * The view's SetHoleCard must also have run so that the hole-card indexes exist.
 */
using Assets.Scripts.ManageObject;
using Assets.Scripts.Util;
using UniRx;
using UnityEngine;
using Weltador.Holdem.Elements.Cards;
using Weltador.Common;

namespace Assets.Scripts.UI.Popup.GameTable
{
    public class OpenedTableItemMediator : MonoBehaviour
    {
        public OpenedTableItemView ItemView { get; set; }
        public OpenedTableItemViewModel ItemViewModel { get; set; }
        public TableItemState TableItemState
        {
            get { return ItemView.TableItemState; }
            set { ItemView.TableItemState = value; }
        }

        private CompositeDisposable _disposable;

        private void Awake()
        {
            ItemView = GetComponent<OpenedTableItemView>();
        }

        
        public void BindViewModel()
        {
            Clear();
            if (ItemViewModel == null)
            {
                return;
            }
            
            _disposable = new CompositeDisposable();   

            ItemViewModel
				.IsTurnToAct
				.ObserveEveryValueChanged(v => v.Value)
				.Subscribe(isTurnToAct => {
					ItemView.TurnToAct(isTurnToAct);
				})
				.AddTo(_disposable);

            ItemViewModel
              .IsSitOut
              .ObserveEveryValueChanged(v => v.Value)
              .Subscribe(isSitout =>
              {
                  // A null sit-out value is shown as not sitting out.
                  ItemView.UpdateSitout(isSitout.HasValue ? isSitout.Value : false);
              })
              .AddTo(_disposable);
            
			ItemViewModel
				.IsCatchUp
				.ObserveEveryValueChanged(v => v.Value)
                .Where(isCatchUp => !isCatchUp)
                .Take(1)
				.Subscribe(isCatchUp =>
				{
                    for (var i = 0; i < ItemViewModel.PocketCardViewModels.Count; i++)
                    {
                        var cardViewModel = ItemViewModel.PocketCardViewModels[i];
                        // This copy of i lets each handler keep its own slot instead of sharing
                        // the loop variable's final value.
                        var index = i;
                        cardViewModel.MotionCompleteCard
                            .Subscribe(card => ItemView.UpdateHoleCard(index, card))
                            .AddTo(_disposable);
                    }
				})
				.AddTo(_disposable);
        }

        public void Clear()
        {
            // Repeat calls only reset the view, because the disposable is set to null after it is
            // disposed.
            if (_disposable != null)
            {
                _disposable.Dispose();
                _disposable = null;
            }

            ItemView.Clear();
        }

        public void SetHoleCard(GameType gameType)
        {
            ItemView.SetHoleCard(gameType);
        }
    }
}
