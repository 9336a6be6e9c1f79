/*
 * Renders one row of a buddy list: avatar, nickname, online state, last-message preview, unread
 * counter and a status tag that is either a New marker or a timestamp. Callers push data in
 * through the public Update methods. The status overloads narrow a message model down to a
 * LastMessageStatus value, then hand it to private methods that set tag visibility, colors and the
 * timestamp text. Every status update hides the unread counter, so UpdateUnreadCount has to run
 * after it for a nonzero count to stay visible.
 */
using System;
using Assets.Scripts.GameDataModels;
using Assets.Scripts.GameDataModels.Buddy;
using Assets.Scripts.ManageObject;
using Assets.Scripts.UI.Item;
using Assets.Scripts.Util;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Item
{
    public class UIItemBuddy : MonoBehaviour
    {
        /// <summary>
        /// Tag shown next to the last message: New when the latest message has not been read,
        /// otherwise how many calendar days old the read message is.
        /// </summary>
        public enum LastMessageStatus
        {
            New,
            Today,
            Yesterday,
            BeforeYesterday
        }

        public Image AvatarImage;
        public TextExtension NickNameText;
        public Toggle OnlineBgToggle;
        public Toggle OnlineToggle;
        public TextExtension OnlineText;
        public TextExtension LastMessageText;
        public TextExtension CounterText;
        public GameObject CounterObject;
        public GameObject NewTagObject;
        public TextExtension LastMessageDateTimeText;

        [Tooltip("Online 상태이고 마지막 대화가 있을때에 대한 컬러값 ")]
        public Color OnlineAndHaveChatColor;

        [Tooltip("Online 상태이고 마지막 대화가 없을때에 대한 컬러값")]
        public Color OnlineAndNotHaveChatColor;

        [Tooltip("Offline 상태이고 마지막 대화가 있을때에 대한 컬러값 ")]
        public Color OfflineAndHaveChatColor;

        [Tooltip("Offline 상태이고 마지막 대화가 없을때에 대한 컬러값")]
        public Color OfflineAndNotHaveChatColor;

        /// <summary>
        /// Identifies which buddy this row shows; the row itself never reads it.
        /// </summary>
        public Guid UserId { get; set; }

        /// <summary>
        /// The counter object is hidden for zero or negative counts, but the text is still written,
        /// so a count of 0 leaves "0" in the hidden label.
        /// </summary>
        public void UpdateUnreadCount(int count)
        {
            CounterObject.SetActive(count > 0);
            CounterText.text = count.ToString();
        }

        public void UpdateOnline(bool isOn)
        {
            // The background toggle is optional in the prefab; the main toggle, text and avatar
            // are used without a null check.
            if(OnlineBgToggle != null)
            {
                OnlineBgToggle.isOn = isOn;
            }
            
            OnlineToggle.isOn = isOn;
            OnlineText.text = StringTableHelper.FromStringTable(isOn ? "Online" : "Offline");
            // Offline buddies get a gray-tinted avatar.
            AvatarImage.color = isOn ? Color.white : Color.gray;
        }

        public void UpdateLastMessage(BuddyMessageModel buddyMessageModel, bool isOnline)
        {
            // A null model leaves the current preview as it was instead of showing the no-history
            // text.
            if (buddyMessageModel == null) { return; }
            UpdateLastMessage(buddyMessageModel.LastMessage, isOnline);
        }

        /// <summary>
        /// The four branches cover every combination of online state and message presence, so the
        /// clear default color is always replaced. A present message goes through the bad-word
        /// filter; a missing one shows the localized no-history string.
        /// </summary>
        public void UpdateLastMessage(BubbleMessageModel lastMessage, bool isOnline)
        {
            var color = Color.clear;
            var message = string.Empty;

            if (isOnline && lastMessage != null)
            {
                color = OnlineAndHaveChatColor;
                message = BadWordTableHelper.FilterBadWord(lastMessage.Message);
            }
            else if (isOnline && lastMessage == null)
            {
                color = OnlineAndNotHaveChatColor;
                message = StringTableHelper.FromStringTable("not have chat history.");
            }
            else if (isOnline == false && lastMessage != null)
            {
                color = OfflineAndHaveChatColor;
                message = BadWordTableHelper.FilterBadWord(lastMessage.Message);
            }
            else if (isOnline == false && lastMessage == null)
            {
                color = OfflineAndNotHaveChatColor;
                message = StringTableHelper.FromStringTable("not have chat history.");
            }

            LastMessageText.text = message;
            LastMessageText.color = color;
        }

        public void UpdateLastMessageStatus(BuddyMessageModel buddyMessageModel, bool isOnline)
        {
            if (buddyMessageModel == null) { return; }
            UpdateLastMessageStatus(buddyMessageModel.LastMessage, buddyMessageModel.LastReadChatSeq, isOnline);
        }

        public void UpdateLastMessageStatus(BubbleMessageModel lastMessage, int lastReadChatSeq, bool isOnline)
        {
            // No message, or no sequence number on it, leaves nothing to tag, so both the New
            // marker and the timestamp are hidden.
            if (lastMessage == null || lastMessage.ChatSeq == null)
            {
                SetActiveStatusTag(false);
                return;
            }

            // A last message whose sequence differs from the last read one counts as unread and
            // gets the New tag regardless of its age.
            if (lastMessage.ChatSeq != lastReadChatSeq)
            {
                UpdateLastMessageStatus(LastMessageStatus.New, isOnline);
            }
            else
            {
                // A read message is tagged by calendar-day difference, ignoring time of day: with
                // today the 10th, a message from the 10th shows its time, one from the 9th (1 day)
                // shows the Yesterday string, and one from the 7th (3 days) shows its date.
                var localMessageTime = ManageObjectFacade.TimeZoneService.GetServerToLocaleTime(lastMessage.DateTime);

                var localNowTime = ManageObjectFacade.TimeZoneService.GetServerDatetime();
                if (localNowTime.Date == localMessageTime.Date)
                {
                    UpdateLastMessageStatus(LastMessageStatus.Today, isOnline, localMessageTime);
                }
                else if ((localNowTime.Date - localMessageTime.Date).TotalDays <= 1) // yesterday
                {
                    UpdateLastMessageStatus(LastMessageStatus.Yesterday, isOnline, localMessageTime);
                }
                else if ((localNowTime.Date - localMessageTime.Date).TotalDays > 1)
                {
                    UpdateLastMessageStatus(LastMessageStatus.BeforeYesterday, isOnline, localMessageTime);
                }
                else
                {
                    SetActiveStatusTag(false);
                }
            }
        }

        /// <summary>
        /// Sets visibility and colors first, then fills the timestamp text for the chosen status;
        /// New needs no case because its timestamp label is hidden.
        /// </summary>
        void UpdateLastMessageStatus(LastMessageStatus status, bool isOnlineUser, DateTime dateTime)
        {
            UpdateLastMessageStatus(status, isOnlineUser);

            switch (status)
            {
                case LastMessageStatus.Today:
                    LastMessageDateTimeText.text = StringTimeLocale.GetCultureTimeString(dateTime);
                    break;
                case LastMessageStatus.Yesterday:
                    LastMessageDateTimeText.text = StringTableHelper.FromStringTable("LastMessageStatusYesterday");
                    break;
                case LastMessageStatus.BeforeYesterday:
                    LastMessageDateTimeText.text = StringTimeLocale.GetDateString(dateTime);
                    break;
            }
        }

        void UpdateLastMessageStatus(LastMessageStatus status, bool isOnlineUser)
        {
            // Gray marks an offline buddy, matching the avatar tint set in UpdateOnline.
            var textColor = isOnlineUser ? Color.white : Color.gray;
            CounterText.color = textColor;
            LastMessageDateTimeText.color = textColor;
            NewTagObject.SetActive(status == LastMessageStatus.New);
            LastMessageDateTimeText.gameObject.SetActive(status != LastMessageStatus.New);
            // Because the counter is hidden here, the status call must come before
            // UpdateUnreadCount.
            CounterObject.SetActive(false);
        }

        /// <summary>
        /// Shows or hides the New marker and the timestamp together; the counter is hidden either
        /// way.
        /// </summary>
        void SetActiveStatusTag(bool value)
        {
            NewTagObject.SetActive(value);
            LastMessageDateTimeText.gameObject.SetActive(value);
            CounterObject.SetActive(false);
        }
    }
}
