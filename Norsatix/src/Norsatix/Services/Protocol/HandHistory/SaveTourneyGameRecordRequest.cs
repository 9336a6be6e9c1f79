/*
 * Carries one tourney's summary and its per-game records in a single protobuf message. Public
 * fields are serialized implicitly, so protobuf-net numbers them by alphabetical name, and
 * renaming a field can change its wire tag.
 */
using System.Collections.Generic;
using ProtoBuf;
using Norsatix.Services.Protocol.Account;
using Weltador.Common;
using Weltador.Common.Attributes;
using Weltador.Common.ProtocolTypes;

namespace Norsatix.Services.Protocol.HandHistory {
	[ProtoContract(ImplicitFields = ImplicitFields.AllPublic), Preserve(AllMembers = true)]
	public class SaveTourneyGameRecordRequest
	{
		public long TourneyId;
		public TourneyType TourneyType;
		public string TourneyName;
		public string BrandName;
		public int TourneyBrandId;
		public int TourneyJoinType;
		public string StartTime;
		public string EndTime;
		public int Entrants;
		/// <summary>
		/// Starts as an empty list, so records can be added without a null check.
		/// </summary>
		public List<TourneyGameRecord> Records = new List<TourneyGameRecord>();
	}
}
