/*
 * References the name, expiry, count and icon widgets of one ticket cell.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Item
{
    public class UIItemMyTicket : MonoBehaviour
    {
        public global::Assets.Scripts.Util.TextExtension NameText;
        public global::Assets.Scripts.Util.TextExtension ExpirationText;
        public global::Assets.Scripts.Util.TextExtension CountText;
        public Image IconImage;
    }
}
