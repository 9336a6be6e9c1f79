/*
 * Request and response pair for cancelling a private tourney, keyed by the tourney Guid and the
 * user Guid. The response adds nothing to Response.
 */
using System;
using ProtoBuf;
using Weltador.Common.Attributes;

namespace Norsatix.Services.Protocol.PrivateLobby {
	[ProtoContract(ImplicitFields = ImplicitFields.AllPublic), Preserve(AllMembers = true)]
	public class CancelPrivateTourneyRequest {
		public Guid TourneyId;
		[UserIdProperty] public Guid UserId;
	}
	[ProtoContract(ImplicitFields = ImplicitFields.AllPublic), Preserve(AllMembers = true)]
	public class CancelPrivateTourneyResponse : Response {
	}
}
