/*
 * Serializable data for one player in a recorded hand: identity, seat, avatar, balance and
 * winnings, hole cards, status flags and the amount put into the pot. ToString builds a one-line
 * debug summary of the main fields.
 */
using System;
using System.Text;
using Assets.Scripts.Util;
using Weltador.Holdem.Elements.Cards;

namespace Assets.Scripts.UI.Popup.HandHistory
{
    [Serializable]
    public class HandHistoryPlayerViewModel
    {
        public Guid PlayerId;

        public bool IsWinner;
        public bool IsShowCard;
        public bool IsAllIn;
        public bool IsDealtPlayer;
        public bool IsSitOut;
        public bool IsFolded;

        public int AvatarId;
        public int SeatIndex;

        public string AvatarType;
        public string AvatarUrl;
        public string NickName;
        public string CountryCode;

        public long Balance;
        public long TotalEarnedAmount;

        public int[] ShowCardsIndex;
        public Card[] HoleCards;

        public long UserPot; // 유저가 팟에 넣은 금액.

        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.Append(this.NickName);
            builder.Append("(");
            builder.Append(this.PlayerId);
            builder.Append(")[");
            builder.Append(this.AvatarId);
            builder.Append("] balance :");
            builder.Append(this.Balance);
            builder.Append("/");
            builder.Append(this.TotalEarnedAmount);
            builder.Append("| card :");
            // HoleCards must be non-null here; each card is written as its Ordinal followed by a
            // comma, e.g. "12,40,".
            foreach (var cards in this.HoleCards)
            {
                builder.Append(cards.Ordinal);
                builder.Append(",");
            }
            builder.Append("| win:");
            // The "win:" and " Dealt : " labels are always written, but a value follows only when
            // the flag is true, so a false flag leaves its label empty.
            if (this.IsWinner)
            {
                builder.Append(this.IsWinner);
            }
            builder.Append(" | Dealt : ");
            if (this.IsDealtPlayer)
            {
                builder.Append(this.IsDealtPlayer);
            }
            return builder.ToString();
        }
    }
}
