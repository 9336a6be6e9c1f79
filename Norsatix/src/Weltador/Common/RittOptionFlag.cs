/*
 * Lists the three RittOptionFlag settings, stored as plain integers 0 through 2.
 */
#pragma warning disable
namespace Weltador.Common
{

	public enum RittOptionFlag
	{
		Manual = 0,
		RequireRun = 1,
		Off = 2,
	}

}
