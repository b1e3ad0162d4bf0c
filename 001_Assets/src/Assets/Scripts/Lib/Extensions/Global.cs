/*
 * Holds a single static flag, false at startup, shared program-wide.
 */
namespace VelriNex
{
	public static class Global
	{
		public static bool isBackInterstitial = false;
	}
}
