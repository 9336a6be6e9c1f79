/*
 * Collects the fixed timing values, iTween ease types and chip layout sizes used by table
 * animations, such as dealing, showing and folding cards, posting blinds, piling bets and moving
 * chips to winners.
 */
using UnityEngine;

namespace Assets.TableData
{
    /// <summary>
    /// These are const values, so each use gets its value copied in at compile time, and code that
    /// reads them must be rebuilt after a change.
    /// </summary>
    public class MotionTimeConfig
    {
        //Game Motion Time Constants

        public const float CollectPile = 0.5f;

        /// <summary>
        /// Winner chip motion uses three values: the move itself, a delay before it and a delay
        /// before hiding.
        /// </summary>
        public const float WinnerChipMove = 0.5f;
        public const float WinnerChipMoveDelay = 0.1f;
        public const float WinnerChipHideDelay = 1f;

        public const float CommunityCardMove = 0.5f;
        public const float FoldCardMove = 0.3f;
        public const float ShowCardMove = 0.3f;
        public const float ShowCardOpen = 0.6f;
        public const float BlindPostDelayTime = 0.3f;

        public const float AnteBlindPostDelay = 0.1f;
        public const float HoleCardDealing = 0.5f;
        public const float HoleCardDealingAfterDelay = 1f;

        public const float HoleCardShaded = 0.5f;
        public const float BalanceDisplayOfSitout = 0.7f;
        public const float EventOverlappingLock = 0.5f;

        public const float TableMenuOpenAndclose = 0.3f;
        /// <summary>
        /// The emoticon, voice and give-up values are several seconds long, far longer than the
        /// card and chip motions.
        /// </summary>
        public const float EmoticonPlayTime = 3f;
        public const float VoicePlayTime = 10f;
        public const float AskGiveUpMatch = 5f;

        public const float ChipPileTime = 0.3f;
        public const float ChipPileDelayTime = 0.2f;
        public const float ChipStackTime = 0.2f;
        public const float ChipStackDelayTime = 0.0f;
        /// <summary>
        /// The pile and stack motions share the same ease, so changing one alone makes them differ.
        /// </summary>
        public const iTween.EaseType ChipPileEasyType = iTween.EaseType.easeOutQuart;
        public const iTween.EaseType ChipStackEasyType = iTween.EaseType.easeOutQuart;
        
        //Dimension for the chip
        public const float ChipStackHeight = 4;

        public const float ChipScale = 0.7f;

        public const float ChipDisperseRangeHorz = 75.0f;
        public const float ChipDisperseRangeVert = 50.0f;

        public const float MotionTotalTime = 0.8f;
        public const int MotionTotalChip = 6;
        public const iTween.EaseType MotionEasyType = iTween.EaseType.easeInQuad;
        public const float MotionStartPercent = 0.6f;
    }
}
