/*
 * Holds references to the cash-game table entries in one lobby column; it has no behavior of its
 * own.
 */
using Assets.Scripts.ManageObject;
using Assets.Scripts.UI.Item;

using Norsatix.Services.Protocol.GameTable;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Item
{
    public class UIItemCashGameTablesColumn : MonoBehaviour
    {
        public UIItemCashGameTable[] CashGameTables;
    }
}
