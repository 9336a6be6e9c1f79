/*
 * Table event carrying a player's new re-buy-in amount for a table, delivered through
 * OnChangeBuyIn. It has no ToString of its own, so its text is the type name from
 * HoldemTableEvent.
 */
using Weltador.Holdem.Listener;
using System;
using Weltador.Holdem.Elements.Player;

namespace Weltador.Holdem.Event.Table
{
    public class ChangeBuyInEvent : HoldemTableEvent
    {
        private readonly long _reBuyIn;
        private readonly PlayerId _playerId;

        public ChangeBuyInEvent(Guid tableId, PlayerId player, long reBuyIn)
        {
            _playerId = player;
            _reBuyIn = reBuyIn;
            this.TableId = tableId;
        }

        public long ReBuyIn
        {
            get { return _reBuyIn; }
        }

        public PlayerId PlayerId
        {
            get { return _playerId; }
        }

        public override void Dispatch(HoldemTableListener holdemTableListener)
        {
            holdemTableListener.OnChangeBuyIn(this);
        }
    }
}
