using ProtoBuf;
using Weltador.Common.Attributes;

namespace Norsatix.Services.Protocol.Account
{
    /// <summary>
    /// Identifies the user by the int WeltadorId, unlike NotifyBalanceParameter, which uses a Guid.
    /// </summary>
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    [Preserve(AllMembers = true)]
    public class BalanceUpdatedMessage
    {
        public int WeltadorId;
        public long Balance;
        public long Ruby;
        public int Level;
        public int MaxLevel;
    }
}
