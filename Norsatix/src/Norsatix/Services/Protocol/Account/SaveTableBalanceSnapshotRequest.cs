/*
 * Sends a batch of TableBalanceSnapshot rows in one list, initialised empty so entries can be
 * added directly.
 */
using Weltador.Common.Attributes;
using ProtoBuf;
using System.Collections.Generic;

namespace Norsatix.Services.Protocol.Account
{
    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class SaveTableBalanceSnapshotRequest
    {
        public List<TableBalanceSnapshot> TableBlanceList = new List<TableBalanceSnapshot>();
    }
}
