/*
 * Request and response for paying into a private tourney, identified by tourney and user Guids.
 * The response defines no fields beyond Response.
 */
using System;
using ProtoBuf;
using Weltador.Common.Attributes;

namespace Norsatix.Services.Protocol.PrivateLobby {
	[Preserve(AllMembers = true), ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
	public class PayPrivateTourneyRequest {
		public Guid TourneyId;
		[UserIdProperty] public Guid UserId;
	}

	[Preserve(AllMembers = true), ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
	public class PayPrivateTourneyResponse : Response {}
}
