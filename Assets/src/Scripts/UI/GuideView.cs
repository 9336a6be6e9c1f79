/*
 * Shows a guide overlay and hides it half a second after a tap on its image or a change of its
 * optional toggle. Show turns the object on only while the saved guide option is enabled. Turning
 * the toggle on also clears that option, so later Show calls keep the view hidden. The pending
 * hide timer is kept so that Show or another Hide can cancel it.
 */
using Assets.Scripts.Util;
using UnityEngine;
using UnityEngine.UI;
using System;
using UniRx;
using Assets.Scripts.ManageObject;

namespace Assets.Scripts.UI
{
    public class GuideView : MonoBehaviour
    {
        public Toggle DontShowToggle;

        private IDisposable _disposable;

        private void Awake()
        {
            gameObject.GetComponent<Image>()
                      .OnPointerDownAsObservable()
                      .Subscribe(eventData =>
                      {
                          Hide();
                      }).AddTo(gameObject);

            if (DontShowToggle != null)
            {
                DontShowToggle.onValueChanged.AsObservable()
                              .Subscribe((isOn) =>
                              {
                                  if (isOn)
                                  {
                                      ManageObjectFacade.LastSettingInfoModel.GuideViewOption.GameTableGuideOn = false;
                                  }

                                  Hide();
                              }).AddTo(gameObject);
            }
        }

        public void Show()
        {
            // Cancels a pending delayed hide so it cannot deactivate the view right after it is
            // shown.
            DisposeTimer();

            gameObject.SetActive(ManageObjectFacade.LastSettingInfoModel.GuideViewOption.GameTableGuideOn);
        }

        public void Hide()
        {
            DisposeTimer();

            _disposable = Observable.Timer(TimeSpan.FromSeconds(0.5))
                            .Subscribe(_ =>
                            {
                                gameObject.SetActive(false);
                            }).AddTo(gameObject);
        }

        public void DisposeTimer()
        {
            if (_disposable != null)
            {
                _disposable.Dispose();
                _disposable = null;
            }
        }
    }
}
