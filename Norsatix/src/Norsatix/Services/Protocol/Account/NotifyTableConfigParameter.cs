/*
 * Carries table configurations and table type configurations grouped by int key; these are
 * auto-properties, which AllPublic also serializes, and neither starts initialised.
 */
using System.Collections.Generic;
using ProtoBuf;
using Norsatix.Services.Protocol.Config;
using Weltador.Common.Attributes;

namespace Norsatix.Services.Protocol.Account
{
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    [Preserve(AllMembers = true)]
    public class NotifyTableConfigParameter
    {
        public List<TableConfig> TableConfig { get; set; }
        public Dictionary<int, List<TableTypeConfig>> TableTypeConfig { get; set; }

    }
}
