/*
 * A serializable record of one player's action on one street of a hand: the amounts, the cards
 * shown and best hand, the acting player's identity, and a one-line text form for logging.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Norsatix.Services.Protocol.HandHistory;
using Weltador.Common;
using Weltador.Holdem.Elements.Cards;

namespace Assets.Scripts.UI.Popup.HandHistory
{
    [Serializable]
    public class HandHistoryStreetViewModel
    {
        public Guid PlayerId;
        public bool IsAllIn;
        public bool IsHero;
        public int PlayerIndex;
        public int AvatarId;
        public long ActionAmount;
        public long AnteAmount;
        public string NickName;
        public string ActionMsg;
        public List<Card> ShowCards;
        public List<Card> BestHandCards;
        public ActionType ActionType;
        public AfterAction AfterAction;
        public TableActionType TableActionType;
        public StreetType State;

        /// <summary>
        /// Builds "State(PlayerId)[PlayerIndex] : ActionMsg | allin : " and appends True only when
        /// the player is all in; otherwise the text ends after the label.
        /// </summary>
        public override string ToString()
        {
            var strb = new StringBuilder();
            strb.Append(this.State);
            strb.Append("(");
            strb.Append(this.PlayerId);
            strb.Append(")");
            strb.Append("[");
            strb.Append(this.PlayerIndex);
            strb.Append("] : ");
            strb.Append(this.ActionMsg);
            strb.Append(" | allin : ");
            if (this.IsAllIn)
            {
                strb.Append(this.IsAllIn);
            }
            return strb.ToString();
        }

    }
}
