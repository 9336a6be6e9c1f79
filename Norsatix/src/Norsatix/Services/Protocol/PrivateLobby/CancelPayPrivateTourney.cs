/*
 * Request and response pair for cancelling payment on a private tourney, keyed by tourney and user
 * Guids. The response adds no fields to Response.
 */
using System;
using ProtoBuf;
using Weltador.Common.Attributes;

namespace Norsatix.Services.Protocol.PrivateLobby {
	[ProtoContract(ImplicitFields = ImplicitFields.AllPublic), Preserve(AllMembers = true)]
	public class CancelPayPrivateTourneyRequest {
		public Guid TourneyId;
		[UserIdProperty] public Guid UserId;
	}
	[ProtoContract(ImplicitFields = ImplicitFields.AllPublic), Preserve(AllMembers = true)]
	public class CancelPayPrivateTourneyResponse : Response {}
}
