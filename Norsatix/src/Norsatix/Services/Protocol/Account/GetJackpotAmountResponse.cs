/*
 * Response carrying the current jackpot total as a long, on top of the Response base.
 */
using Weltador.Common;
using ProtoBuf;
using Weltador.Common.Attributes;

namespace Norsatix.Services.Protocol.Account
{
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    [Preserve(AllMembers = true)]
    public class GetJackpotAmountResponse : Response
    {
        public long JackpotAmount;
    }
}
