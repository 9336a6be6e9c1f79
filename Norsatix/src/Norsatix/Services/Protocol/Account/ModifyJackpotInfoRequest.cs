/*
 * Command to change jackpot settings: an RBCommandType plus an ordered list of int values that
 * starts empty.
 */
using Weltador.Common;
using ProtoBuf;
using System.Collections.Generic;
using Weltador.Common.Attributes;

namespace Norsatix.Services.Protocol.Account
{
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    [Preserve(AllMembers = true)]
    public class ModifyJackpotInfoRequest
    {
        public RBCommandType CommandType;
        public List<int> ModifyValues = new List<int>();
        public ModifyJackpotInfoRequest()
        {
        }
    }
}
