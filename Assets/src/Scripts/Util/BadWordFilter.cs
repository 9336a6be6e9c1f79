/*
 * Finds and masks listed words with a character trie, matching without regard to letter case and
 * skipping punctuation inside the text. Each public method tries a match at every starting index.
 * Filter replaces each match with as many asterisks as characters it spans and then resumes after
 * it.
 */
using System;
using Assets.Scripts.Util;

namespace Assets.Scripts.Util
{
	public class BadWordFilter
	{
		private const string Punctutations = " `~!@#$%^&*()-_=+\\|[{]};:'\",<.>/?";

		private readonly BadWordNode _rootNode = new BadWordNode();

		public void AddBadWord(string word)
		{
			BadWordNode badWordNode = _rootNode;
			if (word.Length > 0)
			{
				for (int i = 0; i < word.Length; i++)
				{
					badWordNode = badWordNode.AddChild(word[i]);
				}
				badWordNode.IsLeafNode = true;
			}
		}

		/// <summary>
		/// Newlines are removed before searching, unlike in IsContainingBadWord, so a word split
		/// across lines is still found.
		/// </summary>
		public bool Check(string original)
		{
			original = original.Replace("\n", string.Empty);
			for (int i = 0; i < original.Length; i++)
			{
				int matchLength = Match(original.Substring(i, original.Length - i));
				if (matchLength > 0)
				{
					return true;
				}
			}
			return false;
		}

		public string Filter(string original)
		{
			string text = original;
			int start = 0;
			while (start < original.Length)
			{
				int matchLength = Match(original.Substring(start, original.Length - start));
				if (matchLength > 0)
				{
					string mask = "*";
					for (int i = 1; i < matchLength; i++)
					{
						mask += "*";
					}
					// The mask is as long as the match, so text keeps the length of original and
					// start stays valid for both strings.
					text = string.Format("{0}{1}{2}", text.Substring(0, start), mask, text.Substring(start + matchLength));
					start += matchLength;
				}
				else
				{
					start++;
				}
			}
			return text;
		}

		public bool IsContainingBadWord(string text)
		{
			for (int i = 0; i < text.Length; i++)
			{
				int matchLength = Match(text.Substring(i, text.Length - i));
				if (matchLength > 0)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns the span up to the longest word ending found, punctuation included, or 0 if
		/// none. With "abc" listed, "a.b-c!" reaches the leaf at index 4 and returns 5. A text
		/// starting with punctuation returns 0, so a mask never begins on punctuation.
		/// </summary>
		private int Match(string text)
		{
			if (text.Length <= 0)
			{
				return 0;
			}
			if (IsPunctutation(text[0]))
			{
				return 0;
			}
			BadWordNode badWordNode = _rootNode;
			int result = 0;
			for (int i = 0; i < text.Length; i++)
			{
				char character = text[i];
				if (!IsPunctutation(character))
				{
					badWordNode = badWordNode.FindChild(character);
					if (badWordNode == null)
					{
						return result;
					}
					if (badWordNode.IsLeafNode)
					{
						result = i + 1;
					}
				}
			}
			return result;
		}

		private bool IsPunctutation(char character)
		{
			return " `~!@#$%^&*()-_=+\\|[{]};:'\",<.>/?".IndexOf(character) != -1;
		}
	}
}
