using Norsatix.Services.Protocol.GameTable;
using Weltador.Common.Attributes;
using ProtoBuf;

namespace Norsatix.Services.Protocol.Account
{
    /// <summary>
    /// Public fields and properties get protobuf tags implicitly, so this type's wire layout
    /// follows its members and those of NotifyTableParameter.
    /// </summary>
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    [Preserve(AllMembers = true)]
    /// <summary>
    /// User would check with this class if user cashout successfully or with some errors at server side
    /// </summary>
    public class NotifyCashOutResult : NotifyTableParameter
    {
        /// <summary>
        /// Serializers that build the object before filling it need this parameterless constructor.
        /// </summary>
        public NotifyCashOutResult(){}
    }
}
