/*
 * Shows one row of the hand-history list: winners, total pot, profit and hole cards taken from a
 * HandHistoryViewModel. SetData can be called again on the same row. It disposes the previous
 * info-button and selection subscriptions before binding the new model, so handlers never stack.
 * The info button opens the hand-history sub-popup for the stored model, and the model's Selected
 * stream drives the highlight object.
 */
using System;
using Assets.Scripts.Common;
using Assets.Scripts.ManageObject;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.UI.Popup.HandHistory;
using Assets.Scripts.Util;
using UniRx;
using UnityEngine;
using Debug = Assets.Scripts.Util.Debug;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Item
{
    public class UIItemHandHistory: MonoBehaviour
    {
        public global::Assets.Scripts.Util.TextExtension WinnerNickName;
        public global::Assets.Scripts.Util.TextExtension WinnerSubNickName;
        public GameObject WinnerMore;
        public global::Assets.Scripts.Util.TextExtension TotalPot;
        public global::Assets.Scripts.Util.TextExtension Profit;
        public Button InfoButton;
        public GameObject Selected;
        public Color HeroColor;

        /// <summary>
        /// Kept so the next SetData can dispose them; they are not tied to the GameObject's
        /// lifetime.
        /// </summary>
        private IDisposable _disposableButton;
        private IDisposable _disposableSelect;
        private HandHistoryViewModel _handHistoryViewModel;
        public UIItemShowCard ShowCard;

        public void SetData(HandHistoryViewModel handHistoryViewModel)
        {
            _handHistoryViewModel = handHistoryViewModel;

            if (_disposableButton != null)
            {
                _disposableButton.Dispose();
                _disposableButton = null;
            }

            if (_disposableSelect != null)
            {
                _disposableSelect.Dispose();
                _disposableSelect = null;
            }

            _disposableButton = InfoButton.onClick.AsObservable().Subscribe(rhs =>
            {
                Debug.Log("[test] InfoButton");
                var acDataHelper = NonMonoInstance<ServiceProvider>.Instance;
                // When the project version is TwoacePc, this row's GameObject is passed to the
                // popup along with the model.
                if (acDataHelper.ProjectVersion.Equals(ProjectVersion.TwoacePc))
                {
                    ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.HandHistory, gameObject, _handHistoryViewModel);
                }
                else
                {
                    ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.HandHistory, _handHistoryViewModel);
                }
                
            });

            _disposableSelect = _handHistoryViewModel.Selected.Subscribe(on =>
            {
                // A null highlight object is skipped, but the subscription still runs.
                if (Selected != null)
                {
                    Selected.gameObject.SetActive(on);
                }
            });

            // With no winners the name label keeps whatever text it had before.
            if (_handHistoryViewModel.WinnerNickNames.Count >= 1)
            {
                WinnerNickName.text = _handHistoryViewModel.WinnerNickNames[0];
                WinnerNickName.color = Color.white;
                if (ManageObjectFacade.HeroModel.NickName.Equals(WinnerNickName.text))
                {
                    WinnerNickName.color = HeroColor;
                }
            }

            if (_handHistoryViewModel.WinnerNickNames.Count >= 2)
            {
                WinnerSubNickName.gameObject.SetActive(true);
                // The sub-label counts the extra winners; for example, three winners show "+2
                // player".
                WinnerSubNickName.text = string.Format("+{0} player", _handHistoryViewModel.WinnerNickNames.Count - 1);
                WinnerSubNickName.color = Color.white;
                if (ManageObjectFacade.HeroModel.NickName.Equals(WinnerSubNickName.text))
                {
                    WinnerSubNickName.color = HeroColor;
                }
            }
            else
            {
                WinnerSubNickName.gameObject.SetActive(false);
            }

            // The extra-winners marker is always hidden here.
            WinnerMore.SetActive(false);

            var profit = _handHistoryViewModel.Profit;

            TotalPot.gameObject.SetActive(true);
            Profit.gameObject.SetActive(true);
            // Virtual-chip hands use the virtual-currency formatter and others the real-currency
            // one, both in contracted form. Profit is shown in parentheses with a leading plus
            // sign.
            TotalPot.text = string.Format("{0}", _handHistoryViewModel.IsVirtualChip
                ? StringTableHelper.VirtualCurrencyFormatString(_handHistoryViewModel.TotalPot,
                    CurrencyFormat.Contraction)
                : StringTableHelper.CurrencyFormatString(_handHistoryViewModel.TotalPot, CurrencyFormat.Contraction));
            Profit.text = string.Format("(+{0})", _handHistoryViewModel.IsVirtualChip
                ? StringTableHelper.VirtualCurrencyFormatString(profit, CurrencyFormat.Contraction)
                : StringTableHelper.CurrencyFormatString(profit, CurrencyFormat.Contraction));

            ShowCard.SetCard(_handHistoryViewModel.GameType, _handHistoryViewModel.HoleCards, true);
        }

    }
}
