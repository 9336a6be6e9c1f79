/*
 * Builds the PC options popup, following the same flow as the mobile version but with
 * OptionViewPc. It has only sound effect, color deck, time zone and language controls. Background
 * music is forced on in Initialize rather than exposed as an option. Show writes the stored
 * GameOption values into the controls and rebuilds the time zone dropdown.
 */
using Assets.Scripts.Lobby;
using Assets.Scripts.ManageObject;
using Assets.Scripts.UI.Popup.Lobby;
using Assets.Scripts.UI.Popup.Option;
using Assets.Scripts.Util;
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Popup
{
    /// <summary>
    /// 옵션 팝업을 조작하는 클래스
    /// </summary>
    public class UIPopupOptionPc : LobbySub
    {
        [SerializeField, Header("[PopupGroup]")]
        private Transform _hideCheckTransform;

        /// <summary>
        /// Found among the children in Initialize and used afterwards without a null check.
        /// </summary>
        private OptionViewPc _optionView;
        public override void Initialize()
        {
            base.Initialize();
            SetHideCheckTransform(_hideCheckTransform);
            _optionView = GetComponentInChildren<OptionViewPc>();
            // 추가 2020.10.30
            _optionView.LanguageOption.InitLanguageFlagSet();
            // optionView  버튼들의 Event 처리
            ManageObjectFacade.LastSettingInfoModel.GameOption.BgmOn = true;
            ManageObjectFacade.SoundManager.BackGroundMugicPlayOptionChanged(true);
            _optionView.ButtonClose.onClick.AsObservable().Subscribe(_ => Hide()).AddTo(this.gameObject);
            // These controls expose onValueChanged and Value directly, rather than through an
            // IsOnToggle.
            _optionView.OptionSoundEffectOn.onValueChanged.AsObservable().Subscribe(isOn =>
            {
                ManageObjectFacade.LastSettingInfoModel.GameOption.SoundEffectOn = isOn;
            }).AddTo(this.gameObject);
            _optionView.OptionColorDeckOn.onValueChanged.AsObservable().Subscribe(isOn =>
            {
                ManageObjectFacade.LastSettingInfoModel.GameOption.ColorDeckOn = isOn;
                // The card sprites are refreshed to match the color deck choice.
                ManageObjectFacade.SpritePool.UpdateCardSprites(isOn);
            }).AddTo(this.gameObject);
            this.UpdateAsObservable().Subscribe(_ =>
            {
                if (_optionView.CurrentTime != null)
                {
                    // Unlike the mobile popup, the displayed time comes from
                    // TimeZoneService.GetLocalToTimeZoneTime and is refreshed each frame.
                    _optionView.CurrentTime.text = StringTimeLocale.GetMonthDayDateCultureTimeString(ManageObjectFacade.TimeZoneService.GetLocalToTimeZoneTime());
                }
            }).AddTo(this.gameObject);
            _optionView.TimeZone.onValueChanged.AsObservable().Subscribe(value =>
            {
                // The dropdown index is sent to the service and also stored as the setting.
                ManageObjectFacade.TimeZoneService.SetTimeZoneOffset(value);
                ManageObjectFacade.LastSettingInfoModel.GameOption.TimeZone = value;
            }).AddTo(this.gameObject);
            _optionView.TimeZone.onValueChanged.AsObservable().Subscribe(value =>
            {
                ManageObjectFacade.TimeZoneService.SetTimeZoneOffset(value);
                ManageObjectFacade.LastSettingInfoModel.GameOption.TimeZone = value;
            }).AddTo(this.gameObject);

            // 추가 2020.10.30
            _optionView.LanguageOption.BindingValueChanged(_optionView.LanguageDropdown);
            _optionView.LanguageOption.SetLanguageList(_optionView.LanguageDropdown);
            SetVersionText();
        }

        /// <summary>
        /// 팝업이 보이도록 만든다.
        /// </summary>
        /// <param name="data"></param>
        public override void Show(params object[] data)
        {
            base.Show(data);
            // The controls are synced from the stored settings on every Show.
            _optionView.OptionSoundEffectOn.Value = ManageObjectFacade.LastSettingInfoModel.GameOption.SoundEffectOn;
            _optionView.OptionColorDeckOn.Value = ManageObjectFacade.LastSettingInfoModel.GameOption.ColorDeckOn;
            SetTimeZoneList();
        }

        private void SetTimeZoneList()
        {
            if (_optionView.TimeZone == null)
            {
                return;
            }

            _optionView.TimeZone.gameObject.SetActive(true);
            // The options are cleared so that repeated Show calls do not duplicate entries.
            _optionView.TimeZone.ClearOptions();

            var timeZoneOffsetDescription = ManageObjectFacade.TimeZoneService.GetTimeZoneOffsetDescriptionList();

            _optionView.TimeZone.AddOptions(timeZoneOffsetDescription);
            // The stored value is read before the assignment below, which can fire the TimeZone
            // handlers and overwrite the setting.
            var storedTimeZone = ManageObjectFacade.LastSettingInfoModel.GameOption.TimeZone;
            _optionView.TimeZone.value = ManageObjectFacade.LastSettingInfoModel.GameOption.TimeZone;

            // -1 means nothing was stored, so the index is taken from the system's current UTC
            // offset.
            if (storedTimeZone.Equals(-1))
            {
                var timeZone = TimeZone.CurrentTimeZone;
                var currentOffSet = timeZone.GetUtcOffset(DateTime.Now);
                _optionView.TimeZone.value = ManageObjectFacade.TimeZoneService.GetTimeZoneIndex(currentOffSet);
            }
        }

        private void SetVersionText()
        {
            // A view without a version label leaves nothing to fill in.
            if (_optionView.VersionText == null)
            {
                return;
            }
            else
            {
                _optionView.VersionText.text =
                    // 패치버전표시안하도록 수정
                    ManageObjectFacade.ClientConfigModel.GetVersionText(1);
            }
        }
    }
}
