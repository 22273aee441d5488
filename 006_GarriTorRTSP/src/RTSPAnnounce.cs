namespace GarriTor.RTSP
{
	/// <summary>
	/// ANNOUNCE request, built like its siblings in RTSPCommands.cs.
	/// </summary>
	public class RTSPAnnounce : RTSPRequest
	{
		public RTSPAnnounce(URL url)
		{
			MethodType = MethodTypes.ANNOUNCE;

			RequestLine = new RequestHeader();

			RequestLine.RequestURL = url;

			string rtspVersion = "RTSP/1.0";

			RequestLine.Version = rtspVersion;
			RequestLine.MethodName = "ANNOUNCE";
		}

		public RTSPAnnounce()
		{
			MethodType = MethodTypes.ANNOUNCE;
		}
	}
}
