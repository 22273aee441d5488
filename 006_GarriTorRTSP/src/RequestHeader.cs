namespace GarriTor.RTSP {
	using System;

	/// <summary>
	/// Defines the <see cref="RequestHeader" />.
	/// </summary>
	public class RequestHeader : BaseHeader {
		private string methodType_;
		private URL requestURL_;
		private string version_;

		public RequestHeader() {
			HeaderType = HeaderTypes.REQUESTLINE;
		}

		/// <summary>
		/// The ToString.
		/// </summary>
		/// <returns>The <see cref="String"/>.</returns>
		public override string ToString() {
            // Writes "METHOD url version" with single spaces, the same order Parse reads.
            return string.Format("{0} {1} {2}{3}", methodType_, requestURL_, version_, ParserHelper.CarriageReturnLineFeed);
		}

		/// <summary>
		/// The ParseLine.
		/// </summary>
		/// <param name="line">The line<see cref="String"/>.</param>
		/// <returns>The <see cref="Boolean"/>.</returns>
		public override bool Parse(string line) {
			// The line is cut at CR or LF and trimmed first, so the last field does not carry a
			// line ending.
			line = RTSP.ParserHelper.stripStringFromTerminationCharacters(line).Trim();
			int offset = 0;
            string seperator = " ";
			this.methodType_ = RTSP.ParserHelper.NextStringByToken(line, ref offset, seperator);
			// The URL text between the first and second spaces is parsed into a URL object.
			this.requestURL_ = new URL(RTSP.ParserHelper.NextStringByToken(line, ref offset, seperator));
			this.version_ = RTSP.ParserHelper.NextStringByToken(line, ref offset, seperator);

			return true;
		}

		/// <summary>
		/// Gets and sets the MethodName.
		/// </summary>
		public string MethodName {
			get {
				return methodType_;
			}
			set {
				methodType_ = value;
			}
		}

		/// <summary>
		/// Gets and sets the RequestURL.
		/// </summary>
		public URL RequestURL {
			get {
				return requestURL_;
			}
			set {
				requestURL_ = value;
			}
		}

		/// <summary>
		/// Gets and sets the Version.
		/// </summary>
		public string Version {
			get {
				return this.version_;
			}
			set {
				version_ = value;
			}
		}
	}
}
