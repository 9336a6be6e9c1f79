/*
 * Requests the private tourney templates for a user and returns them as a list.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using Weltador.Common.Attributes;

namespace Norsatix.Services.Protocol.PrivateLobby {
	[Preserve(AllMembers = true), ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
	public class PrivateTourneyTemplateRequest {
		[UserIdProperty] public Guid UserId;
	}

	[Preserve(AllMembers = true), ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
	public class PrivateTourneyTemplateResponse : Response { 
		/// <summary>
		/// Not initialized, so it is null when absent. An empty list also arrives as null, because
		/// protobuf writes nothing for an empty repeated field.
		/// </summary>
		public List<PrivateTourneyTemplateInformation> TemplateList;
	}
}
