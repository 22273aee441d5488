/*
 * Location header: Parse reads the line up to its first carriage return as a URL, and ToString
 * writes it back as a CRLF-terminated header line.
 */
using System;
namespace GarriTor.RTSP
{

	public class Location : BaseHeader
	{
		private URL url_;

		public Location()
		{
			HeaderType = HeaderTypes.LOCATION;
		}

		public override string ToString()
		{
			// Needs Url set, which a fresh instance does not have.
			return String.Format("Location: {0}{1}", url_.ToString(),ParserHelper.CarriageReturnLineFeed);
		}

		public override bool Parse(string line)
		{
			int start = 0;

			string separator = "\r";

			string value = ParserHelper.NextStringByToken(line, ref start, separator);

			URL url = new URL();

			url_ = url;

			// An unparsable URL leaves Url null and fails the parse.
			if(!url.Parse(value))
			{
				url_ = null;
				return false;
			}

			return true;
		}

		public URL Url
		{
			get { return url_; }

			set { url_ = value; }
		}

	}

}
