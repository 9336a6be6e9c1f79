using System;
using UnityEngine;

namespace Assets.Scripts.UI.Popup.Lobby
{
    /// <summary>
    /// Layout of the shop page: the view's size and height, the columns per row and the side
    /// padding of the outer columns. LobbyShop has one for the lobby and one for the popup.
    /// </summary>
    [Serializable]
    public class ShopPosition
    {
        public Vector2 ViewSize;
        public float ViewYpos;
        public int ItemWidth = 1;
        public float ItemPadding;
    }
}
