/*
 * On Awake, sets the pot chip's x and y scale to ChipScale; the two-argument Vector3 makes z scale
 * 0.
 */
using Assets.Scripts.Util;
using UnityEngine;

namespace Assets.Scripts.TableUI.ChipUI
{
    public class ChipsForTablePot : MonoBehaviour
    {
        public float ChipScale;
        // Use this for initialization
        void Awake()
        {
            transform.localScale = new Vector3(ChipScale, ChipScale);
        }
    }
}
