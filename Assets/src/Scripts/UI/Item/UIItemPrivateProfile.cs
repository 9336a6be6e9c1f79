/*
 * Holds the references for one private-table player profile: nickname, avatar, owner and playing
 * marks, the avatar button and the user's Guid.
 */
using System;
using Assets.Scripts.Common;
using Assets.Scripts.ManageObject;
using Assets.Scripts.Util;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Item
{
    public class UIItemPrivateProfile : MonoBehaviour
    {
        public TextExtension NickNameText;
        public Image AvatarImage;
        public GameObject IsOwnerGameObject;
        public GameObject IsPlayingGameObject;
        public Button AvatarButton;
        public Guid UserId { get; set; }
    }
}
