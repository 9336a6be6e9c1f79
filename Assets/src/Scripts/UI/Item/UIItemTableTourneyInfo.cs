/*
 * Exposes a title text and a value text for one tourney info row.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.ManageObject;
using Assets.Scripts.Util;

namespace Assets.Scripts.UI.Item
{
    public class UIItemTableTourneyInfo : MonoBehaviour
    {
        public TextExtension TitleText;
        public TextExtension ValueText;
    }
}
