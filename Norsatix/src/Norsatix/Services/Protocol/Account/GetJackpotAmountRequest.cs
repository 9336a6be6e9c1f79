/*
 * Field-less request for the current jackpot amount; only an explicit empty public constructor is
 * declared.
 */
using Weltador.Common.Attributes;
using ProtoBuf;

namespace Norsatix.Services.Protocol.Account
{
    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class GetJackpotAmountRequest
    {
        public GetJackpotAmountRequest()
        {
        }
    }
}
