/*
 * Carries a user's answer to a private room invitation. The response echoes the room Guid and the
 * decision back.
 */
using System;
using ProtoBuf;
using Weltador.Common.Attributes;

namespace Norsatix.Services.Protocol.PrivateLobby {
	[ProtoContract(ImplicitFields = ImplicitFields.AllPublic), Preserve(AllMembers = true)]
	public class DecideInvitePrivateRoomMemberRequest {
		[UserIdProperty] public Guid UserId;
		[SetByServer] public Guid RoomId;
		/// <summary>
		/// True accepts the invitation and false declines it.
		/// </summary>
		public bool Accept;
	}
	[Preserve(AllMembers = true), ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
	public class DecideInvitePrivateRoomMemberResponse : Response {
		public Guid RoomId;
		public bool Accept;
	}
}
