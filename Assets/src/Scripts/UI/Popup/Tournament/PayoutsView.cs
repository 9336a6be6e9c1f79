/*
 * Shows a tournament's prize pool in the ReuseComponent list, one row per prize pool entry with a
 * rank and an award. UpdateTourney stores the view model, rebuilds a subscription to its
 * PrizePools property and sets the row count through UpdatePayouts. The list's UpdateItem
 * callback, set in Start, fills each row by reading the award from the stored view model.
 * OnDestroy disposes the subscription.
 */
using Assets.Scripts.ManageObject;
using Assets.Scripts.Platform;
using Assets.Scripts.UI.Popup;
using Assets.Scripts.UI.Popup.Profile;
using Assets.Scripts.Util;
using Assets.Scripts.Util.Display;
using Assets.TableData;
using System;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Popup.Tournament
{
    public class PayoutsView : MonoBehaviour
    {
        public ReuseComponent ListView;

        /// <summary>
        /// Holds the PrizePools subscription for the current tournament; null before the first
        /// UpdateTourney and after Dispose.
        /// </summary>
        private CompositeDisposable _disposable;
        /// <summary>
        /// The tournament being shown. UpdateItem reads awards from it, and its TourneyId lets
        /// repeat calls for the same tournament be skipped.
        /// </summary>
        private GameDataModels.Tourney.TourneyViewModel _tourneyViewModel;

        void Start()
        {

            this.ListView.UpdateItem = UpdateItem;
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
            // Passing the same tournament again, matched by TourneyId, keeps the existing
            // subscription and rows.
            if (_tourneyViewModel != null && _tourneyViewModel.TourneyId.Equals(tourneyViewModel.TourneyId))
                return;

            ListView.Clear();

            // The old subscription is disposed before the new bag is made, so the previous
            // tournament's prize changes stop resizing this list.
            this.Dispose();
            this._disposable = new CompositeDisposable();

            this._tourneyViewModel = tourneyViewModel;

            // ObserveEveryValueChanged polls Value each frame and compares by equality, so
            // assigning a new array triggers a resize; edits inside the same array do not.
            tourneyViewModel.PrizePools
                .ObserveEveryValueChanged(v => v.Value)
                .Subscribe(_ => 
                {
                    this.UpdatePayouts(tourneyViewModel);
                })
                .AddTo(this._disposable);

            this.UpdatePayouts(tourneyViewModel);
        }

        private void Dispose()
        {
            if (this._disposable == null)
                return;
            this._disposable.Dispose();
            this._disposable = null;
        }

        private void UpdatePayouts(GameDataModels.Tourney.TourneyViewModel tourneyViewModel)
        {
            // A null property, a null array and an empty array all give zero rows.
            if (tourneyViewModel.PrizePools == null || tourneyViewModel.PrizePools.Value == null || tourneyViewModel.PrizePools.Value.Length == 0)
            {
                this.ListView.SetCount(0);
                return;
            }

            this.ListView.SetCount(tourneyViewModel.PrizePools.Value.Length);
        }

        private void UpdateItem(int index, GameObject go)
        {
            ItemPayoutsView itemPayoutsView = go.GetComponent<ItemPayoutsView>();

            // Even indexes show Bg1 and odd ones show Bg2, which alternates the row backgrounds.
            // Index 0 is rank 1.
            if ((index % 2).Equals(0))
            {
                itemPayoutsView.Bg1.SetActive(true);
                itemPayoutsView.Bg2.SetActive(false);
            }
            else
            {
                itemPayoutsView.Bg1.SetActive(false);
                itemPayoutsView.Bg2.SetActive(true);
            }

            itemPayoutsView.Rank.text = (index + 1).ToString();
            // The award is a string. If it parses, it is truncated to long, so "1500.75" becomes
            // 1500 before formatting. If it does not parse, the row keeps whatever Prize text it
            // had.
            if (double.TryParse(_tourneyViewModel.PrizePools.Value[index].Award, out var prize)) 
                itemPayoutsView.Prize.text = StringTableHelper.CurrencyFormatString((long)prize, CurrencyFormat.All);
        }
    }
}
