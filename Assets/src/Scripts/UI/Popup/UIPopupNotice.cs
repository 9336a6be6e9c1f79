/*
 * Displays one notice image with a title, a link button and an optional toggle for not showing the
 * notice again, then returns control to the notice manager when closed. Show expects exactly one
 * Notice. Close hides the popup, records the notice and the toggle state through
 * NoticeImageViewManager, and asks it to open the next notice.
 */
using Assets.Scripts.GameDataModels;
using Assets.Scripts.ManageObject;
using Assets.Scripts.UI.Popup.Lobby;
using Assets.Scripts.UI.Support;
using Assets.Scripts.Util;
using UniRx;
using UnityEngine;
using Debug = Assets.Scripts.Util.Debug;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Popup
{
    public class UIPopupNotice : LobbySub
    {
        [SerializeField]
        NoticeImageView _noticeImageView;

        Notice _notice;

        System.IDisposable _linkSubscription;

        /// <summary>
        /// The close buttons are bound once per object here, not on each Show.
        /// </summary>
        void Awake()
        {
            BindView();
        }

        void BindView()
        {
            // 關閉
            _noticeImageView.CloseButton.onClick.AsObservable().Subscribe(_ => Close()).AddTo(gameObject);
            // 關閉粗體輔助
            if (_noticeImageView.CloseButtonBottom != null)
            {
                _noticeImageView.CloseButtonBottom.onClick.AsObservable().Subscribe(_ => Close()).AddTo(gameObject);
            }
        }

        public override void Show(params object[] data)
        {
            base.Show(data);

            // Any other argument shape hides the popup at once and leaves _notice as it was.
            if (data.Length != 1 || !(data[0] is Notice))
            {
                Hide();
                return;
            }

            _notice = (Notice)data[0];

            // 設置今日不再顯示
            _noticeImageView.TodayToggle.isOn = false;
            // The toggle starts unchecked on each Show. The visibility set here is overridden by
            // the switch below.
            _noticeImageView.TodayToggle.gameObject.SetActive(_notice.Attribute.Equals(AttributeType.Today));

            // 標題
            _noticeImageView.TitleText.text = _notice.Title;

            string todayText = string.Empty;
            bool showText = false;
            switch (_notice.Attribute)
            {
                case AttributeType.Today:
                    showText = true;
                    todayText = StringTableHelper.FromStringTable("UIPopupWebViewUseToday");
                    break;
                case AttributeType.Once:
                    showText = true;
                    todayText = StringTableHelper.FromStringTable("UIPopupWebViewUseOnce");
                    break;
            }
            // This call decides visibility. The toggle shows for Today and Once with the matching
            // label, and is hidden with empty text for any other attribute.
            _noticeImageView.TodayToggle.gameObject.SetActive(showText);
            _noticeImageView.TodayText.text = todayText;

            _noticeImageView.LoadFullScreenImage(_notice.ImageUrl);

            // The previous link handler is disposed before a new one is bound, so repeated Shows
            // leave a single handler on the button.
            if (_linkSubscription != null) _linkSubscription.Dispose();
            _linkSubscription = _noticeImageView.LinkButton.OnClickAsObservable().Subscribe(_ =>
            {
                Debug.Log("[test] _notice.ActionType : " + _notice.ActionType);
                switch (_notice.ActionType)
                {
                    // 若是無效果就一律不動作
                    case OpenType.None:
                        break;
                    case OpenType.Link:
                        // 一開始生成時的URL為EMPTY，所以一定要做 LINK為空的檢查
                        if (string.IsNullOrEmpty(_notice.ActionParam)) return;

                        Application.OpenURL(_notice.ActionParam);
                        break;
                    default:
                        // Other action types are handed to SupportBannerLink and the notice
                        // closes. Link and None leave it open.
                        SupportBannerLink.BannerAction(_notice.ActionType, _notice.ActionParam);
                        Close();
                        break;
                }
            });
        }

        void Close()
        {
            Hide();
            // Saves after hiding, using the toggle's state at that moment.
            ManageObjectFacade.NoticeImageViewManager.SavePlayerPrefebs(_notice, _noticeImageView.TodayToggle.isOn);
            ManageObjectFacade.NoticeImageViewManager.NextOpen();
        }
    }
}
