/*
 * Exposes a column's ticket cells by index.
 */
using Assets.Scripts.UI.Item;
using UnityEngine;

namespace Assets.Scripts.UI.Item
{
    public class UIItemMyTicketColumn : MonoBehaviour
    {
        [SerializeField]
        private UIItemMyTicket[] _torunamentTickets;

        /// <summary>
        /// Returns null when the array is unset or the index is at or past its length; the index
        /// must not be negative.
        /// </summary>
        public UIItemMyTicket GetPreviewTicket(int index)
        {
            if (_torunamentTickets == null || _torunamentTickets.Length <= index)
            {
                return null;
            }

            return _torunamentTickets[index];
        }
    }
}
