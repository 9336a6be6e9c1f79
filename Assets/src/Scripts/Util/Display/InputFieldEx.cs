/*
 * Subclasses InputField to filter typed characters and to raise a done event carrying the text
 * when entry is finished. On iOS it polls every frame. One poll captures the on-screen keyboard's
 * area into shared static fields. The other raises the event on each frame in which the touch
 * keyboard reports done, not cancelled, with non-empty text. On other platforms it listens to
 * end-of-edit and raises the event only if Return or KeypadEnter was pressed that frame, or on
 * Android when there was typed input. AndroidKeyboardHeight separately asks the Android view for
 * its visible frame.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;
using UnityEngine.EventSystems;

namespace Assets.Scripts.Util.Display
{
    public class InputFieldEx : InputField
    {
        /// <summary>
        /// Static, so it is shared by every instance; it is written once, from the first non-zero
        /// keyboard area seen on iOS.
        /// </summary>
        public static Rect KeyboardRect;

        /// <summary>
        /// Once true, later instances skip starting the keyboard-area poll.
        /// </summary>
        public static bool HasKeyboardRect;

        /// <summary>
        /// Handle for the keyboard-area poll, which disposes it from inside its own callback once
        /// the area is captured.
        /// </summary>
        private IDisposable _getKeyboardAreaDisposable;

        /// <summary>
        /// Only checked on the non-iOS path, where the field reactivates itself after a
        /// Return-triggered done so typing can continue.
        /// </summary>
        public bool IsAutoFocus;

        private readonly DoneEvent _onDone = new DoneEvent();

        public InputFieldEx()
        {
            // Delegate.Combine appends the filter to any validator already assigned, and yields
            // just the filter when none is.
            onValidateInput = (OnValidateInput)System.Delegate.Combine((System.Delegate)onValidateInput, (System.Delegate)new OnValidateInput(OnValidateInput));
        }

        public DoneEvent OnDone
        {
            get { return _onDone; }
        }

        public TouchScreenKeyboard Keyboard
        {
            get { return m_Keyboard; }
        }

        /// <summary>
        /// Accepts letters of any script and the listed digits, symbols, space and newline; for
        /// example 'a' passes, while a tab is turned into '\0', which InputField does not insert,
        /// and the text is set back to textOrigin.
        /// </summary>
        char OnValidateInput(string textOrigin, int charIndex, char addedChar)
        {
            if (System.Text.RegularExpressions.Regex.IsMatch(addedChar.ToString(), @"^\p{L}+$") ||
                System.Text.RegularExpressions.Regex.IsMatch(addedChar.ToString(), "[0-9~!@\\#$%^&*\\()\\=+|\\\\/:;?\"<>.,\\[\\]\\{\\}\\-_`'' '\\n]"))
            {
                return addedChar;
            }
            else
            {
                text = textOrigin;
                addedChar = '\0';
                return addedChar;
            }
        }

        protected override void Start()
        {
            base.Start();
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                if (!HasKeyboardRect)
                {
                    _getKeyboardAreaDisposable =
                        Observable.EveryUpdate()
                            .Where(_ => gameObject.activeInHierarchy)
                            .Subscribe(_ =>
                            {
                                // A zero size means no keyboard is shown yet, so polling continues
                                // on the next frame.
                                if (TouchScreenKeyboard.area.size.Equals(Vector2.zero))
                                {
                                    return;
                                }
                                KeyboardRect = TouchScreenKeyboard.area;
                                HasKeyboardRect = true;
                                _getKeyboardAreaDisposable.Dispose();
                                Debug.Log("KeyboardRect : " + KeyboardRect);
                            }).AddTo(gameObject);
                }

                Observable.EveryUpdate().Where(_ => gameObject.activeInHierarchy).Subscribe(_ =>
                {
                    // All four conditions must hold on the same frame, so an emptied or cancelled
                    // keyboard raises nothing.
                    if (!string.IsNullOrEmpty(text) && this.Keyboard != null && Keyboard.done &&
                        !m_Keyboard.wasCanceled)
                    {
                        OnDone.Invoke(text);
                    }
                }).AddTo(gameObject);
            }
            else
            {
                // End-of-edit also fires when focus is lost, so the key check below decides
                // whether it counts as done.
                this.OnEndEditAsObservable()
                    .Where(str => !string.IsNullOrEmpty(str))
                    .Subscribe(str =>
                    {
                        if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
                        {
                            OnDone.Invoke(str);
                            if (IsAutoFocus)
                                ActivateInputField();
                        }
                        else if (Application.platform == RuntimePlatform.Android &&
                                 !string.IsNullOrEmpty(Input.inputString))
                        {
                            OnDone.Invoke(str);
                        }
                    }).AddTo(gameObject);
            }
        }

        /// <summary>
        /// Gives the keyboard height in pixels as screen height minus the visible display frame's
        /// height; for example, a 1920 screen with a 1200 visible frame gives 720.
        /// </summary>
        public int AndroidKeyboardHeight()
        {
            using (
                var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer")
                )
            {
                AndroidJavaObject view =
                    unityPlayer.GetStatic<AndroidJavaObject>("currentActivity")
                        .Get<AndroidJavaObject>("mUnityPlayer")
                        .Call<AndroidJavaObject>("getView");

                using (
                    var r = new AndroidJavaObject("android.graphics.Rect")
                    )
                {
                    view.Call("getWindowVisibleDisplayFrame", r);
                    return Screen.height - r.Call<int>("height");
                }
            }
        }


    }
}
