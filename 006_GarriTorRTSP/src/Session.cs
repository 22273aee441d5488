namespace GarriTor.RTSP {
	using System;

	/// <summary>
	/// Defines the <see cref="Session" />.
	/// </summary>
	public class Session : BaseHeader {
		private string sessionID_;
		private int timeoutSeconds_;

		public Session() {
			HeaderType = HeaderTypes.SESSION;
		}

		/// <summary>
		/// The ToString.
		/// </summary>
		/// <returns>The <see cref="String"/>.</returns>
		public override string ToString() {
            // A timeout of 0 means none was given, so the ";timeout" part is left out.
            if (timeoutSeconds_ == 0) {
				return String.Format("Session: {0}{1}", sessionID_, ParserHelper.CarriageReturnLineFeed);
			}

			return String.Format("Session: {0};timeout={1}{2}", sessionID_, timeoutSeconds_, ParserHelper.CarriageReturnLineFeed);
		}

		/// <summary>
		/// The ParseLine.
		/// </summary>
		/// <param name="line">The line<see cref="String"/>.</param>
		/// <returns>The <see cref="Boolean"/>.</returns>
		public override bool Parse(string line) {
			string strippedLine = RTSP.ParserHelper.stripStringFromTerminationCharacters(line);
            string divider = ";";

            int offset = 0;
			// The session ID is the text before the first ';'. The timeout search then continues
			// from after it.
			sessionID_ = RTSP.ParserHelper.NextStringByToken(strippedLine, ref offset, divider);

			// A missing or non-numeric timeout becomes 0.
			if (!int.TryParse(RTSP.ParserHelper.FindKeyValue(strippedLine, ref offset, "timeout", divider), out timeoutSeconds_)) {
				timeoutSeconds_ = 0;
			}
			return true;
		}

		/// <summary>
		/// Gets and sets the SessionID_.
		/// </summary>
		public string SessionID {
			get {
				return sessionID_;
			}
			set {
				sessionID_ = value;
			}
		}


        /// <summary>
        /// Gives -1 for a null or empty ID. Otherwise the ID must be numeric, because Int32.Parse
        /// throws on other text.
        /// </summary>
        public Int32 SessionID_Int {
            get {
                if (sessionID_ == null) {
                    return -1;
                }

	    		if (sessionID_ == "") { 
	    		    return -1;
	    		}
                return Int32.Parse(sessionID_);
 	        }
 	        set {
                sessionID_ = value.ToString();
            }
        }

        /// <summary>
        /// Gets and sets the TimeoutSeconds.
        /// </summary>
        public int TimeoutSeconds {
			get {
				return timeoutSeconds_;
			}
			set {
				timeoutSeconds_ = value;
			}
		}
	}
}
