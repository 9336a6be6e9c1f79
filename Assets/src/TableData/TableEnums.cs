namespace Assets.TableData
{
    /// <summary>
    /// The action label shown on a seat. None (the default) shows nothing.
    /// </summary>
    public enum LastActionStatus
    {
        None,
        SmallBlind,
        BigBlind,
        Straddle,
        Ante,
        Check,
        Call,
        Bet,
        Raise,
        Fold,
        AllIn,
        Show,
        Muck,
        WaitForBigBlind,
        WaitForStraddle
    }

    /// <summary>
    /// What the reserve toggle offers while another player acts. Unknown offers nothing.
    /// </summary>
    public enum ReserveActionStatus
    {
        Unknown,
        Fold,
        FoldToAnyBet
    }

    /// <summary>
    /// Why a table session ends; ClientGameTable.NormalTerminationTable decides from it whether to
    /// send the termination request and whether to close the socket.
    /// </summary>
    public enum NormalTerminationType
    {
        Request,
        Logout,
        LeaveNotify,
        Immigration,
        SocketClose
    }

    /// <summary>
    /// How open tables share the screen. FullView (the default) shows one table at a time.
    /// </summary>
    public enum TableViewType
    {
        FullView,
        TileView,
        MultiView
    }

    public enum MenuType
    {
        None,
        Home,
        Option,
        Profile,
        HandHistory,
        LastHand,
        AddTable,
        ChangeTable,
        LeaveSeat,
        ReserveLeaveSeat,
        LeaveTable,
        LeavePrivate,
        AddChip,
        Rebuy,
        AddOn,
        AddOnToggle,
        Sitout,
        Straddle,
        AutoPlay,
        Emoticon,
        GoShop,
        LossLimits,
        TimeAlrimi,
        HomeGameMembers,
        HomeGameSettings,
        TourneyInfo,
        TourneyLobby
    }

    public enum FeatureTypes
    {
        None,
        Sitout,
        Straddle,
        Rebuy,
        AddOnButton,
        AddOnToggle
    }

    public enum ActionMenuType
    {
        None
    }

    /// <summary>
    /// Seat layout of a HUD prefab: "MainHud_{SeatPositionType}_{7|9}". The Hero seat shows the
    /// local player.
    /// </summary>
    public enum SeatPositionType
    {
        Hero,
        Left
    }

    /// <summary>
    /// Values of the rank animator's integer "state" parameter.
    /// </summary>
    public enum ETableRankState
    {
        NoRank,
        RFRank,
        SFRank,
        FCRank,
        FHRank,
        FSRank,
        STRank
    }

    /// <summary>
    /// Table sound effects; SoundManager plays them by name.
    /// </summary>
    public enum SoundType
    {
        DealCard,
        FlopCardOpen,
        TurnRiveropen,
        RabbitCard,
        Check,
        Call,
        BetRaise,
        Fold,
        ShowCard,
        TurnToAct,
        TourneyStart,
        TourneyEliminated
    }

    public enum VoiceType
    {
        VoiceAllin
    }

    /// <summary>
    /// Menu, feature and action-menu presses published through a view's message broker.
    /// </summary>
    public interface IGameTableEvent<T>
    {
        T Type { get; set; }
        bool? Value { get; set; }
    }

    /// <summary>
    /// Raised by a seat's hand-rank button.
    /// </summary>
    public delegate void HandRankOnEvent();
}
