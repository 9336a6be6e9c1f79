/*
 * Holds inspector references for the invite search popup: an input field, a searching indicator,
 * invited user text, a progress slider, and cancel and OK buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Util.Display;
using Assets.Scripts.Config;
using Assets.Scripts.Util;

namespace Assets.Scripts.UI.Popup.DumbTable
{
    public class DumpTableInviteSearchView : MonoBehaviour
    {
        public InputFieldEx InputField;
        public GameObject SearchingGameObject;
        public TextExtension InvitedUserText;
        public Slider ProgressSlider;

        public Button CancelButton;
        public Button OkButton;
    }
}
