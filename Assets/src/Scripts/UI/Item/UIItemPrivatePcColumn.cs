/*
 * Holds one column's UIItemPrivatePc entries, assigned in the Inspector.
 */
using UnityEngine;

namespace Assets.Scripts.UI.Item
{
    public class UIItemPrivatePcColumn : MonoBehaviour
    {
        public UIItemPrivatePc[] PrivatePcs;
    }
}
