namespace GarriTor.RTSP {
	using System;

    /// <summary>
	/// Defines the <see cref="Accept" />.
	/// </summary>
	public class Accept : BaseHeader {
		private string content;

		public Accept() {
			HeaderType = HeaderTypes.ACCEPT;
			content = "application/sdp";
		}

		/// <summary>
		/// The ToString.
		/// </summary>
		/// <returns>The <see cref="String"/>.</returns>
		public override string ToString() {
            // The value is written back exactly as parsed, followed by CRLF.
            return string.Format("Accept: {0}{1}", content, ParserHelper.CarriageReturnLineFeed);
		}

		/// <summary>
		/// The ParseLine.
		/// </summary>
		/// <param name="line">The line<see cref="String"/>.</param>
		/// <returns>The <see cref="Boolean"/>.</returns>
		public override bool Parse(string line) {
			int offset = 0;
            string seperator = "\r";
			// The whole value up to the first CR becomes the content. This parse always reports
			// success.
			content = RTSP.ParserHelper.NextStringByToken(line, ref offset, seperator);
            return true;
		}

		/// <summary>
		/// Gets and sets the Content.
		/// </summary>
		public string Content {
			get {
				return content;
			}
			set {
				content = value;
			}
		}
	}
}
