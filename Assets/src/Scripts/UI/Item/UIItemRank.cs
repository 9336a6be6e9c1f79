/*
 * Holds the UI references for one leaderboard row and the LeaderBoardUser it shows.
 */
using Norsatix.Services.Protocol.Account;
using UnityEngine.UI;
using UnityEngine;
using Assets.Scripts.Util;
using Assets.Scripts.ManageObject;

namespace Assets.Scripts.UI.Item
{
    public class UIItemRank : MonoBehaviour
    {
        public TextExtension RankText;
        public TextExtension BalanceText;
        public TextExtension NickNameText;
        public Image AvatarImage;

        /// <summary>
        /// The odd and even row backgrounds are grouped under an Inspector header for the PC
        /// layout.
        /// </summary>
        [Header("[Only PC]")]
        public Image OddBackgroundImage;
        public Image EvenBackgroundImage;

        public LeaderBoardUser LeaderBoardUser { get; set; }
    }
}
