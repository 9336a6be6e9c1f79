/*
 * Builds the setting form once in Initialize from its prefab under _settingContent and wires
 * Create, Cancel and Close; each Show resets the form. OnCreate checks the title and bad words,
 * prepares the optional cover picture and sends one request, then hides without waiting for a
 * reply.
 */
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
    /// Creates a private table (PC): the PC table setting form in its Create layout, filled with
    /// the defaults; Create sends CreatePrivateTable with the ids of the chosen entries.
    /// </summary>
    public class UIPopupPurchaseTablePc : LobbySub
    {
        [SerializeField] private Transform _hideCheckTransform;
        [SerializeField] private Transform _settingContent;

        private PrivateTableSettingPc _tableSetting;

        public override void Initialize()
        {
            base.Initialize();
            SetHideCheckTransform(_hideCheckTransform);

            // Created once per popup and reused on every showing.
            var go = Instantiate(ResourcesLoadExtensions.Load<GameObject>(PrivateTableSettingPc.PrefabPath));
            go.transform.SetParent(_settingContent);
            go.transform.localScale = Vector3.one;
            _tableSetting = go.GetComponent<PrivateTableSettingPc>();
            _tableSetting.ViewType = PrivateTableSettingPc.PrivateTableSettingViewType.Create;

            _tableSetting.CreateButton.OnClickAsObservable().Subscribe(_ => OnCreate()).AddTo(gameObject);
            _tableSetting.CancelButton.OnClickAsObservable().Subscribe(_ => Hide()).AddTo(gameObject);
            _tableSetting.CloseButton.OnClickAsObservable().Subscribe(_ => Hide()).AddTo(gameObject);
        }

        public override void Show(params object[] data)
        {
            base.Show(data);
            // Refilled on every showing, so values from an earlier attempt do not carry over.
            _tableSetting.SetData(null);
        }

        private void OnCreate()
        {
            var title = _tableSetting.TitleInput.text;
            var topic = _tableSetting.TopicInput.text;
            // An empty title takes focus and nothing is sent; the topic may be empty.
            if (string.IsNullOrEmpty(title))
            {
                _tableSetting.TitleInput.Select();
                return;
            }

            // A bad word in either text shows an alert and keeps the popup open.
            if (BadWordTableHelper.CheckBadWord(title) || BadWordTableHelper.CheckBadWord(topic))
            {
                SystemAlert.SetMessage("AlertLabel", "BadWordDescription", ButtonType.Ok).SetDialog(DialogType.Modal);
                return;
            }

            // Cover 0 is the custom picture, sent as a 200x200 PNG.
            byte[] coverImage = null;
            if (_tableSetting.SelectCoverIndex == 0)
            {
                // The resized texture is freed once its PNG bytes are taken; every other cover
                // sends null.
                var resized = _tableSetting.CoverImage.sprite.texture.ResizeTexture(200, 200);
                coverImage = resized.EncodeToPNG();
                Destroy(resized);
            }

            // A public table lets players in without the host's approval.
            SocketClientProtocolSender.Instance.CreatePrivateTable(_tableSetting.SelectCoverIndex, coverImage, _tableSetting.CurrentBlind.Id,
                _tableSetting.CurrentFee.Id, _tableSetting.CurrentBuyInMax.Id, _tableSetting.CurrentBuyInMin.Id,
                title, topic, _tableSetting.CurrentPublic.Value, _tableSetting.CurrentGameType.Value,
                _tableSetting.CurrentMaxPlayer.Id, _tableSetting.CurrentTimeBetting.Id);
            // Hides right after sending; the reply is not awaited here.
            Hide();
        }
    }
}
