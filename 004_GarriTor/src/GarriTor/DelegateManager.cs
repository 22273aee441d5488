using System;

namespace GarriTor
{
	/// <summary>
	/// Owned by a writer or an RTSP session for the handlers it hands out; disposed with its owner.
	/// No caller registers a handler with it, so it holds nothing to release.
	/// </summary>
	public class DelegateManager : IDisposable
	{
		public void Dispose()
		{
		}
	}
}
