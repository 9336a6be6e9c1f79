/*
 * Groups the image cells that form one column.
 */
using UnityEngine;

namespace Assets.Scripts.UI.Item
{
    public class UIItemImageColumn : MonoBehaviour
    {
        public UIItemImage[] UIItemImages;
    }
}
