namespace GarriTor.RTSP {
	using System;
	using System.Text;

	/// <summary>
	/// Defines the <see cref="Authorization" />.
	/// </summary>
	public class Authorization : BaseHeader {
		private AuthenticationTypes AuthType_;
		private string realm_;
		private string nonce_;
		private string uri_;
		private string response_;
		private string username_;
		private string password_;
		private string method_;

		public Authorization() {
			HeaderType = HeaderTypes.AUTHORIZATION;
		}

		/// <summary>
		/// Answers the challenge for the request line: scheme, realm and nonce come from the
		/// challenge, the method and URI from the request line.
		/// </summary>
		public Authorization(WwwAuth challenge, RequestHeader requestLine, string user, string password) : this() {
			AuthType_ = challenge.AuthenticationType;
			realm_ = challenge.Realm;
			nonce_ = challenge.Nonce;
			method_ = requestLine.MethodName;
			uri_ = requestLine.RequestURL.ToString();
			username_ = user;
			password_ = password;
		}

		/// <summary>
		/// The ToString.
		/// </summary>
		/// <returns>The <see cref="String"/>.</returns>
		public override string ToString() {
			StringBuilder sb;
			if (AuthType_ == AuthenticationTypes.BASIC) {
                sb = new StringBuilder("Authorization: ");
 				// For Basic, the parsed credentials are printed as they came; otherwise
 				// GenerateResponse encodes them.
 				sb.AppendFormat("{0} {1}{2}", "Basic", response_ ?? GenerateResponse(), ParserHelper.CarriageReturnLineFeed);
				return sb.ToString();
			}
            sb = new StringBuilder("Authorization: ");
			sb.AppendFormat("{0} ", "Digest");
            string value3 = this.username_;
            sb.AppendFormat("username={0}, ", RTSP.ParserHelper.Quote(value3));
			string value2 = this.realm_;
			sb.AppendFormat("realm={0}, ", RTSP.ParserHelper.Quote(value2));
			string value1 = this.nonce_;
			sb.AppendFormat("nonce={0}, ", RTSP.ParserHelper.Quote(value1));
			string value = this.uri_;
			sb.AppendFormat("uri={0}, ", RTSP.ParserHelper.Quote(value));
			// A parsed response is printed as it came; one built from a challenge is computed
			// fresh from the stored fields.
			sb.AppendFormat("response={0}", RTSP.ParserHelper.Quote(response_ ?? GenerateResponse()));
			sb.AppendFormat("{0}", ParserHelper.CarriageReturnLineFeed);
			return sb.ToString();
		}

		/// <summary>
		/// Basic gives base64 of "user:password". Digest gives
		/// MD5hex(MD5hex(user:realm:password):nonce:MD5hex(method:uri)). The Method and URI values
		/// must match the request being sent, or the server will reject the response.
		/// </summary>
		public string GenerateResponse() {
			if (AuthType_ == AuthenticationTypes.BASIC) {
            	string userValue = this.username_;
				string passValue = this.password_;
				return RTSP.ParserHelper.EncodeTo64(String.Format("{0}:{1}", userValue, passValue));
			}

			string value2 = this.password_;
			string value3 = this.realm_;
			string temp = this.username_;
			string temp1 = String.Format("{0}:{1}:{2}", temp, value3, value2);
			string value4 = this.uri_;
			string value5 = this.method_;
			string temp2 = String.Format("{0}:{1}", value5, value4);
			string value1 = this.nonce_;
			// The parts are joined with colons in this exact order, which the digest scheme
			// requires.
			string htmp3 = String.Format("{0}:{1}:{2}", RTSP.ParserHelper.ToMD5Hex(temp1), value1, RTSP.ParserHelper.ToMD5Hex(temp2));
			string value = RTSP.ParserHelper.ToMD5Hex(htmp3);
			
            return value;
		}

		/// <summary>
		/// The ParseLine.
		/// </summary>
		/// <param name="line">The line<see cref="String"/>.</param>
		/// <returns>The <see cref="Boolean"/>.</returns>
		public override bool Parse(string line) {
			string strippedLine = RTSP.ParserHelper.stripStringFromTerminationCharacters(line);
			strippedLine = strippedLine.Trim();
            string seperator = " ";

			int offset = 0;
            string name = RTSP.ParserHelper.NextStringByToken(strippedLine, ref offset, seperator);
            string value;
			string value1;
			string value2;
            string value3;
			string value4;

			if (name.ToUpper() == "BASIC") {
				AuthType_ = AuthenticationTypes.BASIC;
			} else if (name.ToUpper() == "DIGEST") {
				AuthType_ = AuthenticationTypes.DIGEST;
			} else {
				AuthType_ = AuthenticationTypes.UNKNOWN;
				return false;
			}

			if (AuthType_ == AuthenticationTypes.BASIC) {
                // For Basic, the rest of the line after the scheme word is kept as the encoded
                // credentials.
                this.response_ = RTSP.ParserHelper.NextStringByToken(strippedLine, ref offset, Environment.NewLine);

				return true;
			}

			// Each digest field is searched from the start of the line, so the fields may come in
			// any order.
			offset = 0;
            string divider = ",";

 			value = RTSP.ParserHelper.FindKeyValue(strippedLine, ref offset, "realm", divider);
			realm_ = value;
			if (value == null) return false;
            string temp = realm_;
			realm_ = RTSP.ParserHelper.TrimBy(temp, "\"");

			offset = 0;
			value1 = RTSP.ParserHelper.FindKeyValue(strippedLine, ref offset, "nonce", divider);
			nonce_ = value1;
			if (value1 == null) return false;
            string temp1 = nonce_;
			nonce_ = RTSP.ParserHelper.TrimBy(temp1, "\"");

			offset = 0;
			value2 = RTSP.ParserHelper.FindKeyValue(strippedLine, ref offset, "uri", divider);
			uri_ = value2;
			if (value2 == null) return false;
            string temp2 = uri_;
			uri_ = RTSP.ParserHelper.TrimBy(temp2, "\"");

			offset = 0;
			value3 = RTSP.ParserHelper.FindKeyValue(strippedLine, ref offset, "username", divider);
			username_ = value3;
			if (value3 == null) return false;
            string temp3 = username_;
			username_ = RTSP.ParserHelper.TrimBy(temp3, "\"");

			offset = 0;
			value4 = RTSP.ParserHelper.FindKeyValue(strippedLine, ref offset, "response", divider);
			response_ = value4;
			if (value4 == null) return false;
            string temp4 = response_;
			response_ = RTSP.ParserHelper.TrimBy(temp4, "\"");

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

		/// <summary>
		/// Gets and sets the URI_.
		/// </summary>
		public string URI {
			get {
				return uri_;
			}
			set {
				uri_ = value;
			}
		}

		/// <summary>
		/// Gets and sets the Response_.
		/// </summary>
		public string Response {
			get {
				return response_;
			}
			set {
				response_ = value;
			}
		}

		/// <summary>
		/// Gets and sets the Username_.
		/// </summary>
		public string Username {
			get {
				return username_;
			}
			set {
				username_ = value;
			}
		}

		/// <summary>
		/// Gets and sets the Password_.
		/// </summary>
		public string Password {
			get {
				return password_;
			}
			set {
				password_ = value;
			}
		}

		/// <summary>
		/// Gets and sets the Method_.
		/// </summary>
		public string Method {
			get {
				return method_;
			}
			set {
				method_ = value;
			}
		}
	}
}
