/*
 * Searches private rooms by keyword and an optional room type. The response carries its own
 * RoomType next to the list of matching rooms.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using Norsatix.Services.Protocol.Account;
using Weltador.Common;
using Weltador.Common.Attributes;
using Weltador.Common.ProtocolTypes;

namespace Norsatix.Services.Protocol.PrivateLobby {
	[Preserve(AllMembers = true), ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
	public class SearchPrivateRoomRequest {
		[UserIdProperty] public Guid UserId;
		public string Keyword;
		/// <summary>
		/// Nullable, so null puts no room type on the wire, unlike any enum value, including the
		/// zero value.
		/// </summary>
		public PrivateRoomType? RoomType;
		public SearchPrivateRoomRequest() {
		}
	}

	[Preserve(AllMembers = true), ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
	public class SearchPrivateRoomResponse : Response {
		public PrivateRoomType? RoomType;
		/// <summary>
		/// Null until it is set. An empty list sent as a repeated field also arrives as null.
		/// </summary>
		public List<PrivateRoomForLobby> Rooms;
		public SearchPrivateRoomResponse() {
		}
	}
}
