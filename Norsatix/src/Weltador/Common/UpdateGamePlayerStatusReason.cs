/*
 * Reasons serialized with protobuf-net, where implicit numbering runs from
 * OnLeaveTableHoldemPlayer as 0 to OnGameEnd as 9.
 */
using ProtoBuf;

namespace Weltador.Common
{
    // Remark : Component 명 ( to) Reason 발생 원인 ( from ) 
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public enum UpdateGamePlayerStatusReason
    {
        /// <summary>
        /// Inserting a member here shifts every later value.
        /// </summary>
        OnLeaveTableHoldemPlayer,
        OnLeaveTable,
        CreatePlayer,
        Initialize,
        OnTakeSeat,
        OnLeaveSeat,
        OnSitIn,
        OnSitOut,
        OnGameStart,
        OnGameEnd,
        
    }
}
