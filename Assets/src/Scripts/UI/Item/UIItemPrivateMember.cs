/*
 * Holds one private-table member row: avatar, name, owner and playing markers, chip amounts, and
 * buttons.
 */
using System;
using Assets.Scripts.UI.Item;
using Assets.Scripts.Util;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Item
{
    public class UIItemPrivateMember : MonoBehaviour
    {
        public Image AvatarImage;
        public global::Assets.Scripts.Util.TextExtension UserNameText;
        public GameObject IsOwnerGameObject;
        public GameObject IsPlayingGameObject;
        public global::Assets.Scripts.Util.TextExtension MemberChipText;
        public global::Assets.Scripts.Util.TextExtension BuyinChipText;
        public Button MinusButton;
        public Button PlusButton;
        public Button MoreButton;
        public Button AvatarButton;

        /// <summary>
        /// These defaults are replaced by any values serialized on the prefab.
        /// </summary>
        public Color SameColor = Color.white;
        public Color ProfitColor = Color.green;
        public Color LossColor = Color.red;

        public Guid UserId { get; set; }
    }
}
