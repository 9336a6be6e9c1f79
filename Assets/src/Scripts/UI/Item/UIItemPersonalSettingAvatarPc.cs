/*
 * Holds one avatar choice: its id, image, toggle, selection ring, check mark and expiry field.
 */
using Assets.Scripts.Util;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Item
{
    public class UIItemPersonalSettingAvatarPc : MonoBehaviour
    {
        public int AvatarId { get; set; }
        public Image AvatarImage;
        public Toggle ToggleButton;
        public GameObject SelectRing;
        public GameObject CheckImage;
        public GameObject ExpireFieldGameObject;
        public global::Assets.Scripts.Util.TextExtension ExpireText;
    }
}
