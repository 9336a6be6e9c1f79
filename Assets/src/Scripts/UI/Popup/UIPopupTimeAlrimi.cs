/*
 * Lets the user choose an alarm lead time: 30 minutes, 60 minutes or none. The popup edits a
 * ReactiveProperty<int> that the caller passes in. Show reads the property's value and turns on
 * the matching toggle. OK reads the toggle group's active toggle, writes 60, 30 or 0 back into
 * that same property, then hides. Close hides without writing, so the caller's value stays
 * unchanged.
 */
using Assets.Scripts.Services;
using Assets.Scripts.UI.Popup.Lobby;
using Assets.Scripts.UI.Popup.PopupView;
using Assets.Scripts.Util;
using UniRx;
using UnityEngine;
using System.Linq;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Popup
{
    public class UIPopupTimeAlrimi : LobbySub
    {
        private TimeAlrimiView _timeAlrimiView;

        [SerializeField]
        private Transform _hideCheckTransform;

        /// <summary>
        /// This is the caller's own property object, not a copy. Setting Value here notifies the
        /// caller's subscribers directly.
        /// </summary>
        private ReactiveProperty<int> _alrimiTime;

        public override void Initialize()
        {
            base.Initialize();
            this.SetHideCheckTransform(this._hideCheckTransform);

            this._timeAlrimiView = GetComponentInChildren<TimeAlrimiView>();

            this._timeAlrimiView.OkButton.onClick.AsObservable()
                .Subscribe(_ =>
                {
                    // FirstOrDefault returns null when no toggle in the group is on. Null matches
                    // neither branch, so it ends up as 0.
                    Toggle activeToggle = this._timeAlrimiView.ToggleGroup.ActiveToggles().FirstOrDefault();

                    if (activeToggle == _timeAlrimiView.Alrimi1Hour)
                    {
                        this._alrimiTime.Value = 60;
                    }
                    else if (activeToggle == _timeAlrimiView.Alrimi30Min)
                    {
                        this._alrimiTime.Value = 30;
                    }
                    else
                    {
                        this._alrimiTime.Value = 0;
                    }

                    this.Hide();
                })
                .AddTo(gameObject);

            this._timeAlrimiView.CloseButton.onClick.AsObservable()
                .Subscribe(_ =>
                {
                    this.Hide();
                })
                .AddTo(gameObject);
        }

        public override void Show(params object[] data)
        {
            base.Show(data);

            if (data.Length < 1 || data[0] == null)
            {
                this.Hide();
                return;
            }

            this._alrimiTime = (ReactiveProperty<int>)data[0];

            // Only 30 and 60 have their own toggle. Any other value, such as 0 or 45, turns on the
            // no-use toggle.
            switch (this._alrimiTime.Value)
            {
                case 30:
                    this._timeAlrimiView.Alrimi30Min.isOn = true;
                    break;
                case 60:
                    this._timeAlrimiView.Alrimi1Hour.isOn = true;
                    break;
                default:
                    this._timeAlrimiView.AlrimiNoUse.isOn = true;
                    break;
            }
        }

        public override void Hide()
        {
            base.Hide();
        }
    }

}
