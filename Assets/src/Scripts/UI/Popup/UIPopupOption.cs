/*
 * Builds the mobile options popup. Initialize finds the child OptionView and subscribes to each
 * control. Each handler writes its value into ManageObjectFacade.LastSettingInfoModel.GameOption
 * and applies any side effect, such as sound, card sprites or the time zone service. Show copies
 * the stored values back into the controls and rebuilds the time zone dropdown, so Initialize must
 * run before Show. Every subscription is tied to this gameObject through AddTo.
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
    public class UIPopupOption : LobbySub
    {
        /// <summary>
        /// Passed to the base class through SetHideCheckTransform during Initialize.
        /// </summary>
        [SerializeField]
        private Transform _hideCheckTransform;

        /// <summary>
        /// Null until Initialize runs, and every later line uses it without a null check.
        /// </summary>
        private OptionView _optionView;
        public override void Initialize()
        {
            base.Initialize();
            SetHideCheckTransform(_hideCheckTransform);
            // Takes the first OptionView on this object or its children.
            _optionView = GetComponentInChildren<OptionView>();
            // 추가 2020.10.30
            _optionView.LanguageOption.InitLanguageFlagSet();
            // optionView  버튼들의 Event 처리
            _optionView.ButtonClose.onClick.AsObservable().Subscribe(_ => Hide()).AddTo(this.gameObject);
            // Besides storing the value, the sound manager is told straight away, so background
            // music changes while the popup is open.
            _optionView.OptionBgmOn.IsOnToggle.onValueChanged.AsObservable().Subscribe(isOn =>
            {
                ManageObjectFacade.LastSettingInfoModel.GameOption.BgmOn = isOn;
                ManageObjectFacade.SoundManager.BackGroundMugicPlayOptionChanged(isOn);
            }).AddTo(this.gameObject);
            _optionView.OptionSoundEffectOn.IsOnToggle.onValueChanged.AsObservable().Subscribe(isOn =>
            {
                ManageObjectFacade.LastSettingInfoModel.GameOption.SoundEffectOn = isOn;
            }).AddTo(this.gameObject);
            _optionView.OptionVibrationOn.IsOnToggle.interactable = true;
            _optionView.OptionVibrationOn.IsOnToggle.onValueChanged.AsObservable().Subscribe(isOn =>
            {
                // Turning the option on vibrates the device once, and turning it off does nothing
                // extra.
                if (isOn)
                {
                    Handheld.Vibrate();
                }

                ManageObjectFacade.LastSettingInfoModel.GameOption.VibratorOn = isOn;
            }).AddTo(this.gameObject);
            _optionView.OptionColorDeckOn.IsOnToggle.onValueChanged.AsObservable().Subscribe(isOn =>
            {
                ManageObjectFacade.LastSettingInfoModel.GameOption.ColorDeckOn = isOn;
                // The sprite pool is refreshed so the cards match the chosen color setting.
                ManageObjectFacade.SpritePool.UpdateCardSprites(isOn);
            }).AddTo(this.gameObject);
            _optionView.LogoutButton.onClick.AsObservable().Subscribe(_ =>
            {
                LobbySceneManager.QuitApplicationAsk();
                // The popup is hidden right after the quit prompt is requested.
                Hide();
            }).AddTo(this.gameObject);
            _optionView.ChangePasswordButton.onClick.AsObservable().Subscribe(_ =>
                {
                    // When IsInternalInterlocking is true, an in-app ChangePassword sub-popup
                    // opens. Otherwise ChangePasswordUrl is opened outside the app.
                    if (ManageObjectFacade.ClientConfigModel.IsInternalInterlocking)
                    {
                        ManageObjectFacade.FlowManager.AddSubPopup(Scripts.UI.PopupStyle.ChangePassword);
                    }
                    else
                    {
                        Application.OpenURL(ManageObjectFacade.ClientConfigModel.ChangePasswordUrl);
                    }
                }).AddTo(this.gameObject);

            // Runs on every Update, so the clock refreshes each frame. For example, 03:00 UTC with
            // an offset of +9 hours shows 12:00.
            this.UpdateAsObservable().Subscribe(_ =>
            {
                if (_optionView.CurrentTime != null)
                {
                    _optionView.CurrentTime.text = StringTimeLocale.GetMonthDayDateCultureTimeString(DateTime.UtcNow + ManageObjectFacade.TimeZoneService.Offset);
                }
            }).AddTo(this.gameObject);
            // The dropdown index itself is passed to SetTimeZoneOffset and stored, so it must
            // match the order of the list built in SetTimeZoneList.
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

        public override void Show(params object[] data)
        {
            base.Show(data);
            // Setting a Toggle's isOn to a new value fires onValueChanged, so these lines run the
            // handlers above. For example, if the stored VibratorOn is true and the toggle is off,
            // the device vibrates.
            _optionView.OptionBgmOn.IsOnToggle.isOn = ManageObjectFacade.LastSettingInfoModel.GameOption.BgmOn;
            _optionView.OptionSoundEffectOn.IsOnToggle.isOn = ManageObjectFacade.LastSettingInfoModel.GameOption.SoundEffectOn;
            _optionView.OptionVibrationOn.IsOnToggle.isOn = ManageObjectFacade.LastSettingInfoModel.GameOption.VibratorOn;
            _optionView.OptionColorDeckOn.IsOnToggle.isOn = ManageObjectFacade.LastSettingInfoModel.GameOption.ColorDeckOn;
            // Changing the dropdown value here also fires the TimeZone handler, which updates the
            // service offset.
            SetTimeZoneList();
        }

        private void SetTimeZoneList()
        {
            if (_optionView.TimeZone == null)
            {
                return;
            }

            _optionView.TimeZone.gameObject.SetActive(true);
            // Options are cleared first so that repeated Show calls do not append the list again.
            _optionView.TimeZone.ClearOptions();

            var timeZoneOffsetDescription = ManageObjectFacade.TimeZoneService.GetTimeZoneOffsetDescriptionList();

            _optionView.TimeZone.AddOptions(timeZoneOffsetDescription);
            // The stored index is read before the assignment below, because that assignment can
            // fire the handler that overwrites GameOption.TimeZone.
            var storedTimeZone = ManageObjectFacade.LastSettingInfoModel.GameOption.TimeZone;
            _optionView.TimeZone.value = ManageObjectFacade.LastSettingInfoModel.GameOption.TimeZone;

            // -1 means no zone was stored. The system's current UTC offset is then mapped to a
            // dropdown index, for example +09:00 on a machine set to nine hours ahead.
            if (storedTimeZone.Equals(-1))
            {
                var timeZone = TimeZone.CurrentTimeZone;
                var currentOffSet = timeZone.GetUtcOffset(DateTime.Now);
                _optionView.TimeZone.value = ManageObjectFacade.TimeZoneService.GetTimeZoneIndex(currentOffSet);
            }
        }

        private void SetVersionText()
        {
            // Views without a version label skip this step.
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
