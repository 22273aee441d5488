/*
 * Plain holder pairing video and audio TrackInfo and SDPMedia with the whole SDP message.
 */
using GarriTor.SDP;

namespace GarriTor.RTSP
{
	public class StreamSessionDescription
	{
		public TrackInfo videoInfo = null;
		public TrackInfo audioInfo = null;
		public SDPMedia videoMedia = null;
		public SDPMedia audioMedia = null;
		public SDPMessage sdp;
	}
}
