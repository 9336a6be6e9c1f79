using Assets.Scripts.GameDataModels;
using Assets.Scripts.Util;
using UnityEngine;

namespace Assets.Scripts.UI
{
    /// <summary>
    /// NoticeManager's queue of notices, each opened as an image notice (UIPopupNotice) instead of
    /// a web view; the popup saves the user's choice and opens the next one.
    /// </summary>
    public class NoticeImageViewManager : NoticeManager
    {
        private const string PopupPath = "UI/Popup/UIPopupNotice";

        private Popup.UIPopupNotice _popup;

        protected override void OpenNotice(Notice notice)
        {
            if (_popup == null)
            {
                _popup = Object.Instantiate(ResourcesLoadExtensions.Load<GameObject>(PopupPath)).GetComponent<Popup.UIPopupNotice>();
                Object.DontDestroyOnLoad(_popup.gameObject);
                _popup.InitializeOnce();
            }

            _popup.Show(notice);
        }
    }
}
