/*
 * Models the Transport header. Parse pulls the protocol, the unicast or multicast scheme and the
 * known key=value parameters out of one line, and ToString writes them back as a ';'-separated
 * header ending in CRLF. Every parameter is kept as raw text, and an empty string means absent,
 * which is how ToString decides what to emit. Parse searches for each key from the start of the
 * line on its own, so parameter order in the input does not matter, while ToString fixes the
 * output order.
 */
namespace GarriTor.RTSP {
	using System;
	using System.Text;

	/// <summary>
	/// Defines the <see cref="Transport" />.
	/// </summary>
	public class Transport : BaseHeader {
		/// <summary>
		/// Each parameter holds only its value text, without the key or '='. ToString reads their
		/// Length, so none may be null when it runs.
		/// </summary>
		private string transportProtocol_;
		private string scheme_;
		private string mode_;
        private string client_port_;
        private string server_port_;
		private string source_;
        private string ssrc_;
        private string port_;
        private string destination_;
        private string interleaved_;
        private string ttl_;

		/// <summary>
		/// These defaults make an unparsed instance print as "Transport: RTP/AVP;unicast" followed
		/// by CRLF, with every optional parameter left out.
		/// </summary>
		public Transport() {
			HeaderType = HeaderTypes.TRANSPORT;
			transportProtocol_ = "RTP/AVP";
			scheme_ = "unicast";
			mode_ = client_port_ = server_port_ = source_ = ssrc_ = port_ = destination_ = interleaved_ = ttl_ = "";
		}

        /// <summary>
        /// Gets and sets the Ttl.
        /// </summary>
        public string Ttl {
			get {
                return this.ttl_;
			}
			set {
				this.ttl_ = value;
			}
		}

        /// <summary>
        /// Gets and sets the Interleaved.
        /// </summary>
        public string Interleaved {
			get {
                return this.interleaved_;
			}
			set {
                this.interleaved_ = value;
			}
		}

        /// <summary>
        /// Gets and sets the Destination.
        /// </summary>
        public string Destination {
			get {
                return this.destination_;
			}
			set {
                this.destination_ = value;
			}
		}

        /// <summary>
        /// Gets and sets the Port.
        /// </summary>
        public string Port {
			get {
                return this.port_;
			}
			set {
                this.port_ = value;
			}
		}

		/// <summary>
		/// Gets and sets the Ssrc.
		/// </summary>
		public string Ssrc {
			get {
				return this.ssrc_;
			}
			set {
				this.ssrc_ = value;
			}
		}

		/// <summary>
		/// Gets and sets the Source.
		/// </summary>
		public string Source {
			get {
				return this.source_;
			}
			set {
				this.source_ = value;
			}
		}

        /// <summary>
        /// Gets and sets the Server_port.
        /// </summary>
        public string Server_port {
			get {
                return this.server_port_;
			}
			set {
                this.server_port_ = value;
			}
		}

        /// <summary>
        /// Gets and sets the Client_port.
        /// </summary>
		public string Client_port {
			get {
                return this.client_port_;
			}
			set {
                this.client_port_ = value;
			}
		}

		/// <summary>
		/// Gets and sets the Mode.
		/// </summary>
		public string Mode {
			get {
				return this.mode_;
			}
			set {
				this.mode_ = value;
			}
		}

		/// <summary>
		/// Gets and sets the Scheme.
		/// </summary>
		public string Scheme {
			get {
				return this.scheme_;
			}
			set {
				this.scheme_ = value;
			}
		}

		/// <summary>
		/// Gets and sets the TransportProtocol.
		/// </summary>
		public string TransportProtocol {
			get {
				return this.transportProtocol_;
			}
			set {
				this.transportProtocol_ = value;
			}
		}

		/// <summary>
		/// The ToString.
		/// </summary>
		/// <returns>The <see cref="String"/>.</returns>
		public override string ToString() {
            string divider = ";";

            StringBuilder sb = new StringBuilder("Transport: ");
			// Protocol and scheme are always written, even if empty, and each optional part after
			// them adds its own leading ';'. For example, client_port "8000-8001" alone gives
			// "Transport: RTP/AVP;unicast;client_port=8000-8001".
			sb.AppendFormat("{0};{1}", transportProtocol_, scheme_);

            if (client_port_.Length != 0) {
                sb.AppendFormat("{0}client_port={1}", divider, client_port_);
            }

			if (server_port_.Length != 0) {
                sb.AppendFormat("{0}server_port={1}", divider, server_port_);
            }

			if (mode_.Length != 0) {
				sb.AppendFormat("{0}mode={1}", divider, mode_);
            }

 			if (source_.Length != 0) {
				sb.AppendFormat("{0}source={1}", divider, source_);
            }

            if (this.ssrc_.Length != 0) {
                sb.AppendFormat("{0}ssrc={1}", divider, ssrc_);
            }

            if (port_.Length != 0) {
                sb.AppendFormat("{0}port={1}", divider, port_);
            }

            if (destination_.Length != 0) {
                sb.AppendFormat("{0}destination={1}", divider, destination_);
            }

            if (interleaved_.Length != 0) {
                sb.AppendFormat("{0}interleaved={1}", divider, interleaved_);
            }
           

            sb.AppendFormat("{0}", ParserHelper.CarriageReturnLineFeed);

			return sb.ToString();
		}

		/// <summary>
		/// The ParseLine.
		/// </summary>
		/// <param name="line">The line<see cref="String"/>.</param>
		/// <returns>The <see cref="Boolean"/>.</returns>
		public override bool Parse(string line) {
			// Only the text before the first CR or LF is examined.
			string strippedLine = RTSP.ParserHelper.stripStringFromTerminationCharacters(line);
            string divider = ";";

			int offset = 0;
			// The protocol is whatever precedes the first ';', or the whole line if there is none.
			transportProtocol_ = RTSP.ParserHelper.NextStringByToken(strippedLine, ref offset, divider);

			// The word is looked for anywhere in the line, so it also counts when it appears
			// inside another parameter's value.
			if (strippedLine.IndexOf("multicast") != -1) {
				scheme_ = "multicast";
            }else {
				scheme_ = "unicast";
            }

            // Each key starts from a fresh offset of 0. Only the first occurrence of the key is
            // considered, and if that one is not directly followed by '=', the field becomes
            // empty.
            int client_offset = 0;
            client_port_ = RTSP.ParserHelper.FindKeyValue(strippedLine, ref client_offset, "client_port", divider);


			int server_offset = 0;
			server_port_ = RTSP.ParserHelper.FindKeyValue(strippedLine, ref server_offset, "server_port", divider);

			int mode_offset = 0;
			mode_ = RTSP.ParserHelper.FindKeyValue(strippedLine, ref mode_offset, "mode", divider);

			int source_offset = 0;
			source_ = RTSP.ParserHelper.FindKeyValue(strippedLine, ref source_offset, "source", divider);

			int ssrc_offset = 0;
			ssrc_ = RTSP.ParserHelper.FindKeyValue(strippedLine, ref ssrc_offset, "ssrc", divider);

			int port_offset = 0;
			// A bare "port" would first match inside client_port or server_port, so the key
			// includes the preceding ';'. For "RTP/AVP;unicast;port=5000-5001" the match is at
			// index 15, and offset moves to 15 + 5 = 20, where '=' sits. The value read from index
			// 21 is "5000-5001".
			port_ = RTSP.ParserHelper.FindKeyValue(strippedLine, ref port_offset, ";port", divider);

			int destination_offset = 0;
			destination_ = RTSP.ParserHelper.FindKeyValue(strippedLine, ref destination_offset, "destination", divider);

			int interleaved_offset = 0;
			interleaved_ = RTSP.ParserHelper.FindKeyValue(strippedLine, ref interleaved_offset, "interleaved", divider);

        	// Parsing never reports failure; missing or malformed parameters just leave empty
        	// strings.
        	return true;
		}
	}
}
