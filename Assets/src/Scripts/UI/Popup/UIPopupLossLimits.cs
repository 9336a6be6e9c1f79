using System;
using Assets.Scripts.ManageObject;
using Assets.Scripts.Services;
using Assets.Scripts.UI.Popup.PopupView;
using UniRx;
using UnityEngine;

namespace Assets.Scripts.UI.Popup
{
    /// <summary>
    /// The daily loss limit seen from a table: the limit, today's result and what remains. Show
    /// takes the user id, the table id and the table's sender, and asks the table for the current
    /// figures; the reply lands on the hero model.
    /// </summary>
    public class UIPopupLossLimits : PopupSub
    {
        [SerializeField] private Transform _hideCheckTransform;
        [SerializeField] private LossLimitsView _lossLimitsView;

        public override void Initialize()
        {
            base.Initialize();
            SetHideCheckTransform(_hideCheckTransform);

            _lossLimitsView.CloseButton.OnClickAsObservable().Subscribe(_ => Hide()).AddTo(gameObject);
            _lossLimitsView.OkButton.OnClickAsObservable().Subscribe(_ => Hide()).AddTo(gameObject);
        }

        public override void Show(params object[] data)
        {
            base.Show(data);
            _lossLimitsView.Initialize();

            // The last known figures show at once and are replaced when the reply changes them.
            ManageObjectFacade.HeroModel.MaxDailyLoss.Subscribe(_ => UpdateView()).AddTo(CancelerObject);
            ManageObjectFacade.HeroModel.DailyWinLoss.Subscribe(_ => UpdateView()).AddTo(CancelerObject);

            var sender = data.Length > 2 ? data[2] as SocketClientProtocolTableSender : null;
            if (sender != null)
            {
                sender.GetDailyWinLoss((Guid)data[0], (Guid)data[1]);
            }
        }

        private void UpdateView()
        {
            _lossLimitsView.SetDailyWinloss(ManageObjectFacade.HeroModel.MaxDailyLoss.Value, ManageObjectFacade.HeroModel.DailyWinLoss.Value);
        }
    }
}
