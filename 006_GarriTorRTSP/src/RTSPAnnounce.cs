namespace GarriTor.RTSP
{
	/// <summary>
	/// ANNOUNCE request, made by RTSPMessage for a parsed ANNOUNCE like its siblings in RTSPCommands.cs.
	/// </summary>
	public class RTSPAnnounce : RTSPRequest
	{
		public RTSPAnnounce()
		{
			MethodType = MethodTypes.ANNOUNCE;
		}
	}
}
