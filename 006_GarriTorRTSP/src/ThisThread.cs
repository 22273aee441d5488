using System.Threading;

namespace GarriTor.Timing
{
	/// <summary>
	/// Pauses the calling thread.
	/// </summary>
	public static class ThisThread
	{
		public static void Sleep(int milliseconds)
		{
			Thread.Sleep(milliseconds);
		}
	}
}
