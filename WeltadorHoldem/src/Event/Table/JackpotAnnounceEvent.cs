/*
 * Table event announcing a jackpot, holding the table name, the amount as text and the winners. It
 * is delivered through OnJackpotAnnounce on the table listener.
 */
using Weltador.Holdem.Listener;
using System;
using System.Collections.Generic;
using System.Linq;
namespace Weltador.Holdem.Event.Table
{
    public class JackpotAnnounceEvent : HoldemTableEvent
    {
        public string TableName { get; set; }
        public string JackpotMoney { get; set; }
        public string Winners { get; set; }

        public JackpotAnnounceEvent(Guid tableId, string tableName, string jackpotMoney, IEnumerable<string> winners)
        {
            this.TableId = tableId;
            this.TableName = tableName;
            this.JackpotMoney = jackpotMoney;
            // Joins the winners into one string, so "a" and "b" give "a, b"; a null sequence makes
            // ToArray throw ArgumentNullException.
            this.Winners = String.Join(", ", winners.ToArray());
        }

        /// <summary>
        /// Takes an already formatted winners string as it is.
        /// </summary>
        public JackpotAnnounceEvent(Guid tableId, string tableName, string jackpotMoney, string winners)
        {
            this.TableId = tableId;
            this.TableName = tableName;
            this.JackpotMoney = jackpotMoney;
            this.Winners = winners;
        }

        public override string ToString()
        {
            // Uses the winners text as stored, whichever constructor built it.
            return "Jackpot(" + JackpotMoney + ") has been occur in " + TableName + " table! Winner is " + Winners;
        }

        public override void Dispatch(HoldemTableListener holdemTableListener)
        {
            holdemTableListener.OnJackpotAnnounce(this);
        }
    }
}
