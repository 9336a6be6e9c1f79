/*
 * Decides which configured notices to show as web-view popups and keeps, in PlayerPrefs, what the
 * player chose about each one. CheckNotice<T> picks the config notices for one screen.
 * CheckNotice(Notice[]) then loads and prunes the saved records, queues every notice those records
 * do not suppress, and opens the first. Each popup's callback updates the record for its URL,
 * saves, and opens the next queued notice, so notices appear one after another. NoticeSaveDatas is
 * assigned in CheckNotice(Notice[]), and both the callback and the public save method read it.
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
    public class NoticeManager : SimpleManageObject
    {
        /// <summary>
        /// Saved per-notice records, looked up by URL and stored as JSON under one PlayerPrefs key.
        /// </summary>
        protected List<NoticeSaveData> NoticeSaveDatas;

        /// <summary>
        /// Notices still waiting to be shown; each popup reply dequeues the next.
        /// </summary>
        protected readonly Queue<Notice> OpenNoticeQueue = new Queue<Notice>();

        public void NextOpen()
        {
            Debug.Log("[test] OpenNoticeQueue.Count :" + OpenNoticeQueue.Count);

            if (OpenNoticeQueue.Count == 0)
            {
                return;
            }

            OpenNotice(OpenNoticeQueue.Dequeue());
        }

        /// <summary>
        /// Sorting by Id makes lower Ids open first. A notice passes only when its action type
        /// equals openType and the "type" entry of its parsed ActionParam names the enum member
        /// equal to pageOrPopupType.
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

                    if (valuePase == null)
                    {
                        return false;
                    }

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

            // Reloaded from storage on every non-empty check rather than kept from an earlier
            // call.
            NoticeSaveDatas = LoadPlayerPrefebs();

            // Keeps only the entries that match a notice the config still lists. The next save
            // overwrites storage with this reduced list.
            NoticeSaveDatas.RemoveAll(player => player.Url == null || ManageObjectFacade.ClientConfigModel.Notices.Any(notice => notice.Url.Equals(player.Url)) == false);

            OpenNoticeQueue.Clear();

            // Only the day of the month is kept and compared. For example, a record with Day 14
            // suppresses a Today notice on any date whose day is 14.
            var today = ManageObjectFacade.TimeZoneService.GetLocalToTimeZoneTime().Day;

            foreach (var willOpenNotice in willOpenNotices)
            {
                var saveData = NoticeSaveDatas.FirstOrDefault(notice => notice.Url.Equals(willOpenNotice.Url));

                // A notice with no record has never been answered, so it is always queued.
                if (saveData != null)
                {
                    // The stored Once flag counts only while the config still marks the notice as
                    // Once.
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

            // The rest of the queue opens from OnReceivedMessage as each popup reports back.
            OpenNotice(OpenNoticeQueue.Dequeue());
        }

        protected virtual void OpenNotice(Notice notice)
        {
            ManageObjectFacade.FlowManager.AddSubPopup(PopupStyle.WebView, new UIPopupWebView.WebViewData
            {
                SendUrl = notice.Url,
                Title = notice.Title,
                AttrPeriod = notice.AttrPeriod,
                AttrRepeat = notice.AttrRepeat,
                ReceivedMessage = OnReceivedMessage
            });
        }

        /// <summary>
        /// A message with a URL creates or updates that URL's record. Once is overwritten on every
        /// message, while Day changes only when IsToday is set. The next queued notice opens even
        /// when the message is null.
        /// </summary>
        protected void OnReceivedMessage(UIPopupWebView.RecieveMessage message)
        {
            Debug.Log("[test] OnReceivedMessage :  " + message);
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
        /// A missing key, an empty string, unparsable JSON or a JSON null all yield a new empty
        /// list, so callers never get null.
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
        /// Matches records by a nonzero Id instead of URL. Once is set only for checked Once
        /// notices, and Day only for checked Today notices.
        /// </summary>
        public void SavePlayerPrefebs(Notice notice, bool isCheck)
        {
            var data = ManageObjectFacade.NoticeImageViewManager.NoticeSaveDatas.FirstOrDefault(save => save.Id != 0 && save.Id.Equals(notice.Id));

            if (data == null)
            {
                data = new NoticeSaveData { Id = notice.Id, Url = notice.Url };
                NoticeSaveDatas.Add(data);
            }

            data.Once = notice.Attribute.Equals(AttributeType.Once) && isCheck;
            if (notice.Attribute.Equals(AttributeType.Today) && isCheck)
            {
                data.Day = ManageObjectFacade.TimeZoneService.GetLocalToTimeZoneTime().Day;
            }

            SavePlayerPrefebs(NoticeSaveDatas);
        }

        /// <summary>
        /// An empty list writes nothing, so whatever was stored before stays in place.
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

        /// <summary>
        /// Id stays 0 for records created from popup messages.
        /// </summary>
        public class NoticeSaveData
        {
            public int Id { get; set; }
            public string Url { get; set; }

            public int Day { get; set; }

            public bool Once { get; set; }
        }
    }
}
