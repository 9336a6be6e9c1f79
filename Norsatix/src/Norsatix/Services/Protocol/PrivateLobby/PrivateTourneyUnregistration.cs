/*
 * Withdraws a user's registration from a private tourney by room and tourney Guids. The response
 * adds nothing to Response.
 */
using System;
using ProtoBuf;
using Weltador.Common.Attributes;

namespace Norsatix.Services.Protocol.PrivateLobby {
	[ProtoContract(ImplicitFields = ImplicitFields.AllPublic), Preserve(AllMembers = true)]
	public class PrivateTourneyUnregistrationRequest {
		[UserIdProperty] public Guid UserId;
		[SetByServer] public Guid RoomId;
		public Guid TourneyId;
	}
	[Preserve(AllMembers = true), ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
	public class PrivateTourneyUnregistrationResponse : Response {}
}
