using Assets.Scripts.Util.Display;
using UnityEngine.UI;

namespace Assets.Scripts.Util
{
    /// <summary>
    /// The option views' TextMeshPro dropdown: TMP_DropdownEx, which scrolls to the selection.
    /// </summary>
    public class DropdownEx : TMP_DropdownEx
    {
    }

    /// <summary>
    /// The language dropdown (LanguageOption fills it).
    /// </summary>
    public class DropdownExtension : Dropdown
    {
    }
}
