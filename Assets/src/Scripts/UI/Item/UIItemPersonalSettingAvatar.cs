/*
 * References one avatar cell's image, expiry field and check mark.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Item
{
    public class UIItemPersonalSettingAvatar : MonoBehaviour
    {
        public Image AvatarImage;
        public GameObject ExpireFieldGameObject;
        public Text ExpireText;
        public GameObject CheckImage;
    }
}
