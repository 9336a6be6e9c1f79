/*
 * Holds the PC avatar cells shown in one list.
 */
using System.Collections.Generic;

namespace Assets.Scripts.UI.Item
{
    public class UIItemPersonalSettingAvatarList : global::UnityEngine.MonoBehaviour
    {
        public List<UIItemPersonalSettingAvatarPc> AvatarItemList;
    }
}
