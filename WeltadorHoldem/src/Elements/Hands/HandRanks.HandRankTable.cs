using System.Collections.Generic;
using System.Linq;
using Weltador.Holdem.Elements.Cards;

namespace Weltador.Holdem.Elements.Hands
{
	public sealed partial class HandRanks
	{
		/// <summary>
		/// Builds the five-card table: every rank multiset (five of a kind aside) as a non-flush
		/// and every set of five different ranks once more as a flush, scored by category and
		/// then by the ranks in the order that decides ties (bigger groups first, a straight by its
		/// top card, the wheel five-high). Sorting the scores strongest first gives rank 1, the
		/// royal flush, down to 7462, seven-high.
		/// </summary>
		private void LoadHandRanks()
		{
			// Local, not static: the singleton is built by a static initializer in another file.
			string[] shortCodes = { "HC", "1P", "2P", "3K", "S", "F", "FH", "4K", "SF" };
			string[] longFormats = { "{0}-High", "Pair of {1}", "{1} and {2}", "Three {1}", "{0}-High Straight", "{0}-High Flush", "{1} Full of {2}", "Four {1}", "{0}-High Straight Flush" };
			string[] plurals = { "Twos", "Treys", "Fours", "Fives", "Sixes", "Sevens", "Eights", "Nines", "Tens", "Jacks", "Queens", "Kings", "Aces" };
			var hands = new List<KeyValuePair<long, int[]>>();
			for (var code = 0; code < 371293; code++) // 13^5 rank tuples, kept when non-increasing
			{
				var ranks = new int[5];
				for (int i = 4, c = code; i >= 0; i--, c /= 13)
					ranks[i] = c % 13;
				if (Enumerable.Range(1, 4).Any(i => ranks[i] > ranks[i - 1]) || ranks[0] == ranks[4])
					continue;
				// Distinct ranks, ordered by group size then rank, both descending.
				var groups = ranks.GroupBy(r => r).OrderByDescending(g => g.Count()).ThenByDescending(g => g.Key).ToList();
				var sizes = string.Concat(groups.Select(g => g.Count()));
				var order = groups.Select(g => g.Key).ToList();
				var category = sizes == "41" ? 7 : sizes == "32" ? 6 : sizes == "311" ? 3 : sizes == "221" ? 2 : sizes == "2111" ? 1 : 0;
				if (category == 0)
				{
					var wheel = ranks[0] == 12 && ranks[1] == 3;
					if (wheel || ranks[0] - ranks[4] == 4)
					{
						category = 4;
						order = new List<int> { wheel ? 3 : ranks[0] };
					}
					hands.Add(new KeyValuePair<long, int[]>(Score(category + (category == 4 ? 4 : 5), order), ranks));
				}
				hands.Add(new KeyValuePair<long, int[]>(Score(category, order), ranks));
			}
			var rank = 0;
			foreach (var hand in hands.OrderByDescending(h => h.Key))
			{
				var category = (int)(hand.Key >> 20);
				var order = Enumerable.Range(0, 5).Select(i => (int)(hand.Key >> (16 - 4 * i)) & 15).ToArray();
				var product = hand.Value.Aggregate(1, (current, r) => current * Rank.Values[r].Prime);
				var description = ++rank == 1 ? "Royal Flush" : string.Format(longFormats[category], Rank.Values[order[0]].LongDescription, plurals[order[0]], plurals[order[1]]);
				AddHandRank(Hand.GetHandHashCode(product, category == 5 || category == 8), rank, rank == 1 ? "RF" : shortCodes[category], description);
			}
		}

		/// <summary>
		/// Category in bits 20 and up, then the deciding ranks four bits each, highest first.
		/// </summary>
		private static long Score(int category, IList<int> order)
		{
			long score = category;
			for (var i = 0; i < 5; i++)
				score = (score << 4) + (i < order.Count ? order[i] : 0);
			return score;
		}
	}
}
