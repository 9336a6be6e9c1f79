/*
 * Sign-up confirmation popup: Show formats the "SignupCompleteMsg" string-table entry with the
 * string passed as data[0] (the sign-up popups pass the email or the nickname), and both the close
 * and the OK button just hide it.
 */
using Assets.Scripts.ManageObject;
using Assets.Scripts.UI.Popup;
using Assets.Scripts.UI.Popup.SignUp;
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.GameDataModels;
using Assets.Scripts.UI.Popup.Lobby;
using Assets.Scripts.Util;

namespace Assets.Scripts.UI.Popup
{
    public class UIPopupSignupComplete : PopupSub
    {
        SignupCompleteView _signUpCompleteView;
        [SerializeField] private Transform _hideCheckTransform = null;

        #region Initialize
		
        public override void Initialize()
        {
            base.Initialize();
            SetHideCheckTransform(_hideCheckTransform);

            _signUpCompleteView = GetComponentInChildren<SignupCompleteView>();

            _signUpCompleteView.CloseButton.OnClickAsObservable()
                .Subscribe(_ => 
                {
                    Hide();
                })
                .AddTo(this.gameObject);

            _signUpCompleteView.OkButton.OnClickAsObservable()
                .Subscribe(_ => 
                {
                    Hide();
                })
                .AddTo(this.gameObject);
        }
		
        #endregion

        public override void Show(params object[] data)
        {
            base.Show(data);

            // Without an argument the message has no value to show, so the popup hides instead.
            if (data == null || data.Length < 1)
            {
                Hide();
                return;
            }

            // data[0] has to be a string; any other type makes this cast throw.
            var userId = (string)data[0];
            _signUpCompleteView.MsgText.text = StringTableHelper.FromStringTable("SignupCompleteMsg", userId);
        }
    }
}
