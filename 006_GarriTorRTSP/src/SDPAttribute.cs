using System.Collections.Generic;

namespace GarriTor.SDP
{
	/// <summary>
	/// One "a=" line of a session description. "a=control:rtsp://h/x" gives the key "control" and
	/// the value "rtsp://h/x" (all after the first ':'); a flag such as "a=recvonly" gives "".
	/// </summary>
	public class SDPAttribute
	{
		private KeyValuePair<string, string> keyValue_;

		public SDPAttribute(string line)
		{
			string text = line.Substring(2);
			int colon = text.IndexOf(':');
			if (colon == -1)
				keyValue_ = new KeyValuePair<string, string>(text, "");
			else
				keyValue_ = new KeyValuePair<string, string>(text.Substring(0, colon), text.Substring(colon + 1));
		}

		public KeyValuePair<string, string> KeyValue
		{
			get { return keyValue_; }
		}
	}
}
