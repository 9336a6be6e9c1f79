/*
 * Holds the image and button of one emoticon cell.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Item
{
    public class UIItemEmoticon : MonoBehaviour
    {
        public Image Image;
        public Button Button;
    }
}
