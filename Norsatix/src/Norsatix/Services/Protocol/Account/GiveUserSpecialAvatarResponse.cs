/*
 * Empty reply to a special avatar grant, adding no fields to Response.
 */
using ProtoBuf;
using Weltador.Common.Attributes;

namespace Norsatix.Services.Protocol.Account
{
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    [Preserve(AllMembers = true)]
    public class GiveUserSpecialAvatarResponse : Response
    {
    }
}
