using System;
using Assets.Scripts.Common;
using Assets.Scripts.ManageObject;
using Assets.Scripts.PrefabsSource;
using Assets.Scripts.Services;
using Assets.Scripts.UI.Popup.PrivateTable;
using Assets.Scripts.Util;
using SA.Common.Models;
using UniRx;
using UnityEngine;

namespace Assets.Scripts.UI.Popup
{
    /// <summary>
    /// Creates a private table (mobile): the table setting form in its Create layout, the cover
    /// chosen through the custom image popup, and Create sends CreatePrivateTable with the ids of
    /// the chosen blind, fee, buy-ins, seats and betting time.
    /// </summary>
    public class UIPopupPurchaseTable : LobbySub
    {
        [SerializeField] private Transform _hideCheckTransform;
        [SerializeField] private Transform _settingContent;

        private readonly PrivateTableSettingMediator _settingMediator = new PrivateTableSettingMediator();
        private PrivateTableSetting _tableSetting;

        /// <summary>
        /// Cover 0 is a custom picture, any other id a preset cover.
        /// </summary>
        private int _coverImageId = 1;

        public override void Initialize()
        {
            base.Initialize();
            SetHideCheckTransform(_hideCheckTransform);

            var go = Instantiate(ResourcesLoadExtensions.Load<GameObject>(PrivateTableSetting.PrefabPath));
            go.transform.SetParent(_settingContent);
            go.transform.localScale = Vector3.one;
            _tableSetting = go.GetComponent<PrivateTableSetting>();
            _tableSetting.ViewType = PrivateTableSetting.PrivateTableSettingViewType.Create;
            _settingMediator.TableSetting = _tableSetting;

            _tableSetting.CloseAndCreateButton.OnClickAsObservable().Subscribe(_ => OnCreate()).AddTo(gameObject);
            _tableSetting.CameraButton.OnClickAsObservable().Subscribe(_ =>
            {
                ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.CustomImageSelect, ResourceManager.LoadSpriteAtlas(AtlasName.PrivateTableCover), (Action<int, Sprite>)SelectImage, _coverImageId);
            }).AddTo(gameObject);
        }

        public override void Show(params object[] data)
        {
            base.Show(data);
            _settingMediator.OnShow();
            _tableSetting.LevelType = PrivateTableSetting.PrivateTableSettingLevelType.Normal;
            _tableSetting.SetLayout(true);
            SelectImage(1, ManageObjectFacade.SpritePool.GetCoverImageSprite(1));
        }

        public override void Hide()
        {
            _settingMediator.OnHide();
            base.Hide();
        }

        private void SelectImage(int selectIndex, Sprite sprite)
        {
            _tableSetting.CustomImage.sprite = sprite;
            _coverImageId = selectIndex;
        }

        private void OnCreate()
        {
            var title = _settingMediator.GetTitleText();
            var topic = _settingMediator.GetTopicText();
            if (string.IsNullOrEmpty(title))
            {
                _tableSetting.TitleInput.Select();
                return;
            }

            if (BadWordTableHelper.CheckBadWord(title) || BadWordTableHelper.CheckBadWord(topic))
            {
                SystemAlert.SetMessage("AlertLabel", "BadWordDescription", ButtonType.Ok).SetDialog(DialogType.Modal);
                return;
            }

            // A custom cover is sent as a 200x200 PNG; a preset only by its id.
            byte[] coverImage = null;
            if (_coverImageId == 0)
            {
                var resized = _tableSetting.CustomImage.sprite.texture.ResizeTexture(200, 200);
                coverImage = resized.EncodeToPNG();
                Destroy(resized);
            }

            // The approval toggle is the inverse of auto-register.
            SocketClientProtocolSender.Instance.CreatePrivateTable(_coverImageId, coverImage, _settingMediator.GetBlindValue().Id,
                _settingMediator.GetFeeValue().Id, _settingMediator.GetAdvancedBuyInMaxValue().Id, _settingMediator.GetAdvancedBuyInMinValue().Id,
                title, topic, !_settingMediator.GetApproval(), _settingMediator.GetGameType(),
                _settingMediator.GetMaxPlayerValue().Id, _settingMediator.GetTimeBettingValue().Id);
            Hide();
        }
    }
}
