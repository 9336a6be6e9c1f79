/*
 * Displays one gift-box entry and formats its expiry line.
 */
using System;
using Assets.Scripts.Util;
using Norsatix.Services.Protocol.Account;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Item
{
    public class UIItemGift : MonoBehaviour
    {
        public global::Assets.Scripts.Util.TextExtension NameText;
        public global::Assets.Scripts.Util.TextExtension DescText;
        public global::Assets.Scripts.Util.TextExtension ExprirationText;
        public Image IconImage;
        public Transform IconImageTransform;
        public global::Assets.Scripts.Util.TextExtension AmountText;

        public Button TakeoutButton;

        public GiftBoxItem GiftBoxItem { get; set; }

        public void SetItemExpireDate(DateTime expireDateTime)
        {
            // The unlimited check uses the raw value. Only a limited date is converted to local
            // time before formatting; an unlimited one shows the localized
            // EXPIRATION_DATE_UNLIMITED text.
            ExprirationText.text = StringTimeLocale.IsUnlimitedTicketOrItem(expireDateTime)
                ? StringTableHelper.FromStringTable("EXPIRATION_DATE_UNLIMITED")
                : StringTimeLocale.GetDateTimeString(expireDateTime.ToLocalTime());
        }
    }
}
