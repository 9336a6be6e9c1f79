/*
 * Empty reply to a jackpot settings change, declaring only an explicit parameterless constructor
 * over Response.
 */
using Weltador.Common;
using ProtoBuf;
using Weltador.Common.Attributes;

namespace Norsatix.Services.Protocol.Account
{
    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class ModifyJackpotInfoResponse : Response
    {
        public ModifyJackpotInfoResponse()
        { }
    }
}
