/*
 * Holds the hand replay table's community cards and pot text, and swaps in a seat layout prefab
 * that matches the table size.
 */
using System.Collections.Generic;
using Assets.Scripts.UI.Item;
using Assets.Scripts.TableUI.CardUI;
using Assets.Scripts.Util;
using UnityEngine;
using Assets.Scripts.TableUI.ChipUI;

namespace Assets.Scripts.UI.Popup.HandHistory
{
    public class HandHistoryTableView : MonoBehaviour
    {
        public Transform PlayerTransform;
        [SerializeField]
        private GameObject _uiItemHandPlayer2;
        [SerializeField]
        private GameObject _uiItemHandPlayer7;
        [SerializeField]
        private GameObject _uiItemHandPlayer9;
        public List<CommunityCard> CommunityCards;
        public TextExtension TotalPot;

        [System.NonSerialized]
        public UIItemHandPlayers HandPlayers;

        /// <summary>
        /// Seat count of the layout now loaded; it starts at 0, so the first call with any size
        /// builds a layout.
        /// </summary>
        private int _maxPlayers = 0;
        /// <summary>
        /// Rebuilds only when the size changes: the old layout is destroyed, then the 2, 7 or 9
        /// seat prefab is instantiated. Any other size leaves HandPlayers null but still records
        /// the size, so a repeat call with that value does nothing. Returns the recorded size.
        /// </summary>
        public int LoadRing(int maxPlayer)
        {

            if (this._maxPlayers.Equals(maxPlayer) == false)
            {
                this._maxPlayers = maxPlayer;

                if (this.HandPlayers != null)
                {
                    GameObject.Destroy(this.HandPlayers.gameObject);
                    this.HandPlayers = null;
                }

                GameObject source = null;
                switch (this._maxPlayers)
                {
                    case 2:
                        source = this._uiItemHandPlayer2;
                        break;
                    case 7:
                        source = this._uiItemHandPlayer7;
                        break;
                    case 9:
                        source = this._uiItemHandPlayer9;
                        break;
                    default:
                        break;
                }

                if (source == null)
                {
                    return this._maxPlayers;
                }
                GameObject instTable = GameObject.Instantiate(source);
                {
                    // The layout goes under PlayerTransform or this object. SetParent keeps the
                    // world position, so scale and local position are reset afterwards to place
                    // the layout at the parent's origin.
                    instTable.transform.SetParent(this.PlayerTransform ?? this.transform);
                    instTable.transform.localScale = Vector3.one;
                    instTable.transform.localPosition = Vector3.zero;
                }

                this.HandPlayers = instTable.GetComponent<UIItemHandPlayers>();
            }
            return this._maxPlayers;
        }
    }
}
