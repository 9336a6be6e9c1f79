/*
 * Queues the configured notices for one screen as web-view popups and skips those the player
 * already dismissed. CheckNotice<T> selects the notices, CheckNotice(Notice[]) filters them
 * against saved records and opens the first, and each popup's callback saves the player's choice
 * and opens the next. Records are JSON under the same PlayerPrefs key NoticeManager uses, so each
 * class reads the other's saves. This record type carries no Id, so Ids are not written back from
 * here.
 */
using System.Collections.Generic;
using Assets.Scripts.GameDataModels;
using Assets.Scripts.ManageObject;
using Assets.Scripts.UI.Popup;
using System.Linq;
using Assets.Scripts.UI.Support;
using Newtonsoft.Json;
using UnityEngine;

namespace Assets.Scripts.UI
{
    public class NoticeViewManager : SimpleManageObject
    {
        /// <summary>
        /// URL-keyed records, assigned only by CheckNotice(Notice[]).
        /// </summary>
        protected List<NoticeSaveData> NoticeSaveDatas;

        protected readonly Queue<Notice> OpenNoticeQueue = new Queue<Notice>();

        /// <summary>
        /// Lower Ids open first. A notice passes when its action type equals openType and the
        /// "type" entry of its parsed ActionParam names the enum member equal to pageOrPopupType.
        /// </summary>
        public void CheckNotice<T>(OpenType openType, T pageOrPopupType)
        {
            Debug.Log($"[test] openType : {openType} || {pageOrPopupType}");
            var notices = ManageObjectFacade.ClientConfigModel.Notices
                .OrderBy(notice => notice.Id)
                .Where(notice =>
                {
                    if (!notice.ActionType.Equals(openType))
                    {
                        return false;
                    }

                    var valuePase = SupportBannerLink.GetValuePase(notice.ActionParam);

                    return ((T)System.Enum.Parse(typeof(T), valuePase["type"])).Equals(pageOrPopupType);
                }).ToArray();
            CheckNotice(notices);
        }

        protected virtual void CheckNotice(Notice[] willOpenNotices)
        {
            if (willOpenNotices.Length == 0)
            {
                return;
            }

            // Every non-empty check reloads the records from storage.
            NoticeSaveDatas = LoadPlayerPrefebs();

            // Keeps only the entries for notices the config still lists. The next save writes back
            // this reduced list.
            NoticeSaveDatas.RemoveAll(player => player.Url == null || ManageObjectFacade.ClientConfigModel.Notices.Any(notice => notice.Url.Equals(player.Url)) == false);

            OpenNoticeQueue.Clear();

            // Only the day of the month is compared. For example, a saved Day of 3 suppresses a
            // Today notice on any 3rd.
            var today = ManageObjectFacade.TimeZoneService.GetLocalToTimeZoneTime().Day;

            foreach (var willOpenNotice in willOpenNotices)
            {
                var saveData = NoticeSaveDatas.FirstOrDefault(notice => notice.Url.Equals(willOpenNotice.Url));

                // A notice without a record is always queued.
                if (saveData != null)
                {
                    // The Once flag suppresses only notices still configured as Once.
                    if (willOpenNotice.AttrRepeat.Equals(AttrRepeat.Once) &&
                        saveData.Once)
                    {
                        continue;
                    }

                    if (willOpenNotice.AttrPeriod.Equals(AttrPeriod.Today))
                    {
                        if (saveData.Day.Equals(today))
                        {
                            continue;
                        }
                    }
                }

                OpenNoticeQueue.Enqueue(willOpenNotice);
            }

            if (OpenNoticeQueue.Count == 0)
            {
                return;
            }

            // The remaining notices open one at a time from OnReceivedMessage.
            OpenNotice(OpenNoticeQueue.Dequeue());
        }

        protected virtual void OpenNotice(Notice notice)
        {
            ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.WebView, new UIPopupWebView.WebViewData()
            {
                SendUrl = notice.Url,
                Title = notice.Title,
                AttrPeriod = notice.AttrPeriod,
                AttrRepeat = notice.AttrRepeat,
                ReceivedMessage = OnReceivedMessage
            });
        }

        /// <summary>
        /// Creates or updates the record for the message URL. It overwrites Once and sets Day only
        /// when IsToday, saves, and opens the next queued notice even if the message was null.
        /// </summary>
        private void OnReceivedMessage(UIPopupWebView.RecieveMessage message)
        {
            if (message != null && message.Url != null)
            {
                var saveData = NoticeSaveDatas.FirstOrDefault(notice => notice.Url != null && notice.Url.Equals(message.Url));
                if(saveData == null)
                {
                    saveData = new NoticeSaveData() {Url = message.Url};
                    NoticeSaveDatas.Add(saveData);
                }

                saveData.Once = message.IsOnce;
                if (message.IsToday)
                {
                    saveData.Day = ManageObjectFacade.TimeZoneService.GetLocalToTimeZoneTime().Day;
                }

                SavePlayerPrefebs(NoticeSaveDatas);
            }


            if (OpenNoticeQueue.Count > 0)
            {
                OpenNotice(OpenNoticeQueue.Dequeue());
            }
        }

        /// <summary>
        /// Missing, empty or unreadable data gives an empty list rather than null.
        /// </summary>
        protected List<NoticeSaveData> LoadPlayerPrefebs()
        {
            var datas = PlayerPrefs.GetString("NoticeManagerData");

            List<NoticeSaveData> noticeSaveDatas = null;

            if (string.IsNullOrEmpty(datas) == false)
            {
                try
                {
                    noticeSaveDatas = JsonConvert.DeserializeObject<List<NoticeSaveData>>(datas);
                }
                catch (System.Exception e)
                {
                    Debug.Log("[test] LoadPlayerPrefebs exception : " + e);
                }
            }

            return noticeSaveDatas ?? new List<NoticeSaveData>();
        }

        /// <summary>
        /// An empty list writes nothing, so the stored data stays as it was.
        /// </summary>
        private void SavePlayerPrefebs(List<NoticeSaveData> data)
        {
            if (data.Count > 0)
            {
                var s = JsonConvert.SerializeObject(data);
                PlayerPrefs.SetString("NoticeManagerData", s);
            }
        }

        public void DeleteKey()
        {
            PlayerPrefs.DeleteKey("NoticeManagerData");
        }

        public class NoticeSaveData
        {
            public string Url { get; set; }

            public int Day { get; set; }

            public bool Once { get; set; }
        }
    }
}
