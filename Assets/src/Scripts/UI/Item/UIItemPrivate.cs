/*
 * References the widgets of one private-table card and shows its unread counter.
 */
using System;
using Assets.Scripts.GameDataModels.PrivateTable;
using Assets.Scripts.UI.Item;
using Assets.Scripts.Util;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Item
{
    public class UIItemPrivate : MonoBehaviour
    {
        public Image BgImage;
        public Color NormalBgColor;
        public Color PointBgColor;

        public GameObject LockObject;
        public GameObject LiveObject;
        public global::Assets.Scripts.Util.TextExtension TopicText;

        [Header("CoverPanel")]
        public GameObject CounterObject;
        public global::Assets.Scripts.Util.TextExtension CounterText;
        public Image CoverImage;
        public GameObject CoverImageLoading;
        public GameObject OwnerGameObject;
        public Image StatusImage;
        public global::Assets.Scripts.Util.TextExtension StatusText;
        public GameObject EffectAniGameObject;

        public Sprite OwnerAndMemberSprite;
        public Sprite InviteSprite;
        public Sprite JoinedSprite;
        public Sprite BanSprite;

        [Header("InfoPanel")]
        public global::Assets.Scripts.Util.TextExtension TableNameText;
        public global::Assets.Scripts.Util.TextExtension OwnerNameText;
        public global::Assets.Scripts.Util.TextExtension GameTypeText;
        public global::Assets.Scripts.Util.TextExtension PlayersText;

        /// <summary>
        /// Holds a subscription for whoever fills this card; this class never disposes it.
        /// </summary>
        public IDisposable Disposable { get; set; }
        /// <summary>
        /// The view model bound to this card, set from outside.
        /// </summary>
        public PrivateTableViewModel PrivateTableViewModel { get; set; }

        /// <summary>
        /// The counter is hidden for zero or negative counts, but its text is still updated; for
        /// example, 0 writes "0" into a hidden label.
        /// </summary>
        public void UpdateUnreadCount(int count)
        {
            CounterObject.SetActive(count > 0);
            CounterText.text = count.ToString();
        }
    }
}
