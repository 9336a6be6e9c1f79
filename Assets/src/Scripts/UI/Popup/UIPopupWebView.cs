/*
 * Shows a page request in a popup and passes the page's answers back to the caller. Show takes a
 * WebViewData as its first argument, keeps it in _data, and fills the title bar, address and
 * toggle from it. OnMessage turns a message URL into a PageMessage, and Reply hands it to
 * ReceivedMessage along with the toggle state. Hide clears _data before it replies, so after
 * hiding, later messages and any second Hide find no data and send nothing.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.GameDataModels;
using Assets.Scripts.Util;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Popup
{
    /// <summary>
    /// In-app web page (terms, authentication, notices, banners, checkout). No browser engine runs
    /// here: the popup shows the title and the address. A page talks back with message URLs
    /// ("scheme://path?key=value&amp;..."), handed in through OnMessage; closing the popup also
    /// replies once, with an empty path and the "today"/"once" choice of a notice.
    /// </summary>
    public class UIPopupWebView : PopupSub
    {
        /// <summary>
        /// The caller builds this and passes it as Show's first argument. If ReceivedMessage is
        /// null, no reply is ever sent.
        /// </summary>
        public class WebViewData
        {
            public enum LayoutType
            {
                Default,
                Title,
            }

            public LayoutType Layout;
            public string Title;
            public string SendUrl;
            public string UserAgent;
            public AttrPeriod AttrPeriod;
            public AttrRepeat AttrRepeat;
            public Action<RecieveMessage> ReceivedMessage;
        }

        public class PageMessage
        {
            public string path = string.Empty;
            public Dictionary<string, string> args = new Dictionary<string, string>();
        }

        /// <summary>
        /// Url echoes WebViewData.SendUrl, not the message URL. IsToday and IsOnce are true only
        /// when the toggle is checked and the data carries that attribute.
        /// </summary>
        public class RecieveMessage
        {
            public string Url;
            public bool IsToday;
            public bool IsOnce;
            public PageMessage Message;
        }

        public GameObject TitleBar;
        public Text TitleText;
        public Text UrlText;
        public Button CloseButton;
        public Toggle TodayToggle;
        public Text TodayText;

        private WebViewData _data;

        public override void Initialize()
        {
            base.Initialize();
            // The close button goes through Hide, so closing by button sends the same closing
            // reply.
            CloseButton.OnClickAsObservable().Subscribe(_ => Hide()).AddTo(gameObject);
        }

        public override void Show(params object[] data)
        {
            base.Show(data);
            // A missing argument, or one that is not a WebViewData, leaves _data null. The popup
            // then hides at once and, having no data, replies to nobody.
            _data = data != null && data.Length > 0 ? data[0] as WebViewData : null;
            if (_data == null)
            {
                Hide();
                return;
            }

            TitleBar.SetActive(_data.Layout == WebViewData.LayoutType.Title);
            TitleText.text = _data.Title;
            UrlText.text = _data.SendUrl;

            var isToday = _data.AttrPeriod.Equals(AttrPeriod.Today);
            var isOnce = _data.AttrRepeat.Equals(AttrRepeat.Once);
            // Reset on every Show so that a choice from an earlier page is not carried over. When
            // both attributes hold, the label is the today one.
            TodayToggle.isOn = false;
            TodayToggle.gameObject.SetActive(isToday || isOnce);
            TodayText.text = isToday ? StringTableHelper.FromStringTable("UIPopupWebViewUseToday")
                : isOnce ? StringTableHelper.FromStringTable("UIPopupWebViewUseOnce") : string.Empty;
        }

        /// <summary>
        /// A message URL from the page: its host and path give the path, its query the args.
        /// </summary>
        public void OnMessage(string messageUrl)
        {
            var uri = new Uri(messageUrl);
            var message = new PageMessage { path = (uri.Host + uri.AbsolutePath).Trim('/') };
            foreach (var pair in uri.Query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // Splits at the first '=' only, so k=a=b gives key k with value a=b, and a bare
                // flag gets an empty value. A repeated key keeps its last value.
                // UnescapeDataString decodes %XX but leaves '+' as it is.
                var parts = pair.Split(new[] { '=' }, 2);
                message.args[Uri.UnescapeDataString(parts[0])] = parts.Length > 1 ? Uri.UnescapeDataString(parts[1]) : string.Empty;
            }
            Reply(message, _data);
        }

        public override void Hide()
        {
            var data = _data;
            _data = null;
            base.Hide();
            Reply(new PageMessage(), data);
        }

        private void Reply(PageMessage message, WebViewData data)
        {
            if (data == null || data.ReceivedMessage == null)
                return;
            // Read at the moment of the reply, so messages sent while the page is open also carry
            // the toggle's current state.
            var isChecked = TodayToggle.isOn;
            data.ReceivedMessage(new RecieveMessage
            {
                Url = data.SendUrl,
                IsToday = isChecked && data.AttrPeriod.Equals(AttrPeriod.Today),
                IsOnce = isChecked && data.AttrRepeat.Equals(AttrRepeat.Once),
                Message = message,
            });
        }
    }
}
