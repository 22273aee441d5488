namespace GarriTor.RTSP {
	using System;

	/// <summary>
	/// Defines the <see cref="UserAgent" />.
	/// </summary>
	public class UserAgent : BaseHeader {
		private string name_;

		public UserAgent() {
			HeaderType = HeaderTypes.USER_AGENT;
		}

		/// <summary>
		/// The ToString.
		/// </summary>
		/// <returns>The <see cref="String"/>.</returns>
		public override string ToString() {
            return string.Format("User-Agent: {0}{1}", name_, ParserHelper.CarriageReturnLineFeed);
		}

		/// <summary>
		/// The ParseLine.
		/// </summary>
		/// <param name="line">The line<see cref="String"/>.</param>
		/// <returns>The <see cref="Boolean"/>.</returns>
		public override bool Parse(string line) {
			int offset = 0;
            string seperator = "\r";
			// The line is cut at CR or LF first, so the whole remaining text becomes the name.
			string strippedLine = RTSP.ParserHelper.stripStringFromTerminationCharacters(line);
			name_ = RTSP.ParserHelper.NextStringByToken(strippedLine, ref offset, seperator);
            return true;
        }

		/// <summary>
		/// Gets and sets the Name.
		/// </summary>
		public string Name {
			get {
				return name_;
			}
			set {
				name_ = value;
			}
		}
	}
}
