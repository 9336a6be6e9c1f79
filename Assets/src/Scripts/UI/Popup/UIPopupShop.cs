/*
 * Lobby shop popup that keeps the ruby and chip labels in step with the hero model and puts one
 * copy of the shop prefab under its list container. Initialize wires the close button and the two
 * balance watchers, then builds the shop copy; OnEnable refreshes both labels straight from the
 * model whenever the object is enabled, and Show checks for shop-page notices.
 */
using Assets.Scripts.ManageObject;
using Assets.Scripts.UI.Popup;
using Assets.Scripts.Util;
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.GameDataModels;
using Assets.Scripts.UI.Popup.Lobby;

namespace Assets.Scripts.UI.Popup
{
    public class UIPopupShop : LobbySub
    {
        [SerializeField] private LobbyShop OriginShop = null;
        [SerializeField] private Button CloseButton = null;
        [SerializeField] private TextExtension Ruby = null;
        [SerializeField] private TextExtension Chip = null;
        [SerializeField] private Transform List = null;
        [SerializeField] private Transform _hideCheckTransform = null;

        public override void Initialize()
        {
            base.Initialize();
            SetHideCheckTransform(_hideCheckTransform);

            CloseButton.OnClickAsObservable()
                .Subscribe(_ => 
                {
                    Hide();
                })
                .AddTo(this.gameObject);

            // ObserveEveryValueChanged polls the selected Value once per frame and emits when it
            // changes, starting with the current value; AddTo ends the watch with this game
            // object.
            ManageObjectFacade.HeroModel.TotalBalance
                .ObserveEveryValueChanged(v => v.Value)
                .Subscribe(_ => Chip.text = StringTableHelper.CurrencyFormatString(ManageObjectFacade.HeroModel.TotalBalance.Value))
                .AddTo(this.gameObject);

            ManageObjectFacade.HeroModel.Ruby
                .ObserveEveryValueChanged(v => v.Value)
                .Subscribe(_ => Ruby.text = ManageObjectFacade.HeroModel.Ruby.Value.ToString())
                .AddTo(this.gameObject);

            InstantiateShop();
        }

        public override void Show(params object[] data)
        {
            base.Show(data);
            ManageObjectFacade.NoticeWebViewManager.CheckNotice(OpenType.Page, OpenPageType.Shop);
        }

        private void OnEnable()
        {
            Ruby.text = ManageObjectFacade.HeroModel.Ruby.Value.ToString();
            Chip.text = StringTableHelper.CurrencyFormatString(ManageObjectFacade.HeroModel.TotalBalance.Value);
        }

        void InstantiateShop()
        {
            var _shop = Instantiate(OriginShop);
            _shop.name = OriginShop.name;
            // SetParent keeps world position by default, so scale and local position are reset
            // right after to seat the copy at the container's origin; copying the name drops the
            // "(Clone)" suffix Unity adds.
            _shop.transform.SetParent(List);
            _shop.transform.localScale = Vector3.one;
            _shop.transform.localPosition = Vector3.zero;
            _shop.GetComponent<RectTransform>().sizeDelta = Vector2.one;
        }

    }


}
