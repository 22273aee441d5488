using System.Collections.Generic;

namespace GarriTor.SDP
{
	/// <summary>
	/// One media section of a session description: its "m=" line and the attributes that follow it.
	/// </summary>
	public class SDPMedia
	{
		private string mediaType_;
		private List<SDPAttribute> attributes_ = new List<SDPAttribute>();

		/// <summary>
		/// "m=video 0 RTP/AVP 96" gives the media type "video".
		/// </summary>
		public SDPMedia(string line)
		{
			int offset = 2;
			mediaType_ = GarriTor.RTSP.ParserHelper.NextStringByToken(line, ref offset, " ");
		}

		public string MediaType
		{
			get { return mediaType_; }
		}

		internal void AddAttribute(SDPAttribute attribute)
		{
			attributes_.Add(attribute);
		}

		/// <summary>
		/// The first attribute of this section with the given name, or null.
		/// </summary>
		public SDPAttribute FindAttribute(string name)
		{
			foreach (SDPAttribute attribute in attributes_)
			{
				if (attribute.KeyValue.Key == name)
					return attribute;
			}
			return null;
		}
	}
}
