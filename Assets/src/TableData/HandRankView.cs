using Assets.Scripts.Util;
using UnityEngine;

namespace Assets.TableData
{
    /// <summary>
    /// The hand-rank panel: the local player's current best hand, marked on the ranking chart.
    /// </summary>
    public class HandRankView : MonoBehaviour
    {
        public TextExtension HandText;

        /// <summary>
        /// One mark per hand rank, in HandDescriptor.HandRankStrings order (royal flush first).
        /// </summary>
        public GameObject[] RankMarks = new GameObject[0];

        public void UpdateHandRank(HandDescriptor handDescriptor)
        {
            HandText.text = handDescriptor.ToString();
            for (int i = 0; i < RankMarks.Length; i++)
            {
                RankMarks[i].SetActive(HandDescriptor.HandRankStrings[i] == handDescriptor.HandDescription);
            }
        }
    }
}
