/*
 * Holds the result of describing a poker hand: a rank code, up to two text arguments and the cards
 * in display order, and passes the code and arguments to the string table for display text. The
 * hand extension methods fill it in, and they return the null Empty value when too few cards are
 * known.
 */
using Assets.Scripts.Util;
using Weltador.Holdem.Elements.Cards;

namespace Assets.TableData
{
    /// <summary>
    /// 핸드 Description Model
    /// </summary>
    public sealed class HandDescriptor
    {

        /// <summary>
        /// Ten codes, where GetDescriptor uses index 0 in place of a hand's own short description
        /// when its Rank is 1.
        /// </summary>
        public static readonly string[] HandRankStrings = {"RF", "SF", "4K", "FH", "F", "S", "3K", "2P", "1P", "HC"};
        /// <summary>
        /// Empty is null, so callers must check a returned descriptor before reading it.
        /// </summary>
        public static HandDescriptor Empty = null;
        public HandDescriptor()
        {
            HandDescription = string.Empty;
            ShortDescriptions = new object[] { string.Empty, string.Empty } ;
        }

        public string HandDescription { get; set; }
        public object[] ShortDescriptions { get; set; }

        public Card[] OrderedCards { get; set; }

        public bool IsHandExist{
            get { return !string.IsNullOrEmpty(HandDescription) || HandDescription == "0"; }
        }

        /// <summary>
        /// Tests the argument, not this instance: six of the ten codes count, while 3K, 2P, 1P and
        /// HC do not.
        /// </summary>
        public bool IsLuckyHand(HandDescriptor handDescriptor)
        {
            return handDescriptor.HandDescription == "4K" || handDescriptor.HandDescription == "SF" || handDescriptor.HandDescription == "RF" || handDescriptor.HandDescription == "S" || handDescriptor.HandDescription == "FH" || handDescriptor.HandDescription == "F";
        }

        public HandDescriptor Self
        {
            get { return this;}
        }

        public override string ToString()
        {
            return StringTableHelper.FromStringTable(HandDescription, ShortDescriptions);
        }
    }
}
