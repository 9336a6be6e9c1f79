/*
 * Names one tourney by Guid to be forced to completion; no user id is attached.
 */
using System;
using Weltador.Common.Attributes;
using ProtoBuf;

namespace Norsatix.Services.Protocol.Account
{
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    [Preserve(AllMembers = true)]
    public class NotifyForceTourneyCompleteRequest
    {
        public Guid TourneyId;
    }
}
