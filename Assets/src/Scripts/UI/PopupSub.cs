using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI
{
    /// <summary>
    /// A popup shown over another screen. Tapping the backdrop set by SetHideCheckTransform hides
    /// it unless BackgoundHideCheckLocked or IsImportant is set.
    /// </summary>
    public class PopupSub : PopupBase
    {
        protected bool BackgoundHideCheckLocked;

        /// <summary>
        /// An important popup stays until its own buttons close it; the backdrop does not hide it.
        /// </summary>
        protected bool IsImportant;

        public void SetHideCheckTransform(Transform hideCheckTransform)
        {
            if (hideCheckTransform == null)
                return;

            // The backdrop takes the taps through a button of its own.
            var backdrop = hideCheckTransform.GetComponent<Button>();
            if (backdrop == null)
                backdrop = hideCheckTransform.gameObject.AddComponent<Button>();
            backdrop.onClick.AsObservable()
                .Where(_ => IsActive && !BackgoundHideCheckLocked && !IsImportant)
                .Subscribe(_ => Hide())
                .AddTo(gameObject);
        }
    }
}
