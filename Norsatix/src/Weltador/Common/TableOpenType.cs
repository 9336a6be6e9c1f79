/*
 * Table visibility; neither value is zero, so default(TableOpenType) matches no member.
 */
#pragma warning disable
namespace Weltador.Common
{

    [global::ProtoBuf.ProtoContract(ImplicitFields=global::ProtoBuf.ImplicitFields.AllFields)]
    public enum TableOpenType
    {
        Public = 20,
        Private = 30,
    }
}
