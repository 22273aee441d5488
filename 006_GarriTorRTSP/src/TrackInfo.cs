using GarriTor.SDP;

namespace GarriTor.RTSP
{
	/// <summary>
	/// One track of an RTSP session as described by the DESCRIBE reply: the URL used to SETUP it,
	/// its SDP media section and, for an interleaved SETUP, its RTP channel.
	/// </summary>
	public class TrackInfo
	{
		public URL trackURL = null;
		public SDPMedia mediaAttribute = null;
		public int ChannelID = -1;
	}
}
