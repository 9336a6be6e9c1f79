// Stand-in for the Unity log viewer asset "Reporter" (not on any registry): an in-game log window; nothing is drawn.
using UnityEngine;

public class Reporter : MonoBehaviour { }
