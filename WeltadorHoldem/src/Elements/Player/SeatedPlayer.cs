/*
 * Defines the immutable per-seat snapshot of a player and the settable parameter bag used to build
 * it. Callers fill a SeatedPlayerParameters, as MutableSeatedPlayer.Snapshot does, and pass it to
 * the SeatedPlayer constructor. The constructor copies each value once into read-only fields, so
 * later changes to the bag do not reach the snapshot. Equality and hashing come from Player and
 * depend only on the id, so snapshots of one player taken at different moments compare equal.
 */
using System;
using Weltador.Holdem.Elements.Table;
using ProtoBuf;

namespace Weltador.Holdem.Elements.Player
{
    /// <summary>
    /// Every property is independent and optional, and any property left unset reaches the snapshot
    /// as 0, false or null.
    /// </summary>
    public class SeatedPlayerParameters
    {
        public PlayerId Id
        {
            get;
            set;
        }

        public SeatId SeatId
        {
            get;
            set;
        }

        public String Name
        {
            get;
            set;
        }

        public long StackValue
        {
            get;
            set;
        }

        public long BetChipsValue
        {
            get;
            set;
        }

        public int Rank
        {
            get;
            set;
        }

        public bool SittingIn
        {
            get;
            set;
        }

        public bool Folded
        {
            get;
            set;
        }

        public bool IsWaitForJoin
        {
            get;
            set;
        }

        public string CountryCode
        {
            get;
            set;
        }

        public int AvatarId
        {
            get;
            set;
        }

        public bool IsWaiting
        {
            get;
            set;
        }

        public int RemainingRebuyCount
        {
            get;
            set;
        }

        /// <summary>
        /// Spelled AddonAmount here and exposed as AddOnAmount on SeatedPlayer.
        /// </summary>
        public long AddonAmount
        {
            get;
            set;
        }

        public bool IsTourneySitOut
        {
            get;
            set;
        }

        public bool IsBountyTourney
        {
            get;
            set;
        }

        public long BountyStackValue
        {
            get;
            set;
        }

        public bool IsInTheMoney
        {
            get;
            set;
        }

        public string AvatarType
        {
            get;
            set;
        }

        public string AvatarUrl
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Read-only view of one seated player at one moment, holding chip counts as plain numbers
    /// rather than chip piles.
    /// </summary>
    public class SeatedPlayer : Player, IComparable<SeatId>
    {
        private readonly long _betChipsValue;

        private readonly bool _folded;

        private readonly SeatId _seatId;

        private readonly bool _sittingIn;

        private readonly long _stackValue;

        private readonly bool _isWaitForJoin;

        private readonly int _rank;

        private readonly string _countryCode;

        private readonly int _avatarId;

        private readonly int _remainingRebuyCount;

        private readonly long _addOnAmount;

        private readonly bool _isTourneySitOut;

        private readonly bool _isBountyTourney;

        private readonly long _bountyStackValue;

        private readonly bool _isInTheMoney;

        private readonly bool _isWaiting;

        private readonly string _avatarUrl;

        private readonly string _avatarType;

        /// <summary>
        /// Copies each parameter into its field one to one and keeps no reference to the parameter
        /// object.
        /// </summary>
        public SeatedPlayer(SeatedPlayerParameters param)
            : base(param.Id, param.Name)
        {
            _seatId = param.SeatId;
            _stackValue = param.StackValue;
            _betChipsValue = param.BetChipsValue;
            _rank = param.Rank;
            _sittingIn = param.SittingIn;
            _folded = param.Folded;
            _isWaitForJoin = param.IsWaitForJoin;
            _countryCode = param.CountryCode;
            _avatarId = param.AvatarId;
            _remainingRebuyCount = param.RemainingRebuyCount;
            _addOnAmount = param.AddonAmount;
            _isTourneySitOut = param.IsTourneySitOut;
            _isBountyTourney = param.IsBountyTourney;
            _bountyStackValue = param.BountyStackValue;
            _isInTheMoney = param.IsInTheMoney;
            _isWaiting = param.IsWaiting;
            _avatarUrl = param.AvatarUrl;
            _avatarType = param.AvatarType;
        }

        /// <summary>
        /// Leaves every field at its default, including a null SeatId, and Player's protected
        /// constructor leaves id and name null.
        /// </summary>
        protected SeatedPlayer()
        {
        }

        public SeatId SeatId
        {
            get { return _seatId; }
        }

        /// <summary>
        /// StackValue is the chips still behind the player and BetChipsValue the chips already in
        /// the bet pile; MutableSeatedPlayer's SeatedPlayer constructor restores both.
        /// </summary>
        public long StackValue
        {
            get { return _stackValue; }
        }

        public long BetChipsValue
        {
            get { return _betChipsValue; }
        }

        public bool IsSittingIn
        {
            get { return _sittingIn; }
        }

        /// <summary>
        /// Recorded here, but a MutableSeatedPlayer rebuilt from this snapshot starts unfolded.
        /// </summary>
        public bool IsFolded
        {
            get { return _folded; }
        }

        public bool IsWaitForJoin
        {
            get { return _isWaitForJoin; }
        }

        public int Rank
        {
            get { return _rank; }
        }

        public string CountryCode
        {
            get { return _countryCode; }
        }

        public int AvatarId
        {
            get { return _avatarId; }
        }

        public int RemainingRebuyCount
        {
            get { return _remainingRebuyCount; }
        }

        public long AddOnAmount
        {
            get { return _addOnAmount; }
        }

        public bool IsBountyTourney
        {
            get { return _isBountyTourney; }
        }

        public bool IsTourneySitOut
        {
            get { return _isTourneySitOut; }
        }

        public long BountyStackValue
        {
            get { return _bountyStackValue; }
        }

        public bool IsInTheMoney
        {
            get { return _isInTheMoney; }
        }

        public bool IsWaiting
        {
            get { return _isWaiting; }
        }

        public string AvatarUrl
        {
            get { return _avatarUrl; }
        }

        public string AvatarType
        {
            get { return _avatarType; }
        }

        public int CompareTo(SeatId o)
        {
            return 0;
        }

        /// <summary>
        /// Shows only the id, unlike Player's name-and-id form.
        /// </summary>
        public override string ToString()
        {
            return Id.ToString();
        }
    }
}
