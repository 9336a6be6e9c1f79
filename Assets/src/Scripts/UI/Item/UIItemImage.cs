/*
 * Holds one selectable image cell: its index, selection marker, camera sprite and image.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Assets.Scripts.UI.Item
{
    public class UIItemImage : MonoBehaviour
    {
        public int Index { get; set; }
        public GameObject SelectObject;
        public Sprite CameraSprite;
        public Image Image;
    }
}
