/*
 * Holds one invite-list row: avatar, user name, invite toggle and the user's Guid.
 */
using System;
using Assets.Scripts.UI.Item;
using Assets.Scripts.Util;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Item
{
    public class UIItemInviteMember : MonoBehaviour
    {
        public Image AvatarImage;
        public global::Assets.Scripts.Util.TextExtension UserNameText;
        public Toggle InviteToggle;
        public Guid UserId { get; set; }
    }
}
