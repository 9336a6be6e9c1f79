// Stand-in for the Lean Touch asset (Unity Asset Store, not on any registry): pinch gestures; the stand-in has no touch screen, so none are raised.
using System;
using UnityEngine;

namespace Lean
{
    public class LeanTouch : MonoBehaviour
    {
        /// <summary>The screen area in which gestures count.</summary>
        public static Rect TouchArea;

        /// <summary>Raised with the pinch scale of a frame (1 = no change).</summary>
        public static event Action<float> OnPinch;
    }
}
