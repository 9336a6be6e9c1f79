/*
 * References a hand-rank row's selection marker and its card images.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Item
{
    public class UIItemHandRank : MonoBehaviour
    {
        public GameObject SelectGameObject;
        public Image[] HandImages;
    }
}
