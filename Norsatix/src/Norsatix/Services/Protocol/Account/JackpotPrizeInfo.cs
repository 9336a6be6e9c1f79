/*
 * Per-player jackpot entry with order number, prize percent, cap and awarded amount, used in the
 * jackpot prize request and response lists.
 */
using System;
using ProtoBuf;
using Weltador.Common;
using Weltador.Common.Attributes;
using Weltador.Common.Utilities;

namespace Norsatix.Services.Protocol.Account
{
    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class JackpotPrizeInfo
    {
        [UserIdProperty]
        public Guid UserId;
        public int OrderNumber;
        public double PrizePercent;
        public long Cap;
        public long JackpotAmount;

        /// <summary>
        /// Formats all five fields in brackets for logs, with UserId passed through
        /// GuidHelper.GetUserId instead of printed as a Guid.
        /// </summary>
        public override string ToString()
        {
            return  string.Format("[UserId={0}][JackpotAmount={1}][OrderNumber={2}][PrizePercent={3}][Cap={4}]",
                                  GuidHelper.GetUserId(UserId), JackpotAmount, OrderNumber, PrizePercent, Cap);
        }

    }

}
