/*
 * Reasons attached to a table update, which protobuf-net serializes as their integer values, so
 * changing a number changes what existing serialized data decodes to. None is zero. Values 1 to 25
 * cover game, seat, queue and tourney table events, and the member and private-table reasons start
 * at 31.
 */
#pragma warning disable
namespace Weltador.Common
{

	
    [global::ProtoBuf.ProtoContract(ImplicitFields=global::ProtoBuf.ImplicitFields.AllFields)]
    public enum TableUpdateReason
    {
        None = 0,
        GameEndDone = 1,
        GameInit = 2,
        GetLastSaveBalance = 3,
        ResetLastSaveBalance = 4,
        SaveLastBalance = 5,
        ReserveSeat = 6,
        ReserveSeatCancel = 7,
        TakeSeat = 8,
        LeaveSeat = 9,
        WaitingQueuePlace = 10,
        WaitingQueueCancel = 11,
        SitIn2 = 12,
        SitOut2 = 13,
        GameTableCreated = 14,
        GameTableClosed = 15,
        OnGameEnd = 16,
        OnPlayerBuyInChanged = 17,
        CheckReservedExpire = 18,
        SetPrivateTable = 19,
        QueueMoveTablePlayer = 20,
        CheckStandbyPlayerOn = 21,
        CheckStandbyPlayerOff = 22,
        OnDealingEntering = 23,
        ProcessCreateTourneyTable = 24,
        ProcessCloseTourneyTable = 25,
        /// <summary>
        /// Numbers 26 to 30 are not assigned to any member.
        /// </summary>
        InvitedTableMember = 31,
        AcceptedInviteTableMember = 32,
        DeniedInviteTableMember = 33,
        CanceledInviteTableMember = 34,
        JoinedTableMember = 35,
        /// <summary>
        /// The number 36 is skipped between JoinedTableMember and AcceptedJoinTableMember.
        /// </summary>
        AcceptedJoinTableMember = 37,
        DeniedJoinTableMember = 38,
        CanceledJoinTableMember = 39,
        UnregistedTableMember = 40,
        PrivateTableSettingChanged = 41,
        ChangePrivateHands = 42,
        BanTableMember = 43,
        ReleaseBanTableMember = 44,
        ActiveChanged = 45,
        TableConfigChanged = 46,
    }

}
