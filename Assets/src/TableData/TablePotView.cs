using System.Collections.Generic;
using Assets.Scripts.GameDataModels.Table;
using UnityEngine;

namespace Assets.TableData
{
    /// <summary>
    /// The pot slots in the middle of the table: main pot first, then the side pots. Each slot
    /// holds the chips image the chip animation aims at and a TablePot label.
    /// </summary>
    public class TablePotView : MonoBehaviour
    {
        public List<GameObject> PotPositionList = new List<GameObject>();

        public TableViewModel TableViewModel { get; set; }

        /// <summary>
        /// The labels of the slots in use, in pot order; SetPotCount rebuilds it.
        /// </summary>
        public List<TablePot> TablePotList { get; private set; }

        private void Awake()
        {
            TablePotList = new List<TablePot>();
        }

        /// <summary>
        /// Shows the first potCount slots and hides the rest.
        /// </summary>
        public void SetPotCount(uint potCount)
        {
            TablePotList.Clear();
            for (int i = 0; i < PotPositionList.Count; i++)
            {
                var isUsed = i < potCount;
                PotPositionList[i].SetActive(isUsed);
                if (isUsed)
                    TablePotList.Add(PotPositionList[i].GetComponentInChildren<TablePot>(true));
            }
        }
    }
}
