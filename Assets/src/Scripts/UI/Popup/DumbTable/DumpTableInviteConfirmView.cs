/*
 * Holds inspector references for the invite confirmation popup: owner text, progress slider, and
 * cancel and OK buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Util.Display;
using Assets.Scripts.Config;
using Assets.Scripts.Util;

namespace Assets.Scripts.UI.Popup.DumbTable
{
    public class DumpTableInviteConfirmView : MonoBehaviour
    {
        public TextExtension InvitedOwnerText;
        public Slider ProgressSlider;
        public Button CancelButton;
        public Button OkButton;
    }
}
