/*
 * How a table ended; Abnormal is zero, so an unset value reads as Abnormal.
 */
#pragma warning disable
namespace Weltador.Common
{

	
    [global::ProtoBuf.ProtoContract(ImplicitFields=global::ProtoBuf.ImplicitFields.AllFields)]
    public enum TableTerminationType
    {
        Abnormal = 0,
        GeneralTermination = 1,
        Immigration = 2,
    }

}
