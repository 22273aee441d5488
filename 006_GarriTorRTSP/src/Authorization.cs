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
            sb.AppendFormat("username={0}, ", RTSP.ParserHelper.Quote(this.username_));
			sb.AppendFormat("realm={0}, ", RTSP.ParserHelper.Quote(this.realm_));
			sb.AppendFormat("nonce={0}, ", RTSP.ParserHelper.Quote(this.nonce_));
			sb.AppendFormat("uri={0}, ", RTSP.ParserHelper.Quote(this.uri_));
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
				return RTSP.ParserHelper.EncodeTo64(String.Format("{0}:{1}", this.username_, this.password_));
			}

			string userRealmPassword = String.Format("{0}:{1}:{2}", this.username_, this.realm_, this.password_);
			string methodUri = String.Format("{0}:{1}", this.method_, this.uri_);
			// The parts are joined with colons in this exact order, which the digest scheme
			// requires.
			string hashesAndNonce = String.Format("{0}:{1}:{2}", RTSP.ParserHelper.ToMD5Hex(userRealmPassword), this.nonce_, RTSP.ParserHelper.ToMD5Hex(methodUri));
			return RTSP.ParserHelper.ToMD5Hex(hashesAndNonce);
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

 			realm_ = RTSP.ParserHelper.FindKeyValue(strippedLine, ref offset, "realm", divider);
			if (realm_ == null) return false;
			realm_ = RTSP.ParserHelper.TrimBy(realm_, "\"");

			offset = 0;
			nonce_ = RTSP.ParserHelper.FindKeyValue(strippedLine, ref offset, "nonce", divider);
			if (nonce_ == null) return false;
			nonce_ = RTSP.ParserHelper.TrimBy(nonce_, "\"");

			offset = 0;
			uri_ = RTSP.ParserHelper.FindKeyValue(strippedLine, ref offset, "uri", divider);
			if (uri_ == null) return false;
			uri_ = RTSP.ParserHelper.TrimBy(uri_, "\"");

			offset = 0;
			username_ = RTSP.ParserHelper.FindKeyValue(strippedLine, ref offset, "username", divider);
			if (username_ == null) return false;
			username_ = RTSP.ParserHelper.TrimBy(username_, "\"");

			offset = 0;
			response_ = RTSP.ParserHelper.FindKeyValue(strippedLine, ref offset, "response", divider);
			if (response_ == null) return false;
			response_ = RTSP.ParserHelper.TrimBy(response_, "\"");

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
