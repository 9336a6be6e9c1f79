/*
 * Asks for a private room's tourney details for a user and returns them as a single
 * BriefTourneyEntryInformation, which stays null if the message omits it.
 */
using System;
using ProtoBuf;
using Weltador.Common.Attributes;

namespace Norsatix.Services.Protocol.PrivateLobby {
	[ProtoContract(ImplicitFields = ImplicitFields.AllPublic), Preserve(AllMembers = true)]
	public class PrivateTourneyInfoRequest {
		[UserIdProperty] public Guid UserId;
		[SetByServer] public Guid RoomId;
	}
	[ProtoContract(ImplicitFields = ImplicitFields.AllPublic), Preserve(AllMembers = true)]
	public class PrivateTourneyInfoResponse : Response {
		public BriefTourneyEntryInformation TourneyInfo;
	}
}
