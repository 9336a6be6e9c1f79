/*
 * Combinable flags; DenyWhisper with DenyMail gives 3, and None sets no bit.
 */
using ProtoBuf;
using System;

namespace Weltador.Common
{
    [Flags]
    [ProtoContract( ImplicitFields = ImplicitFields.AllPublic )]
    public enum UserOptionFlag
    {
        None = 0,
        DenyWhisper = 1,
        DenyMail = 2,
        DenyBuddy = 4,
    }
}
