using UnityEngine;

namespace Assets.Scripts.PrefabsSource
{
    /// <summary>
    /// A dialog placed under the shared "Dialogs" object (or a table's camera canvas) and closed by
    /// DestroyDialog.
    /// </summary>
    public interface IDialog
    {
        void SetDialog(DialogType dialogType);

        void SetDialog(DialogType dialogType, bool closeOthers);

        void SetDialog(DialogType dialogType, GameObject go);

        void SetDialog(DialogType dialogType, GameObject go, bool closeOthers);

        void DestroyDialog();
    }
}
