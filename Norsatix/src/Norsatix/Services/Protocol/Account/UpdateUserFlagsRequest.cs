/*
 * Sets account lock, image lock and super user flags for an account named by the int AccountId,
 * not a Guid.
 */
using ProtoBuf;
using Weltador.Common.Attributes;

namespace Norsatix.Services.Protocol.Account
{
    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class UpdateUserFlagsRequest
    {
        public int AccountId;
        public bool IsAccountLocked;
        public bool IsImageLocked;
        public bool IsSuperUser;
    }
}
