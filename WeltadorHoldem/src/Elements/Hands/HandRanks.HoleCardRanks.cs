/*
 * Builds the HandRanks table of two-card starting hands from an embedded text table. Each row
 * names two card ranks, a category code, a description and a strength number. For each row, the
 * two rank names are matched against Rank.Values, and their primes are multiplied into a key.
 * Hand.GetHandHashCode turns that key into a hash, which AddHoleCardRank registers together with
 * the strength, category and description. The rows cover 13 pairs and 78 unpaired rank
 * combinations and name ranks only, with no suits.
 */
using System;
using System.Linq;
using Weltador.Holdem.Elements.Cards;

namespace Weltador.Holdem.Elements.Hands
{
	public sealed partial class HandRanks
	{
		/// <summary>
		/// Single shared instance, created when the type is first initialised.
		/// </summary>
		private static readonly HandRanks _instance = new HandRanks();

		private void LoadHoleCardHandRanks()
		{
			try
			{
                // Each row reads RANK,RANK,category,description,strength, and the stronger rows
                // carry the lower strength numbers, from 10001 for a pair of aces to 10091 for
                // three-two; some rows have a space before the line break.
                string handRankTxt = "ACE,ACE,1P,Pair of Aces,10001 \r\nKING,KING,1P,Pair of Kings,10002 \r\nQUEEN,QUEEN,1P,Pair of Queens,10003 \r\nJACK,JACK,1P,Pair of Jacks,10004\r\nTEN,TEN,1P,Pair of Tens,10005 \r\nNINE,NINE,1P,Pair of Nines,10006 \r\nEIGHT,EIGHT,1P,Pair of Eights,10007 \r\nSEVEN,SEVEN,1P,Pair of Sevens,10008 \r\nSIX,SIX,1P,Pair of Sixes,10009\r\nFIVE,FIVE,1P,Pair of Fives,10010 \r\nFOUR,FOUR,1P,Pair of Fours,10011 \r\nTHREE,THREE,1P,Pair of Treys,10012 \r\nTWO,TWO,1P,Pair of Twos,10013 \r\nACE,KING,HC,Ace-High,10014 \r\nACE,QUEEN,HC,Ace-High,10015\r\nACE,JACK,HC,Ace-High,10016\r\nACE,TEN,HC,Ace-High,10017\r\nACE,NINE,HC,Ace-High,10018\r\nACE,EIGHT,HC,Ace-High,10019\r\nACE,SEVEN,HC,Ace-High,10020\r\nACE,SIX,HC,Ace-High,10021\r\nACE,FIVE,HC,Ace-High,10022\r\nACE,FOUR,HC,Ace-High,10023\r\nACE,THREE,HC,Ace-High,10024\r\nACE,TWO,HC,Ace-High,10025\r\nKING,QUEEN,HC,King-High,10026\r\nKING,JACK,HC,King-High,10027\r\nKING,TEN,HC,King-High,10028\r\nKING,NINE,HC,King-High,10029\r\nKING,EIGHT,HC,King-High,10030\r\nKING,SEVEN,HC,King-High,10031\r\nKING,SIX,HC,King-High,10032\r\nKING,FIVE,HC,King-High,10033\r\nKING,FOUR,HC,King-High,10034\r\nKING,THREE,HC,King-High,10035\r\nKING,TWO,HC,King-High,10036\r\nQUEEN,JACK,HC,Queen-High,10037\r\nQUEEN,TEN,HC,Queen-High,10038\r\nQUEEN,NINE,HC,Queen-High,10039\r\nQUEEN,EIGHT,HC,Queen-High,10040\r\nQUEEN,SEVEN,HC,Queen-High,10041\r\nQUEEN,SIX,HC,Queen-High,10042\r\nQUEEN,FIVE,HC,Queen-High,10043\r\nQUEEN,FOUR,HC,Queen-High,10044\r\nQUEEN,THREE,HC,Queen-High,10045\r\nQUEEN,TWO,HC,Queen-High,10046\r\nJACK,TEN,HC,Jack-High,10047\r\nJACK,NINE,HC,Jack-High,10048\r\nJACK,EIGHT,HC,Jack-High,10049\r\nJACK,SEVEN,HC,Jack-High,10050\r\nJACK,SIX,HC,Jack-High,10051\r\nJACK,FIVE,HC,Jack-High,10052\r\nJACK,FOUR,HC,Jack-High,10053\r\nJACK,THREE,HC,Jack-High,10054\r\nJACK,TWO,HC,Jack-High,10055\r\nTEN,NINE,HC,Ten-High,10056\r\nTEN,EIGHT,HC,Ten-High,10057\r\nTEN,SEVEN,HC,Ten-High,10058\r\nTEN,SIX,HC,Ten-High,10059\r\nTEN,FIVE,HC,Ten-High,10060\r\nTEN,FOUR,HC,Ten-High,10061\r\nTEN,THREE,HC,Ten-High,10062\r\nTEN,TWO,HC,Ten-High,10063\r\nNINE,EIGHT,HC,Nine-High,10064\r\nNINE,SEVEN,HC,Nine-High,10065\r\nNINE,SIX,HC,Nine-High,10066\r\nNINE,FIVE,HC,Nine-High,10067\r\nNINE,FOUR,HC,Nine-High,10068\r\nNINE,THREE,HC,Nine-High,10069\r\nNINE,TWO,HC,Nine-High,10070\r\nEIGHT,SEVEN,HC,Eight-High,10071\r\nEIGHT,SIX,HC,Eight-High,10072\r\nEIGHT,FIVE,HC,Eight-High,10073\r\nEIGHT,FOUR,HC,Eight-High,10074\r\nEIGHT,THREE,HC,Eight-High,10075\r\nEIGHT,TWO,HC,Eight-High,10076\r\nSEVEN,SIX,HC,Seven-High,10077\r\nSEVEN,FIVE,HC,Seven-High,10078\r\nSEVEN,FOUR,HC,Seven-High,10079\r\nSEVEN,THREE,HC,Seven-High,10080\r\nSEVEN,TWO,HC,Seven-High,10081\r\nSIX,FIVE,HC,Six-High,10082\r\nSIX,FOUR,HC,Six-High,10083\r\nSIX,THREE,HC,Six-High,10084\r\nSIX,TWO,HC,Six-High,10085\r\nFIVE,FOUR,HC,Five-High,10086\r\nFIVE,THREE,HC,Five-High,10087\r\nFIVE,TWO,HC,Five-High,10088\r\nFOUR,THREE,HC,Four-High,10089\r\nFOUR,TWO,HC,Four-High,10090\r\nTHREE,TWO,HC,Three-High,10091\r\n";

                // Rows are split on Environment.NewLine, and RemoveEmptyEntries drops the empty
                // piece after the final line break.
                foreach (string line in handRankTxt.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries))
				{
					string[] rankStrings = line.Split(',');

					// Starts at 1 so both primes can be multiplied in; since the product ignores
					// order, KING,QUEEN and QUEEN,KING give the same key, and a pair such as
					// ACE,ACE gives the square of one prime.
					int handRank = 1;
					for (int i = 0; i < 2; i++)
					{
						var ranks = Rank.Values;
						
						// Compares the upper-cased LongDescription of each Rank with the field; if
						// no rank matches, FirstOrDefault yields 0 and the whole product becomes
						// 0.
						int prime = ranks.Where(rank1 => rank1.LongDescription.ToUpper() == rankStrings[i]).Select(rank1 => rank1.Prime).FirstOrDefault();

						handRank *= prime;
					}

					// Trim strips the trailing space some rows carry; the category and description
					// fields are used exactly as split.
					int handStrength = int.Parse(rankStrings[4].Trim());
					string handCategory = rankStrings[2];
					string handDescription = rankStrings[3];

					// The prime product is passed with false to obtain the hash under which the
					// entry is stored.
					int handHashCode = Hand.GetHandHashCode(handRank, false);

					AddHoleCardRank(handHashCode, handStrength, handCategory, handDescription);
				}
			}
			catch (Exception ex)
			{
				// The loop sits inside the try, so an exception in one row is written to the
				// console and ends loading: later rows are not added and nothing is rethrown.
				Console.WriteLine(ex.ToString());
			}
		}
	}
}
