/*
 * Membership stage of a table member, with None as zero and three distinct states.
 */
#pragma warning disable
namespace Weltador.Common
{
	
    [global::ProtoBuf.ProtoContract(ImplicitFields=global::ProtoBuf.ImplicitFields.AllFields)]
    public enum TableMemberState
    {
        None = 0,
        Registered = 1,
        Invited = 2,
        Joined = 3,
    }
}
