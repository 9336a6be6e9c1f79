/*
 * Declares the protobuf-net messages for private-table actions: requests paired with
 * Response-derived replies, an invitation notice, and NotifyIssuedRubyBackParameter built on
 * NotifyTableParameter. Every class uses ImplicitFields.AllPublic, so protobuf-net numbers the
 * public fields and properties in alphabetical order of name. Adding, removing or renaming a
 * member can therefore shift the tags of the members that sort after it, and peers built from the
 * older layout then read the wrong fields.
 */
using Weltador.Common.Attributes;
using ProtoBuf;
using System;
using System.Collections.Generic;


namespace Norsatix.Services.Protocol.GameTable
{
    /// <summary>
    /// Tags follow name order, so Hands is 1, IsRemove is 2 and TableId is 3. A new field named,
    /// say, Count would take tag 1 and push the others up by one.
    /// </summary>
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
	[Preserve(AllMembers = true)]
    public class AddOrRemovePrivateHandsRequest
    {
        public Guid TableId;
        public int Hands;
        public bool IsRemove;
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    [Preserve(AllMembers = true)]
    public class AddOrRemovePrivateHandsResponse : Response
    {
    }

    [Preserve(AllMembers = true)]
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public class SetRegulationInformationRequest
    {
        /// <summary>
        /// These are properties rather than fields; AllPublic picks them up too. Each restriction
        /// travels as a flag plus its own amount, and nothing in this class ties one to the other.
        /// </summary>
        public int BaseTime { get; set; }

        public bool RestrictMaxBet { get; set; }
        public long MaxBetAmount { get; set; }

        public bool RestrictLossPerDay { get; set; }
        public long MaxDayLoss { get; set; }
    }

	[Preserve(AllMembers = true)]
	[ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
	public class GetTableMembersRequest
	{
		[UserIdProperty]
		public Guid UserId;
		public Guid TableId;
	}

	[Preserve(AllMembers = true)]
	[ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
	public class GetTableMembersResponse : Response
	{
		public Guid TableId;
		public List<TableMember> TableMembers = new List<TableMember>();   // none on the wire when empty
		/// <summary>
		/// protobuf-net runs the constructor by default, so both initializers keep these lists
		/// non-null on fresh and deserialized instances alike, and readers can iterate them without
		/// a null check.
		/// </summary>
		public List<Account.Account> BannedUsers = new List<Account.Account>();
	}

	[ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
	[Preserve(AllMembers = true)]
	public class GiveUpMatchRequest
	{
		[UserIdProperty]
		public Guid UserId;
		public Guid TableId;
	}

	[Preserve(AllMembers = true)]
	[ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
	public class GiveUpMatchResponse : Response
	{
	}

	[Preserve(AllMembers = true)]
	[ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
	public class InviteDumpTableRequest
	{
		[UserIdProperty]
		public Guid UserId;
		public Guid TableId;
		public string InviteeNickName;
	}

	[Preserve(AllMembers = true)]
	[ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
	public class InviteDumpTableResponse : Response
	{
	}

	/// <summary>
	/// Pushed on the session to the invited player.
	/// </summary>
	[Preserve(AllMembers = true)]
	[ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
	public class NotifyDumpTableInvitation
	{
		public string InviterNickName;
		public Guid TableId;
	}

	[ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
	[Preserve(AllMembers = true)]
	public class CancelInviteDumpTableRequest
	{
		[UserIdProperty]
		public Guid UserId;
		public Guid TableId;
	}

	[Preserve(AllMembers = true)]
	[ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
	public class CancelInviteDumpTableResponse : Response
	{
	}

	[ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
	[Preserve(AllMembers = true)]
	public class PausePrivateTableRequest
	{
		[UserIdProperty]
		public Guid UserId;
		public Guid TableId;
	}

	[ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
	[Preserve(AllMembers = true)]
	public class PausePrivateTableResponse : Response
	{
	}

	[ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
	[Preserve(AllMembers = true)]
	public class ResumePrivateTableRequest
	{
		[UserIdProperty]
		public Guid UserId;
		public Guid TableId;
	}

	[Preserve(AllMembers = true)]
	[ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
	public class ResumePrivateTableResponse : Response
	{
	}



	/// <summary>
	/// Tags for its own members are assigned alphabetically within this class: MaxGauge, RubyBack,
	/// RubyBackGauge, TableId, TableName, UserId.
	/// </summary>
	[Preserve(AllMembers = true)]
	[ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
	public class NotifyIssuedRubyBackParameter : NotifyTableParameter
	{
		[UserIdProperty]
		public Guid UserId;
		public Guid TableId;
		public string TableName;
        public long RubyBack;
        public int RubyBackGauge;
        public int MaxGauge;
	}
}
