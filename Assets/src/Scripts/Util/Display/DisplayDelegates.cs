using System;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Util.Display
{
    /// <summary>
    /// Raised with the text when typing in an input field is confirmed.
    /// </summary>
    [Serializable]
    public class DoneEvent : UnityEvent<string>
    {
    }

    /// <summary>
    /// A snap scroll settled on another page.
    /// </summary>
    public delegate void OnPositionChanged(int index);

    /// <summary>
    /// The window took a new size.
    /// </summary>
    public delegate void OnWindowResize(Vector2 size);
}
