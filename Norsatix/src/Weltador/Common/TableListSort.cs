/*
 * Sort orders for a table list, either Default (zero) or PlayerCount.
 */
#pragma warning disable
namespace Weltador.Common
{
	 
    [global::ProtoBuf.ProtoContract(ImplicitFields=global::ProtoBuf.ImplicitFields.AllFields)]
    public enum TableListSort
    {
        Default = 0,
        PlayerCount = 1,
    }

}
