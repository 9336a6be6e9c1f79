using Assets.Scripts.Util;
using System;
using UnityEngine.UI;
using UnityEngine;

namespace Assets.Scripts.UI.Item
{
    /// <summary>
    /// One pending join request row. UserId identifies the requester it shows.
    /// </summary>
    public class UIItemRequest : MonoBehaviour
    {
        public Image AvatarImage;

        /// <summary>
        /// 요청자 이름
        /// </summary>
        public TextExtension UserNameText;

        /// <summary>
        /// 요청자 메시지
        /// </summary>
        public TextExtension MessageText;

        /// <summary>
        /// 초대하기 버튼
        /// </summary>
        public Button AcceptButton;

        /// <summary>
        /// 초대 거부 버튼
        /// </summary>
        public Button DenyButton;

        public Guid UserId { get; set; }
    }
}
