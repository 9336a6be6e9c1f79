/*
 * Shows a player's avatar and nickname and reflects their online status.
 */
using System;
using Assets.Scripts.Util;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Item
{
    public class UIItemPlayerProfile : MonoBehaviour
    {
        public Guid UserId { get; set; }
        public Image AvatarImage;
        public global::Assets.Scripts.Util.TextExtension NickNameText;
        public Toggle OnlineToggle;
        public global::Assets.Scripts.Util.TextExtension OnlineText;

        /// <summary>
        /// Keeps the toggle, label and avatar tint in step: online shows white and "Online",
        /// offline shows grey and "Offline".
        /// </summary>
        public void UpdateOnline(bool isOn)
        {
            OnlineToggle.isOn = isOn;
            OnlineText.text = StringTableHelper.FromStringTable(isOn ? "Online" : "Offline");
            AvatarImage.color = isOn ? Color.white : Color.gray;
        }
    }
}
