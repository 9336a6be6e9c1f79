/*
 * Shows a localized alert dialog built from a prefab, with Cancel, OK and close buttons, an
 * optional auto-close countdown and an optional type tag. Every public SetMessage overload fills
 * in defaults and ends in the eight-argument one. That method first closes any open alert with the
 * same title and message keys, then locks lobby swiping, loads the prefab and sets up the buttons,
 * text, timer and type in that order. Each instance adds itself to a static list in Awake and
 * leaves it in DestroyDialog, and the static helpers find, return or close alerts through that
 * list. Button clicks and the timer both close the alert before they invoke the caller's callback.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Assets.Scripts.ManageObject;
using Assets.Scripts.Util;
using Assets.Scripts.Util.Display;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Debug = Assets.Scripts.Util.Debug;

namespace Assets.Scripts.PrefabsSource
{
    public class SystemAlert : DialogAbstruct
    {
        /// <summary>
        /// Resources path passed to LoadPrefabAndComponent for each new alert.
        /// </summary>
        private const string AlertPath = "System/Alert/SystemAlert";
        /// <summary>
        /// Open alerts in creation order. LastAlert and LastClose use the end of this list, while
        /// GetSystemAlert and DestroyDialog(SystemAlertType) take the first match from its start.
        /// </summary>
        private static readonly Collection<SystemAlert> SystemAlerts = new Collection<SystemAlert>();
        public GameObject DimGameObject;
        public TextExtension TitleText;
        public TextExtension MessageText;
        public Button CloseButton;
        public Button CancelButton;
        public Button OkButton;
        public Slider ProgressSlider;

        private string _title;
        private string _message;
        private SystemAlertType _alertType;

        private void Awake()
        {
            // Starts non-modal, so the dim layer stays hidden until a caller switches the dialog
            // to Modal.
            SetDialog(DialogType.Modeless);
            SystemAlerts.Add(this);
        }

        /// <summary>
        /// The text values are string-table keys, not display text. A component with no
        /// TextExtension child keeps its prefab label.
        /// </summary>
        private static void SetComponentTxt(Component button, string str)
        {
            var buttonText = button.GetComponentInChildren<TextExtension>();
            if (buttonText  == null)
                return;

            buttonText.text = StringTableHelper.FromStringTable(str);
        }

        /// <summary>
        /// For Cancel and Ok the custom label comes from buttonNams[0]. For All, index 0 labels
        /// Cancel and index 1 labels OK, so the array needs two entries there. A buttonType that
        /// matches no case leaves button visibility as the prefab set it.
        /// </summary>
        private void SetButton(ButtonType buttonType, string[] buttonNams = null, CallBack callBack = null)
        {
            switch (buttonType)
            {
                case ButtonType.Cancel:
                    CancelButton.gameObject.SetActive(true);
                    OkButton.gameObject.SetActive(false);
                    SetComponentTxt(CancelButton, (buttonNams != null) ? buttonNams[0] : "ButtonCancel");
                    break;
                case ButtonType.Ok:
                    CancelButton.gameObject.SetActive(false);
                    OkButton.gameObject.SetActive(true);
                    SetComponentTxt(OkButton, (buttonNams != null) ? buttonNams[0] : "ButtonOK");
                    break;
                case ButtonType.All:
                    CancelButton.gameObject.SetActive(true);
                    OkButton.gameObject.SetActive(true);
                    SetComponentTxt(CancelButton, (buttonNams != null) ? buttonNams[0] : "ButtonCancel");
                    SetComponentTxt(OkButton, (buttonNams != null) ? buttonNams[1] : "ButtonOK");
                    break;
            }

            // All three buttons get listeners whatever the button type, and the close button
            // reports Cancel. Each handler destroys the dialog before the callback runs, so by
            // then this alert is already out of SystemAlerts. AddTo ends the subscriptions
            // together with the alert's GameObject.
            CancelButton
                .onClick.AsObservable()
                .Subscribe(_ =>
                {
                    DestroyDialog();

                    if (callBack != null)
                        callBack(ButtonType.Cancel, false);
                })
                .AddTo(gameObject);

            OkButton
                .onClick.AsObservable()
                .Subscribe(_ =>
                {
                    DestroyDialog();

                    if (callBack != null)
                        callBack(ButtonType.Ok, false);
                })
                .AddTo(gameObject);

            CloseButton
                .onClick.AsObservable()
                .Subscribe(_ =>
                {
                    DestroyDialog();

                    if (callBack != null)
                        callBack(ButtonType.Cancel, false);
                })
                .AddTo(gameObject);
        }

        private void SetText(string title, string message, object[] arg = null)
        {
            // The raw keys are kept, with the title possibly null, because GetSystemAlert compares
            // these and not the translated text. A null title still displays the AlertLabel entry.
            _title = title;
            _message = message;
            TitleText.text = StringTableHelper.FromStringTable(title ?? "AlertLabel");
            // messageValues fill the message's placeholders through StringTableHelper.
            MessageText.text = StringTableHelper.FromStringTable(message, arg);
        }

        private void SetTimer(TimeSpan timeSpan, CallBack callBack = null)
        {
            // TimeSpan.Zero is the default of the overloads that take no time. It hides the
            // countdown, and the alert never auto-closes.
            if (timeSpan.Equals(TimeSpan.Zero))
            {
                ProgressSlider.gameObject.SetActive(false);
            }
            else
            {
                ProgressSlider.gameObject.SetActive(true);
                // Tweens the slider linearly from 1 down to 0 over the whole span; with 5 seconds
                // it reads 0.5 after 2.5 seconds. On completion the alert closes and the callback
                // gets Cancel with isTimeOut true, which lets callers tell a timeout from a click.
                TweenUtil.ValueTo(gameObject, 1, 0, (float)timeSpan.TotalSeconds,
                    (object update) => { ProgressSlider.value = (float)update; }, iTween.EaseType.linear)
                    .SetCallback(() =>
                    {
                        Debug.Log("Auto Close");
                        DestroyDialog();

                        if (callBack != null)
                            callBack(ButtonType.Cancel, true);
                    });
            }
        }

        private void SetAlertType(SystemAlertType type)
        {
            // Stored only for lookup by the static DestroyDialog(SystemAlertType).
            this._alertType = type;
        }

        #region Interface

        /// <summary>
        /// This is the expanded params form, and it always gives a single OK button. A call whose
        /// third argument is a ButtonType binds to the overloads below instead.
        /// </summary>
        public static IDialog SetMessage(string title, string message, params object[] messageValues)
        {
            return SetMessage(title, message, messageValues, ButtonType.Ok);
        }

        public static IDialog SetMessage(string title, string message, ButtonType buttonType)
        {
            // Both nulls bind to the string[]/CallBack overload, because null cannot convert to
            // TimeSpan.
            return SetMessage(title, message, buttonType, null, null);
        }

        public static IDialog SetMessage(string title, string message, ButtonType buttonType, TimeSpan timeSpan)
        {
            return SetMessage(title, message, buttonType, null, timeSpan, null);
        }

        public static IDialog SetMessage(string title, string message, ButtonType buttonType, CallBack callBack)
        {
            return SetMessage(title, message, buttonType, null, callBack);
        }

        public static IDialog SetMessage(string title, string message, ButtonType buttonType, TimeSpan timeSpan,
            CallBack callBack)
        {
            return SetMessage(title, message, buttonType, null, timeSpan, callBack);
        }

        public static IDialog SetMessage(string title, string message, ButtonType buttonType, string[] buttonNams)
        {
            return SetMessage(title, message, buttonType, buttonNams, null);
        }

        public static IDialog SetMessage(string title, string message, ButtonType buttonType, string[] buttonNams,
            TimeSpan timeSpan)
        {
            return SetMessage(title, message, buttonType, buttonNams, timeSpan, null);
        }

        public static IDialog SetMessage(string title, string message, ButtonType buttonType, string[] buttonNams,
            CallBack callBack)
        {
            // The null here is messageValues, which routes to the object[] overload that supplies
            // TimeSpan.Zero and SystemAlertType.None.
            return SetMessage(title, message, null, buttonType, buttonNams, callBack);
        }

        public static IDialog SetMessage(string title, string message, ButtonType buttonType, string[] buttonNams,
            TimeSpan timeSpan, CallBack callBack)
        {
            return SetMessage(title, message, null, buttonType, buttonNams, timeSpan, callBack, SystemAlertType.None);
        }

        public static IDialog SetMessage(string title, string message, object[] messageValues, ButtonType buttonType)
        {
            // Resolves to the buttonNams/CallBack overload, so the alert gets no auto-close and no
            // type.
            return SetMessage(title, message, messageValues, buttonType, null, null);
        }

        public static IDialog SetMessage(string title, string message, object[] messageValues, ButtonType buttonType,
            TimeSpan timeSpan)
        {
            return SetMessage(title, message, messageValues, buttonType, null, timeSpan, null,
                SystemAlertType.None);
        }

        public static IDialog SetMessage(string title, string message, object[] messageValues, ButtonType buttonType,
            string[] buttonNams)
        {
            return SetMessage(title, message, messageValues, buttonType, buttonNams, null);
        }

        public static IDialog SetMessage(string title, string message, object[] messageValues, ButtonType buttonType,
            string[] buttonNams, TimeSpan timeSpan)
        {
            return SetMessage(title, message, messageValues, buttonType, buttonNams, timeSpan, null,
                SystemAlertType.None);
        }

        public static IDialog SetMessage(string title, string message, object[] messageValues, ButtonType buttonType,
            CallBack callBack)
        {
            return SetMessage(title, message, messageValues, buttonType, null, callBack);
        }

        public static IDialog SetMessage(string title, string message, object[] messageValues, ButtonType buttonType,
            TimeSpan timeSpan, CallBack callBack, SystemAlertType alertType)
        {
            return SetMessage(title, message, messageValues, buttonType, null, timeSpan, callBack, alertType);
        }

        public static IDialog SetMessage(string title, string message, object[] messageValues, ButtonType buttonType,
            string[] buttonNams, CallBack callBack)
        {
            return SetMessage(title, message, messageValues, buttonType, buttonNams, TimeSpan.Zero, callBack,
                SystemAlertType.None);
        }

        public static IDialog SetMessage(string title, string message, object[] messageValues, ButtonType buttonType,
            string[] buttonNams, TimeSpan timeSpan, CallBack callBack, SystemAlertType alertType)
        {
            // Duplicates are judged by the title and message keys only. messageValues are not
            // compared, so the same message with different arguments still replaces the open one.
            var systemAlert = GetSystemAlert(title, message);

            // 열려있는 같은 제목 메세지 존재시 창 닫기
            if (systemAlert != null)
                systemAlert.DestroyDialog();

            // Lobby swiping is held off while the alert is shown, and DestroyDialog releases it.
            if (ManageObjectFacade.LobbyViewModel != null)
                ManageObjectFacade.LobbyViewModel.SwipeLock.Value = true;

            var returnSystemAlert = LoadPrefabAndComponent<SystemAlert>(AlertPath);
            // The same callback goes to both the buttons and the timer, and whichever fires first
            // closes the alert.
            returnSystemAlert.SetButton(buttonType, buttonNams, callBack);
            returnSystemAlert.SetText(title, message, messageValues);
            returnSystemAlert.SetTimer(timeSpan, callBack);
            returnSystemAlert.SetAlertType(alertType);

            return returnSystemAlert;
        }

        public static SystemAlert LastAlert()
        {
            // Returns the most recently created alert that is still open, or null if none is open.
            if (SystemAlerts.Count > 0)
            {
                var systemAlert = SystemAlerts.Last();
                return systemAlert;
            }

            return null;
        }

        public static void LastClose()
        {
            // Closes the newest open alert and does nothing when none is open.
            if (SystemAlerts.Count > 0)
            {
                var systemAlert = SystemAlerts.Last();
                systemAlert.DestroyDialog();
            }
        }

        public static SystemAlert GetSystemAlert(string title, string message)
        {
            // string.Equals accepts null on either side, so an alert created with a null title
            // matches a null title. Returns the oldest match.
            var systemAlert =
                SystemAlerts.FirstOrDefault(alert => string.Equals(alert._title, title) && string.Equals(alert._message, message));
            return systemAlert;
        }

        public static void DestroyDialog(SystemAlertType alertType)
        {
            // Only the oldest alert with this type is closed. Passing SystemAlertType.None targets
            // alerts created without an explicit type.
            var systemAlert = SystemAlerts.FirstOrDefault(alert => alert._alertType.Equals(alertType));
            if (systemAlert == null)
                return;

            systemAlert.DestroyDialog();
        }

        #endregion Interface

        public override void SetDialog(DialogType dialogType)
        {
            // Called from Awake, so DimGameObject must already be assigned on the prefab. The dim
            // layer shows only for Modal.
            DimGameObject.SetActive(dialogType.Equals(DialogType.Modal));
            base.SetDialog(dialogType);
        }

        public override void DestroyDialog()
        {
            // Releases the lobby swipe lock taken in SetMessage.
            if (ManageObjectFacade.LobbyViewModel != null)
                ManageObjectFacade.LobbyViewModel.SwipeLock.Value = false;

            // Leaves the registry first, so lookups made from callbacks after this point no longer
            // find this alert.
            SystemAlerts.Remove(this);
            base.DestroyDialog();
        }
    }
}
