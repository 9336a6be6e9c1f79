/*
 * Creates a private tourney from a template with a chosen name. The response returns the new
 * tourney's Guid together with a room Guid.
 */
using System;
using ProtoBuf;
using Weltador.Common.Attributes;

namespace Norsatix.Services.Protocol.PrivateLobby {
	[ProtoContract(ImplicitFields = ImplicitFields.AllPublic), Preserve(AllMembers = true)]
	public class CreatePrivateTourneyRequest {
		[UserIdProperty] public Guid UserId;
		[SetByServer] public Guid RoomId;
		/// <summary>
		/// The template is chosen by an int, unlike tourneys and rooms, which are keyed by Guids.
		/// </summary>
		public int PrivateTourneyTemplateId;
		public string TourneyName;
	}

	[Preserve(AllMembers = true), ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
	public class CreatePrivateTourneyResponse : Response {
		public Guid TourneyId;
		public Guid RoomId;
	}
}
