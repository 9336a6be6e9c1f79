/*
 * String extension methods that forward to the shared BadWordTable filter.
 */
namespace Assets.Scripts.Util
{
	public static class BadWordTableHelper
	{
		public static string FilterBadWord(this string value)
		{
			return BadWordTable.Filter(value);
		}

		public static bool CheckBadWord(this string value)
		{
			return BadWordTable.Check(value);
		}
	}
}
