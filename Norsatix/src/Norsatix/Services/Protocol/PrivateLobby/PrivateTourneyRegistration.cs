/*
 * Registers a user for a private tourney with a chosen buy-in type. Besides the user and tourney
 * keys, the request carries a room Guid and an AccountInfo, both marked SetByServer.
 */
using System;
using ProtoBuf;
using Norsatix.Services.Protocol.Account;
using Weltador.Common;
using Weltador.Common.Attributes;

namespace Norsatix.Services.Protocol.PrivateLobby {
	[ProtoContract(ImplicitFields = ImplicitFields.AllPublic), Preserve(AllMembers = true)]
	public class PrivateTourneyRegistrationRequest {
		[UserIdProperty] public Guid UserId;
		public Guid TourneyId;
		public TourneyBuyInType BuyInType;
		[SetByServer] public Guid RoomId;
		[SetByServer] public AccountInfo AccountInfo;
	}
	[Preserve(AllMembers = true), ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
	public class PrivateTourneyRegistrationResponse : Response {}
}
