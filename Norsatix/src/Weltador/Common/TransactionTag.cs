using ProtoBuf;

namespace Weltador.Common
{    
    /// <summary>
    /// Members take implicit values 0, 1, 2 in declaration order, and those numbers are what get
    /// stored and sent, so new tags go at the end and none may be reordered or removed.
    /// </summary>
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public enum TransactionTag
    {
        /// <summary>
        /// Zero, so an unset tag and a default value both read as NONE.
        /// </summary>
        NONE,
        DEBIT_CASHGAME_BUYIN,                   // 현금게임 입장
        DEBIT_CASHGAME_REBUY,                   // 현금게임 리바이 
        DEBIT_TOURNAMENT_BUYIN,                 // 토너먼트 엔트리 수수료
        DEBIT_TOURNAMENT_ADDON,                 // 토너먼트 애드온
        DEBIT_TOURNAMENT_REBUY,                 // 토너먼트 리바이
        CREDIT_CASHGAME_CASHOUT,                // 현금게임 소지금 돌려주기
        CREDIT_CASHGAME_REMOVE_CHIPS,           // 현금게임 칩 제거
        CREDIT_CASHGAME_JACKPOT,                // 현금게임 잭팟
        CREDIT_CASHGAME_REFUND,                 // 현금게임 환불
        CREDIT_TOURNAMENT_PRIZE,                // 토너먼트 상금 지급
        CREDIT_TOURNAMENT_COMPLETED,            // 토너먼트에서 우승
        CREDIT_TOURNAMENT_BOUNTY,               // 토너머느 바운티
        CREDIT_TOURNAMENT_UNREGISTER,           // 토너먼트 등록 취소
        CREDIT_TOURNAMENT_ENTRY_REFUND,         // 토너먼트 등록 취소로 인한 수료 환불
        CREDIT_TOURNAMENT_CANCEL_ADDON,         // 토너먼트 애드온 취소로 인한 수수료 환불
              
        /// <summary>
        /// The blank line only groups entries; the numbering runs on unbroken from the tournament
        /// tags.
        /// </summary>
        DEBIT_SNG_BUYIN,                       // Sng 엔트리 수수료
        CREDIT_SNG_PRIZE,                      // Sng 상금 지급
        CREDIT_SNG_COMPLETED,                  // Sng 에서 우승
        CREDIT_SNG_UNREGISTER,                 // Sng 등록 취소
        CREDIT_SNG_ENTRY_REFUND,                // Sng 등록 취소로 인한 수료 환불

        DEBIT_DUMP_BUYIN,                       //dump reward buy
        CREDIT_DUMP_CASHOUT,                    //dump reward cashout   

        DEBIT_PRIVATE_TOURNAMENT_PAY,        // 게임 종료후 돈 냈을 경우
        CREDIT_PRIVATE_TOURNAMENT_PAY_REFUND,       // 사전 정산받은 chips 돌려받기

        /// <summary>A buy-in refused because it passes the player's limit.</summary>
        PreBuyInLimitExceeded
    }
}
