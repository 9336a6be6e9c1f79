/*
 * Shows which made-hand rank the community cards reached by turning on one of six rank GameObjects
 * and setting the Animator integer parameter "state" to the matching ETableRankState value. Awake
 * resets the animator to NoRank. SetCardRank turns on the object for a short rank code. Clear
 * turns all six objects off and returns the animator to NoRank. SetCardRank and Clear first check
 * that all seven serialized references are assigned, and do nothing if any is missing.
 */
using UnityEngine;

namespace Assets.TableData
{
    /// <summary>
    /// role: component of front end - TableCardRankView
    /// </summary>
    public class ClientGameTableCardRankView : MonoBehaviour
    {
        /// <summary>
        /// Royal Flash rank
        /// </summary>
        public GameObject RFRank;

        /// <summary>
        /// Straight flash rank
        /// </summary>
        public GameObject SFRank;

        /// <summary>
        /// Four card rank
        /// </summary>
        public GameObject FCRank;

        /// <summary>
        /// Full house rank
        /// </summary>
        public GameObject FHRank;

        /// <summary>
        /// Flash rank
        /// </summary>
        public GameObject FSRank;

        /// <summary>
        /// Straight rank
        /// </summary>
        public GameObject STRank;

        /// <summary>
        /// Animator whose integer parameter "state" is set by SetTableCardRank. It is counted in
        /// isValid, so leaving it unassigned disables SetCardRank and Clear.
        /// </summary>
        [SerializeField] private Animator m_TablRankCard; // Animtor component

        private void Awake()
        {
            // A missing reference only logs a warning here; the reset below still runs.
            if (isValid() == false)
            {
                Debug.LogWarning("Invalid ClientGameTableCardRankView member GameObject");
            }

            // empty animation init
            SetTableCardRank(ETableRankState.NoRank);
        }

        /// <summary>
        /// set community card rank
        /// </summary>
        /// <param name="cardRank"> string card rank name     condition </param>
        public void SetCardRank(string cardRank)
        {
            if (isValid() == false)
            {
                return;
            }

            // The codes RF, SF, 4K, FH, F and S map to the six objects in that order. Any other
            // string, including null, reaches default and changes nothing. Activated objects stay
            // on until Clear, so a second call with another code leaves both visible.
            switch (cardRank)
            {
                case "RF":
                    RFRank.SetActive(true);
                    SetTableCardRank(ETableRankState.RFRank);
                    break;
                case "SF":
                    SFRank.SetActive(true);
                    SetTableCardRank(ETableRankState.SFRank);
                    break;
                case "4K":
                    FCRank.SetActive(true);
                    SetTableCardRank(ETableRankState.FCRank);
                    break;
                case "FH":
                    FHRank.SetActive(true);
                    SetTableCardRank(ETableRankState.FHRank);
                    break;
                case "F":
                    FSRank.SetActive(true);
                    SetTableCardRank(ETableRankState.FSRank);
                    break;
                case "S":
                    STRank.SetActive(true);
                    SetTableCardRank(ETableRankState.STRank);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// clear every state to inactive
        /// </summary>
        public void Clear()
        {
            if (isValid() == false)
            {
                return;
            }

            RFRank.SetActive(false);
            SFRank.SetActive(false);
            FCRank.SetActive(false);
            FHRank.SetActive(false);
            FSRank.SetActive(false);
            STRank.SetActive(false);

            SetTableCardRank(ETableRankState.NoRank);
        }

        /// <summary>
        /// True only when all six rank objects and the Animator are assigned.
        /// </summary>
        private bool isValid()
        {
            return RFRank != null
                && SFRank != null
                && FCRank != null
                && FHRank != null
                && FSRank != null
                && STRank != null
                && m_TablRankCard != null;
        }

        private void SetTableCardRank(ETableRankState state)
        {
            m_TablRankCard.SetInteger("state", (int)state);
        }
    }
}
