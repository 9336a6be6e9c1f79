/*
 * Holds one tourney player's state. Identity and display fields are plain properties. Standings,
 * chips, drop-out flags, rebuy/add-on values and award are UniRx reactive properties that start at
 * their type defaults and notify subscribers.
 */
using UniRx;

namespace Assets.Scripts.GameDataModels.Tourney
{
    public class TourneyPlayerViewModel
    {
        public System.Guid UserId { get; set; }
        public System.Guid TableId { get; set; }

        public string NickName { get; set; }
        public int AvatarId { get; set; }

        /// <summary>
        /// These fields are public and writable, so change them through .Value: existing
        /// subscriptions stay on the original instance.
        /// </summary>
        public ReactiveProperty<int> Place = new ReactiveProperty<int>();

        public ReactiveProperty<long> Chips = new ReactiveProperty<long>();
        public ReactiveProperty<long> Bounty = new ReactiveProperty<long>();
        public ReactiveProperty<int> KoPlayerCount = new ReactiveProperty<int>();

        public ReactiveProperty<bool> IsDroppedOut = new ReactiveProperty<bool>();
        public ReactiveProperty<bool> IsDroppedOutByNotify = new ReactiveProperty<bool>();

        public ReactiveProperty<int> RemainingRebuyCount = new ReactiveProperty<int>();
        /// <summary>
        /// A ReactiveProperty skips assignments equal to its current value, so setting this to true
        /// twice fires only once.
        /// </summary>
        public ReactiveProperty<bool> RebuyAllInTrigger = new ReactiveProperty<bool>();
        public ReactiveProperty<long> AddOnAmount = new ReactiveProperty<long>();

        public ReactiveProperty<long> AwardedMoney = new ReactiveProperty<long>();
    }
}
