/*
 * Reads and writes the WWW-Authenticate challenge, where Basic carries a realm and Digest carries
 * a realm and a nonce. The Authorization constructor takes its scheme, realm and nonce from an
 * instance of this class when building its answer.
 */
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
			if (AuthType_ == AuthenticationTypes.BASIC) {
				sb.AppendFormat("Basic realm={0}{1}", RTSP.ParserHelper.Quote(realm_), ParserHelper.CarriageReturnLineFeed);
				return sb.ToString();
			}
			// Any type other than BASIC, UNKNOWN included, is written as Digest.
			sb.AppendFormat("Digest realm={0}, nonce={1}{2}", RTSP.ParserHelper.Quote(realm_), RTSP.ParserHelper.Quote(nonce_), ParserHelper.CarriageReturnLineFeed);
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
			string name;
            string seperator = " ";
            name = RTSP.ParserHelper.NextStringByToken(strippedLine, ref offset, seperator);
			// The scheme token, taken up to the first space, is matched case-insensitively; any
			// other token marks the type UNKNOWN and fails the parse.
			if (name.ToUpper() == "BASIC") {
				AuthType_ = AuthenticationTypes.BASIC;
			} else if (name.ToUpper() == "DIGEST") {
				AuthType_ = AuthenticationTypes.DIGEST;
			} else {
				AuthType_ = AuthenticationTypes.UNKNOWN;
				return false;
			}

			// Each parameter is found by searching the whole line from index 0, with ',' ending
			// its value, and then surrounding quotes are trimmed. For Digest realm="cam",
			// nonce="abc" this gives realm cam and nonce abc. A missing key, or spaces around '=',
			// leaves an empty string.
			offset = 0;
            string divider = ",";
 			realm_ = RTSP.ParserHelper.FindKeyValue(strippedLine, ref offset, "realm", divider);
			if (realm_ == null) return false;
            
			realm_ = RTSP.ParserHelper.TrimBy(realm_, "\"");
			// Basic stops here, so nonce keeps whatever value it held before.
			if (AuthType_ == AuthenticationTypes.BASIC) return true;

			offset = 0;
			nonce_ = RTSP.ParserHelper.FindKeyValue(strippedLine, ref offset, "nonce", divider);
			if (nonce_ == null) return false;

			nonce_ = RTSP.ParserHelper.TrimBy(nonce_, "\"");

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
