/*
 * Holds one column's UIItemPrivateProfile entries, assigned in the Inspector.
 */
using UnityEngine;

namespace Assets.Scripts.UI.Item
{
    public class UIItemPrivateProfileColumn : MonoBehaviour
    {
        public UIItemPrivateProfile[] PlayerProfiles;
    }
}
