/*
 * Flag set of member-list changes in which each add and each remove action owns its own bit, so
 * one value can report several changes at once.
 */
#pragma warning disable
namespace Weltador.Common
{

    [global::ProtoBuf.ProtoContract(ImplicitFields=global::ProtoBuf.ImplicitFields.AllFields)]
    [global::System.Flags]
    public enum TableMemberActionType
    {
        /// <summary>
        /// None is zero and means no change bit is set.
        /// </summary>
        None = 0,
        AddReigsterMember = 1 << 0,
        RemoveReigsterMember = 1 << 1,
        AddInviteMember = 1 << 2,
        RemoveInviteMember = 1 << 3,
        AddJoinMember = 1 << 4,
        RemoveJoinMember = 1 << 5,
    }

}
