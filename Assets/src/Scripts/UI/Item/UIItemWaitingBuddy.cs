using System;
using Assets.Scripts.Util;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Item
{
    /// <summary>
    /// One pending friend request row with accept and decline. UserId is the sender it shows.
    /// </summary>
    public class UIItemWaitingBuddy : MonoBehaviour
    {
        public Image AvatarImage;
        public TextExtension NickNameText;
        public Toggle OnlineToggle;
        public TextExtension OnlineText;
        public Button AcceptButton;
        public Button DeclineButton;

        public Guid UserId { get; set; }

        public void UpdateOnline(bool isOn)
        {
            OnlineToggle.isOn = isOn;
            OnlineText.text = StringTableHelper.FromStringTable(isOn ? "Online" : "Offline");
            // Offline senders get a greyed avatar, as in the friend list.
            AvatarImage.color = isOn ? Color.white : Color.gray;
        }
    }
}
