/*
 * Groups the profile cards of one column.
 */
using UnityEngine;

namespace Assets.Scripts.UI.Item
{
    public class UIItemPlayerProfilesColumn : MonoBehaviour
    {
        public UIItemPlayerProfile[] PlayerProfiles;
    }
}
