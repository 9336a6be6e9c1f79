using UniRx;
using UnityEngine;

namespace Assets.Scripts.UI
{
    /// <summary>
    /// Base of every popup and lobby page. Initialize runs once by itself when the object is
    /// created; Show makes a fresh CancelerObject for the subscriptions of that showing and Hide
    /// disposes it.
    /// </summary>
    public class PopupBase : MonoBehaviour
    {
        private bool _isInitialized;

        protected CompositeDisposable CancelerObject = new CompositeDisposable();

        public bool IsActive { get; private set; }

        protected virtual void Awake()
        {
            InitializeOnce();
        }

        /// <summary>
        /// FlowManager calls this too, for popups whose class hides Awake.
        /// </summary>
        public void InitializeOnce()
        {
            if (_isInitialized)
                return;

            _isInitialized = true;
            Initialize();
        }

        public virtual void Initialize()
        {
        }

        public virtual void Show(params object[] data)
        {
            CancelerObject.Dispose();
            CancelerObject = new CompositeDisposable();
            IsActive = true;
            gameObject.SetActive(true);
            // The popup shown last is drawn over its siblings.
            transform.SetAsLastSibling();
        }

        public virtual void Hide()
        {
            IsActive = false;
            CancelerObject.Dispose();
            gameObject.SetActive(false);
        }

        protected virtual void UnInitialize()
        {
        }

        /// <summary>
        /// Called by PopupManager when the popups are torn down.
        /// </summary>
        public void ReleasePopup()
        {
            UnInitialize();
            CancelerObject.Dispose();
            Destroy(gameObject);
        }
    }
}
