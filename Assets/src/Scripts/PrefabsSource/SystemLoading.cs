/*
 * Shows a loading indicator tied to a caller value and keeps it until Hide publishes an equal
 * value. Show loads the prefab, picks the big or small graphic, makes the dialog modal and
 * registers it; of all registered indicators only the last one stays active. Each instance listens
 * on UniRx's MessageBroker for its caller's type and destroys itself on the first equal message.
 * OnDestroy then reactivates whichever indicator is now last.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using UniRx;
using Object = UnityEngine.Object;

namespace Assets.Scripts.PrefabsSource
{
    using UnityEngine;

    public class SystemLoading : DialogAbstruct
    {
        /// <summary>
        /// Indicators in show order. Removing one in OnDestroy reveals the one shown before it.
        /// </summary>
        private static readonly Collection<SystemLoading> LoadingCollection = new Collection<SystemLoading>();

        public const string ResourcePath = "System/Loading/SystemLoading";
        public GameObject BigLoading;
        public GameObject SmallLoading;

        private IDisposable _disposable;

        public override void DestroyDialog()
        {
            base.DestroyDialog();

            if (_disposable != null)
            {
                _disposable.Dispose();
                _disposable = null;
            }
        }

        private void OnDestroy()
        {
            LoadingCollection.Remove(this);
            ActiveLastLoading();
        }

        public override void SetDialog(DialogType dialogType)
        {
            base.SetDialog(dialogType);

            LoadingCollection.Add(this);
            ActiveLastLoading();
        }

        private void ActiveLastLoading()
        {
            if (LoadingCollection.Count > 0)
            {
                var lastCaller = LoadingCollection.Last();
                foreach (var alert in LoadingCollection)
                    alert.gameObject.SetActive(alert.Equals(lastCaller));
            }
        }

        #region Interface

        public enum LoadingSize
        {
            Big,
            Small
        }


        /// <summary>
        /// MessageBroker routes messages by the generic type, so Hide must be called with the same
        /// static T as Show. A caller passed as object would not reach a Receive of its concrete
        /// type. One Hide closes every open indicator whose caller equals the value.
        /// </summary>
        private void ShowLoading<T>(LoadingSize loadingSize, T caller)
        {
            // size setting
            if (loadingSize == LoadingSize.Big)
            {
                BigLoading.SetActive(true);
                SmallLoading.SetActive(false);
            }
            else
            {
                BigLoading.SetActive(false);
                SmallLoading.SetActive(true);
            }

            // set
            SetDialog(DialogType.Modal);

            // hide 설정.
            _disposable =
                MessageBroker.Default.Receive<T>()
                    .Where(x => x.Equals(caller))
                    .Take(1)
                    .Subscribe(_ => { DestroyDialog(); })
                    .AddTo(gameObject);
        }

        public static IDialog Show<T>(LoadingSize loadingSize, T caller)
        {
            // create
            var systemLoading = LoadPrefabAndComponent<SystemLoading>(ResourcePath);
            systemLoading.ShowLoading(loadingSize, caller);

            return systemLoading;
        }

        public static void Hide<T>(T caller)
        {
            MessageBroker.Default.Publish(caller);
        }

        #endregion Interface
    }
}
