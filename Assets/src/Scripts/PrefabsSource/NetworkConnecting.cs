/*
 * Shows one shared network-connecting modal that hides itself hideTime seconds after the most
 * recent Show call. The instance is loaded from its prefab on first use and deactivated rather
 * than destroyed when hidden. It is reloaded only after it has been destroyed.
 */
using System;
using Assets.Scripts.Util;
using UnityEngine;
using UniRx;

namespace Assets.Scripts.PrefabsSource
{
    public class NetworkConnecting : DialogAbstruct
    {
        public const string ResourcePath = "System/Loading/NetworkConnecting";

        private static NetworkConnecting Instance { get; set; }

        private IDisposable _timerDisposable;

        public static IDialog Show(float hideTime = 1f)
        {
            if (Instance == null)
            {
                Instance = LoadPrefabAndComponent<NetworkConnecting>(ResourcePath);
                Instance.name = "NetworkConnecting";
                Instance.SetDialog(DialogType.Modal);
            }

            Instance.gameObject.SetActive(true);

            // Each Show cancels the pending hide, so calls at t=0 and t=0.5 with the default 1
            // second hide the dialog at t=1.5.
            if(Instance._timerDisposable != null)
                Instance._timerDisposable.Dispose();
            
            Instance._timerDisposable = Observable.Timer(TimeSpan.FromSeconds(hideTime)).Subscribe(_ => Hide()).AddTo(Instance.gameObject);

            return Instance;
        }

        public static void Hide()
        {
            if (Instance == null)
                return;
            
            Instance.gameObject.SetActive(false);
        }

        private void OnDestroy()
        {
            if(_timerDisposable != null)
            {
                _timerDisposable.Dispose();
                _timerDisposable = null;
            }
            // Clearing Instance lets the next Show load a fresh prefab.
            Instance = null;
        }
        
    }
}
