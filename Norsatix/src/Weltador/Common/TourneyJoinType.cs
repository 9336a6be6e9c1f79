/*
 * Public or private tourney joining, serialized as integers with Public as zero.
 */
#pragma warning disable
namespace Weltador.Common
{
	
    [global::ProtoBuf.ProtoContract(ImplicitFields=global::ProtoBuf.ImplicitFields.AllFields)]
    public enum TourneyJoinType
    {
        Public = 0,
        Private = 1,
    }
}
