/*
 * Lobby shop popup that closes through a throttled close button and, each time it is shown, asks
 * the notice web-view manager to check for notices tied to the shop page.
 */
using Assets.Scripts.ManageObject;
using Assets.Scripts.UI.Popup;
using Assets.Scripts.Util;
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.GameDataModels;

namespace Assets.Scripts.UI.Popup.Lobby
{
    public class UIPopupShopPc : LobbySub
    {
        [SerializeField] private UnityEngine.UI.Button CloseButton = null;
        [SerializeField] private Transform _hideCheckTransform = null;

        public override void Initialize()
        {
            base.Initialize();
            SetHideCheckTransform(_hideCheckTransform);

            // ThrottleFirst passes only the first click in each half-second window, so a rapid
            // double tap calls Hide once; the subscription ends with this game object.
            CloseButton.OnClickAsObservable()
                .ThrottleFirst(TimeSpan.FromSeconds(0.5))
                .Subscribe(_ => Hide())
                .AddTo(this.gameObject);
        }

        public override void Show(params object[] data)
        {
            base.Show(data);
            ManageObjectFacade.NoticeWebViewManager.CheckNotice(OpenType.Page, OpenPageType.Shop);
        }
    }
}
