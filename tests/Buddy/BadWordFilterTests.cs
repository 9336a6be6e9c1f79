/*
 * Unit tests of BadWordFilter, each building a fresh filter from its own word list. Filter must
 * turn every case-insensitive match into asterisks as long as the matched span, counting the
 * punctuation and spaces inside it, and must prefer the longest listed word. Check must find a
 * word split by newlines, while IsContainingBadWord must not.
 */
using Assets.Scripts.Util;
using Xunit;

namespace Tests.Buddy
{
    public class BadWordFilterTests
    {
        /// <summary>
        /// Adds each word in the order given, so a test sees only the words it lists.
        /// </summary>
        static BadWordFilter Filter(params string[] words)
        {
            var filter = new BadWordFilter();
            foreach (var word in words) filter.AddBadWord(word);
            return filter;
        }

        /// <summary>
        /// The last case shows that a match needs no word boundary after it: "idiots" keeps only
        /// its trailing s.
        /// </summary>
        [Theory]
        [InlineData("you IDIOT", "you *****")]          // case ignored, mask as long as the word
        [InlineData("Idiot idiot", "***** *****")]      // every match masked
        [InlineData("i.d-i o t!", "*********!")]        // punctuation inside is skipped but masked with it
        [InlineData(".idiot", ".*****")]                // leading punctuation never starts a match
        [InlineData("idio", "idio")]                    // a prefix is no match
        [InlineData("idiots", "*****s")]
        public void FilterMasksEachMatchWithItsLength(string text, string expected)
        {
            Assert.Equal(expected, Filter("idiot").Filter(text));
        }

        [Fact]
        public void TheLongestListedWordWins()
        {
            var filter = Filter("ass", "assassin", "as");
            Assert.Equal("******** x", filter.Filter("assassin x"));
            // In "assign", "assassin" fails at the fourth letter, so the longest full match is
            // "ass", and three characters are masked.
            Assert.Equal("***ign", filter.Filter("assign"));
            // Only "as" fits "ask", so the mask covers two characters.
            Assert.Equal("**k", filter.Filter("ask"));
        }

        [Theory]
        [InlineData("hello\nid\niot", true)]   // Check drops newlines first
        [InlineData("hello friend", false)]
        [InlineData("ID!IOT", true)]
        public void CheckFindsWordsAcrossNewlinesAndPunctuation(string text, bool expected)
        {
            Assert.Equal(expected, Filter("idiot").Check(text));
        }

        [Fact]
        public void IsContainingBadWordKeepsNewlines()
        {
            // The newline splits the word here, so no match is found, unlike Check on the same
            // kind of text.
            Assert.False(Filter("idiot").IsContainingBadWord("id\niot"));
            Assert.True(Filter("idiot").IsContainingBadWord("an idiot"));
        }
    }
}
