/*
 * Exposes one GameObject field, OnBox, for the Inspector, with no behavior.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Item
{
    public class RadioGameObject : MonoBehaviour
    {
        public GameObject OnBox;
    }
}
