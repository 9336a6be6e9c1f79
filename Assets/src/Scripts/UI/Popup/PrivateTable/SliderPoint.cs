/*
 * Holds the Text component of a slider point.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Popup.PrivateTable
{
    public class SliderPoint : MonoBehaviour
    {
        [SerializeField]
        public Text Text;
    }
}
