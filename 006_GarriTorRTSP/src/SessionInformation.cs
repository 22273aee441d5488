namespace GarriTor.RTSP
{
	/// <summary>
	/// Client-side session state kept by RTSPManager: the Session ID from the SETUP reply, the
	/// URL of the request and the aggregate URL taken from the DESCRIBE reply.
	/// </summary>
	public class SessionInformation
	{
		public string sessionID = null;
		public URL requestURL = null;
		public URL aggregateURL = null;
	}
}
