/*
 * Base for RTSP requests: Parse turns raw text into a request line, typed headers and an optional
 * SDP body, and ToString rebuilds the text in that order with a blank line before the body.
 */
using System.Text;
using GarriTor.SDP;
using GarriTor.RTP;

namespace GarriTor.RTSP
{
	public class RTSPRequest : BaseMessage
	{
		private MethodTypes methodType_;

		private RequestHeader requestLine_;

		private SDPMessage sdp_;

		#region Constructor
		public RTSPRequest()
		{
			MessageType = MessageTypes.REQUEST;

			sdp_ = null;
		}
		#endregion

		#region Methods
		public override bool Parse(string stringToparse)
		{
			const bool PARSED = true;


			ParseHeaderStringList(stringToparse);

			int numStrings = StringHeaderCount;

			if(numStrings == 0)
			{
				// header manca
				return false;
			}

			// Index 0 is the request line; headers start at 1.
			int i = 1;

			string hl = StringHeaders(0);

			RequestHeader header = new RequestHeader();

			if (header.Parse(hl) != PARSED)
			{
				requestLine_ = null;

				return false;
			}

			requestLine_ = header;

			for(; i < numStrings; ++i)
			{
				string l = StringHeaders(i);

				// Lines for which ParseHeader returns null are dropped, so they do not appear when
				// the request is written back.
				BaseHeader bh = ParseHeader(l);

				if(bh != null)
				{
					AddBaseHeader(bh);
				}
			}

			if(!hasContent)
				return true;

			// content is the SDP message
			SDPMessage sdp = new SDPMessage();

			// Stored before parsing, so Sdp holds the partly filled object even when the body
			// fails to parse.
			sdp_ = sdp;

			return sdp.Parse(Content);
		}

		public override string ToString()
		{
			StringBuilder retValue = new StringBuilder("");

			retValue.AppendFormat("{0}", requestLine_.ToString());

			int headerCount = HeaderCount;

			for (int i = 0; i < headerCount; i++)
			{
				// Typed headers come before generic ones; each is expected to carry its own line
				// ending, since only the final blank line is added here.
				retValue.AppendFormat("{0}", Headers(i));
			}

			int genericHeaderCount = GenericHeaderCount;

			for (int i = 0; i < genericHeaderCount; i++)
			{
				retValue.AppendFormat("{0}",this[i]);
			}

			retValue.AppendFormat("{0}", ParserHelper.CarriageReturnLineFeed);
			
			if(hasContent)
			{
				SDPMessage sdp = sdp_;

				if(sdp != null)
				{
					retValue.AppendFormat("{0}", sdp.ToString());
				}
			}

			return retValue.ToString();
		}
		#endregion
	
		#region Properties


		public MethodTypes MethodType
		{
			get { return methodType_; }
			set { methodType_ = value; }
		}

		public RequestHeader RequestLine
		{
			get { return requestLine_; }
			set { requestLine_ = value; }
		}

		public SDPMessage Sdp
		{
			get { return sdp_; }
			set { sdp_ = value; }
		}
		#endregion
	}
}
