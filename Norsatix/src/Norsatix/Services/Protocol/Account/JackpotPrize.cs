/*
 * One prize-table row: a total pot size, a prize ratio as a double and a cap as a long.
 */
using ProtoBuf;
using Weltador.Common.Attributes;

namespace Norsatix.Services.Protocol.Account
{
    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class JackpotPrize
    {
        public long TotalPotSize;
        public double PrizeRatio;
        public long Cap;
    }
}
