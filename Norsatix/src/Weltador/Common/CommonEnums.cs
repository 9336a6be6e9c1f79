using ProtoBuf;

namespace Weltador.Common
{
    /// <summary>Error codes the client shows from its string table (see ClientErrorCodeHelper).</summary>
    public enum ClientErrorCode
    {
        None = 0
    }

    /// <summary>The kind of a balance transaction, one per Prepare/Complete pair of the account service.</summary>
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public enum TransactionType
    {
        BuyIn,
        DebitGGP,
        CashOut,
        CreditGGP,
        Deduction
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public enum KickOutReason
    {
        None = 0
    }

    /// <summary>
    /// The stage of a hold'em hand, in the order a hand runs through them. Hand histories map the
    /// betting stages by name onto the client's street types.
    /// </summary>
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public enum GameHoldemState
    {
        None,
        Opening,
        PreFlop,
        Flop,
        Turn,
        River,
        Showdown,
        Closing,
        Finish,
        /// <summary>A waiting state in which the client offers no fold.</summary>
        GAME_STATE_WAIT_ACCEPT_CAGE
    }

    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public enum TourneyBountyType
    {
        None,
        Bounty
    }

    /// <summary>How a tourney's breaks recur: every few blind levels, or every Term of clock time.</summary>
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public enum TourneyBreakType
    {
        Level,
        GameTime
    }

    /// <summary>Where a private-table setting may be offered.</summary>
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    [System.Flags]
    public enum PrivateTableAvailableLabel
    {
        None = 0,
        Advanced = 2
    }

    /// <summary>A special table action recorded in a hand history.</summary>
    [ProtoContract(ImplicitFields = ImplicitFields.AllPublic)]
    public enum TableActionType
    {
        None,
        AIIO
    }
}
