namespace GarriTor.RTSP {
	using System;
	using System.Text;

    using GarriTor.RTSP;

    /// <summary>
	/// Defines the <see cref="WwwAuth" />.
	/// </summary>
	public class WwwAuth : BaseHeader {
		private AuthenticationTypes AuthType_;
		private string realm_;
		private string nonce_;

		public WwwAuth() {
			HeaderType = HeaderTypes.WWWAUTH;
		}

		/// <summary>
		/// The ToString.
		/// </summary>
		/// <returns>The <see cref="String"/>.</returns>
		public override string ToString() {
			StringBuilder sb = new StringBuilder("WWW-Authenticate: ");
			string value;
			string value1;
			// Basic carries only the realm, while every other type is written in the digest form
			// with realm and nonce.
			if (AuthType_ == AuthenticationTypes.BASIC) {
				value1 = realm_;
				sb.AppendFormat("Basic realm={0}{1}", RTSP.ParserHelper.Quote(value1), ParserHelper.CarriageReturnLineFeed);
				return sb.ToString();
			}
			value1 = nonce_;
			value = realm_;
			sb.AppendFormat("Digest realm={0}, nonce={1}{2}", RTSP.ParserHelper.Quote(value), RTSP.ParserHelper.Quote(value1), ParserHelper.CarriageReturnLineFeed);
			return sb.ToString();
		}

		/// <summary>
		/// The ParseLine.
		/// </summary>
		/// <param name="line">The line<see cref="String"/>.</param>
		/// <returns>The <see cref="Boolean"/>.</returns>
		public override bool Parse(string line) {
			string strippedLine = RTSP.ParserHelper.stripStringFromTerminationCharacters(line);
			strippedLine = strippedLine.Trim();

			int offset = 0;
			string value;
			string name;
            string seperator = " ";
            name = RTSP.ParserHelper.NextStringByToken(strippedLine, ref offset, seperator);
			// The scheme word is matched without regard to case. Any scheme other than Basic or
			// Digest fails the parse.
			if (name.ToUpper() == "BASIC") {
				AuthType_ = AuthenticationTypes.BASIC;
			} else if (name.ToUpper() == "DIGEST") {
				AuthType_ = AuthenticationTypes.DIGEST;
			} else {
				AuthType_ = AuthenticationTypes.UNKNOWN;
				return false;
			}

			// The search starts again from the beginning, so realm may appear anywhere after the
			// scheme word.
			offset = 0;
            string divider = ",";
 			value = RTSP.ParserHelper.FindKeyValue(strippedLine, ref offset, "realm", divider);
			realm_ = value;
			if (value == null) return false;
            
            string temp = realm_;
			// The surrounding quotes are removed, so the stored value is bare.
			realm_ = RTSP.ParserHelper.TrimBy(temp, "\"");
			// Basic needs only the realm, so the nonce is not looked for.
			if (AuthType_ == AuthenticationTypes.BASIC) return true;

			offset = 0;
			string value1 = RTSP.ParserHelper.FindKeyValue(strippedLine, ref offset, "nonce", divider);
			nonce_ = value1;
			if (value1 == null) return false;

            string temp1 = nonce_;
			nonce_ = RTSP.ParserHelper.TrimBy(temp1, "\"");

			return true;
		}

		/// <summary>
		/// Gets and sets the AuthenticationType.
		/// </summary>
		public AuthenticationTypes AuthenticationType {
			get {
				return AuthType_;
			}
			set {
				AuthType_ = value;
			}
		}

		/// <summary>
		/// Gets and sets the Realm_.
		/// </summary>
		public string Realm {
			get {
				return realm_;
			}
			set {
				realm_ = value;
			}
		}

		/// <summary>
		/// Gets and sets the Nonce_.
		/// </summary>
		public string Nonce {
			get {
				return nonce_;
			}
			set {
				nonce_ = value;
			}
		}
	}
}
