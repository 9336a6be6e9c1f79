/*
 * Holds one bubble Image reference and has no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Popup.Lobby
{
    public class LobbyDumpTableCreater : MonoBehaviour
    {
        public Image BubbleImage;
    }
}
