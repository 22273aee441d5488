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
			string keyAndValue = line.Substring(2);
			int colon = keyAndValue.IndexOf(':');
			if (colon == -1)
				keyValue_ = new KeyValuePair<string, string>(keyAndValue, "");
			else
				keyValue_ = new KeyValuePair<string, string>(keyAndValue.Substring(0, colon), keyAndValue.Substring(colon + 1));
		}

		public KeyValuePair<string, string> KeyValue
		{
			get { return keyValue_; }
		}
	}
}
