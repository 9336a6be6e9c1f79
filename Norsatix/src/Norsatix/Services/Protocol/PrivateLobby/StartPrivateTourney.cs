/*
 * Asks to start a private tourney. The room and tourney Guids are marked SetByServer beside the
 * caller's user id, and the response returns a tourney Guid.
 */
using System;
using ProtoBuf;
using Weltador.Common.Attributes;

namespace Norsatix.Services.Protocol.PrivateLobby {
	[ProtoContract(ImplicitFields = ImplicitFields.AllPublic), Preserve(AllMembers = true)]
	public class StartPrivateTourneyRequest {
		[UserIdProperty] public Guid UserId;
		[SetByServer] public Guid RoomId;
		[SetByServer] public Guid TourneyId;
	}
	[ProtoContract(ImplicitFields = ImplicitFields.AllPublic), Preserve(AllMembers = true)]
	public class StartPrivateTourneyResponse : Response {
		public Guid TourneyId;
	}
}
