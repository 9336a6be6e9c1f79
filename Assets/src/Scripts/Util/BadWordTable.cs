/*
 * Holds one static filter shared by all callers, filled from a newline-separated text resource.
 */
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.Util
{
	public class BadWordTable
	{
		private static BadWordFilter _filter = new BadWordFilter();

		public static void Init(string path)
		{
			TextAsset textAsset = Resources.Load<TextAsset>(path);
			if (!(textAsset == null))
			{
				// Trim strips carriage returns and spaces around each word, and AddBadWord ignores
				// a line that trims to nothing. A missing asset adds nothing.
				string[] array = textAsset.text.Split(Enumerable.ToArray("\n"), System.StringSplitOptions.RemoveEmptyEntries);
				for (int i = 0; i < array.Length; i++)
				{
					_filter.AddBadWord(array[i].Trim());
				}
			}
		}

		public static string Filter(string text)
		{
			return _filter.Filter(text);
		}

		public static bool Check(string text)
		{
			return _filter.Check(text);
		}
	}
}
