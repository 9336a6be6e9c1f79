/*
 * Protobuf record describing one buddy or search result: identity, level, balance, status, avatar,
 * biggest win, best hand, status text and online flag.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ProtoBuf;
using Weltador.Common;
using Weltador.Common.Attributes;
using Weltador.Common.Utilities;
using Weltador.Holdem.Elements.Cards;

namespace Norsatix.Services.Protocol.Account
{
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    [Preserve(AllMembers = true)]
    public class BuddyInformation
    {
        [UserIdProperty]
        public Guid UserId;
        public string NickName;
        public int Level;
        public long Balance;
        public BuddyStatus BuddyStatus;
        public int AvatarId;
        public string AvatarType;
        public string AvatarUrl;
        public long BiggestWon;

        /// <summary>
        /// Starts as an empty list, so a freshly constructed instance has an empty list here, not
        /// null.
        /// </summary>
        public List<Card> BestHand = new List<Card>();

        public string StatusText;
        public bool IsOnline;

        /// <summary>
        /// Builds a short log line with only UserId, NickName, Level, Balance and AvatarId; the
        /// Guid is passed through GuidHelper.GetUserId rather than printed raw, and the other
        /// fields are left out.
        /// </summary>
        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.AppendFormat("UserId={0}, NickName={1}, Level={2}, Balance={3}, AvatarId={4}",
                                 GuidHelper.GetUserId(UserId), NickName, Level, Balance, AvatarId);
            return builder.ToString();
        }
    }
}
