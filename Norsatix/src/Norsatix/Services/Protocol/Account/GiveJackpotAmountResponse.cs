/*
 * Empty acknowledgement for a jackpot award; everything it carries comes from the Response base.
 */
using Weltador.Common;
using ProtoBuf;
using Weltador.Common.Attributes;

namespace Norsatix.Services.Protocol.Account
{
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    [Preserve(AllMembers = true)]
    public class GiveJackpotAmountResponse : Response
    {
    }
}
