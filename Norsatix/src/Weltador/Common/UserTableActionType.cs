/*
 * Protobuf-serialized flags with one bit per add or remove action, so AddJoinTable with
 * RemoveInviteTable combines to 0x18.
 */
using System;
using ProtoBuf;

namespace Weltador.Common
{
    [ProtoContract( ImplicitFields = ImplicitFields.AllPublic )]
    [Flags]
    public enum UserTableActionType
    {
        None,
        AddReigsterTable = 0x0001,
        RemoveReigsterTable = 0x0002,
        AddInviteTable = 0x0004,
        RemoveInviteTable = 0x0008,
        AddJoinTable = 0x0010,
        RemoveJoinTable = 0x0020,
    }
}
