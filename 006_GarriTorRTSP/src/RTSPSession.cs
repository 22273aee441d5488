/*
 * Holds server-side state for one RTSP session and passes incoming requests through it. Raw bytes
 * go to AddMessage, which decodes and parses them as ASCII, and requests that are already parsed
 * go to AddRequest. Both check the request's Session header against sessionID_ before raising
 * OnRequestReceived. CreateResponse builds the reply, echoing CSeq and Session from the request
 * and adding Server. For some methods it also adds caching headers built from ServerAgent,
 * CacheControlContent and LastModifiedDateTime.
 */
using System;
using System.Text;
using System.Threading;
using GarriTor.SDP;
using GarriTor.Network;

namespace GarriTor.RTSP
{
	public class RTSPSession
	{
		public delegate void RequestReceived(RTSPSession sender, RTSPRequest request);
		public RequestReceived OnRequestReceived;

		/// <summary>
		/// -1 marks no assigned ID: CreateResponse then adds no Session header of its own, and any
		/// request whose Session header carries another number fails ProcessRequestSession.
		/// </summary>
		private int sessionID_ = -1;
		public int SessionID
		{
			get
			{
				return sessionID_;
			}
			set
			{
				sessionID_ = value;
			}
		}
		int timeout_ = 0;
		public int Timeout
		{
			get
			{
				return timeout_;
			}
			set
			{
				timeout_ = value;
			}
		}

		private ConnectionInfo info_;
		public ConnectionInfo Info
		{
			get
			{
				return info_;
			}
			set
			{
				info_ = value;
			}
		}
		private bool interleavedSupport_ = false;
		public bool SupportInterleave
		{
			[return: System.Runtime.InteropServices.MarshalAs( System.Runtime.InteropServices.UnmanagedType.U1 )]
			get
			{
				return interleavedSupport_;
			}
			[param: System.Runtime.InteropServices.MarshalAs( System.Runtime.InteropServices.UnmanagedType.U1 )]
			set
			{
				interleavedSupport_ = value;
			}
		}

		private bool valid_ = true;
		public bool IsValid
		{
			[return: System.Runtime.InteropServices.MarshalAs( System.Runtime.InteropServices.UnmanagedType.U1 )]
			get
			{
				return valid_;
			}
			[param: System.Runtime.InteropServices.MarshalAs( System.Runtime.InteropServices.UnmanagedType.U1 )]
			set
			{
				valid_ = value;
			}
		}
		/// <summary>
		/// When set, CreateResponse never adds this session's own ID, though a Session header
		/// present in the request is still echoed.
		/// </summary>
		private bool isTemporary_ = false;
		public bool isTemporarySession
		{
			[return: System.Runtime.InteropServices.MarshalAs( System.Runtime.InteropServices.UnmanagedType.U1 )]
			get
			{
				return isTemporary_;
			}
			[param: System.Runtime.InteropServices.MarshalAs( System.Runtime.InteropServices.UnmanagedType.U1 )]
			set
			{
				isTemporary_ = value;
			}
		}
		private ASCIIEncoding asciiEncoder;

		string serverAgent_ = "Garritor RTSP Server";
		public string ServerAgent
		{
			get
			{
				return serverAgent_;
			}
			set
			{
				serverAgent_ = value;
			}
		}
		string cacheControlContent_ = "must-revalidate";
		public string CacheControlContent
		{
			get
			{
				return cacheControlContent_;
			}
			set
			{
				cacheControlContent_ = value;
			}
		}
		DateTime lastModifiedDateTime_ = DateTime.Now;
		public DateTime LastModifiedDateTime
		{
			get
			{
				return lastModifiedDateTime_;
			}
			set
			{
				lastModifiedDateTime_ = value;
			}
		}

		public RTSPSession()
		{
			asciiEncoder = new ASCIIEncoding();
			this.valid_ = true;
			sessionID_ = -1;
			serverAgent_ = "Garritor RTSP Server";
			cacheControlContent_ = "must-revalidate";
			lastModifiedDateTime_ = DateTime.Now;
		}

		/// <summary>
		/// Null or empty input, and text that decodes to nothing, is ignored; text that fails to
		/// parse throws MessageParserException, and parsed responses are dropped silently. A
		/// Session mismatch throws before OnRequestReceived runs, so handlers only see requests
		/// that passed the check.
		/// </summary>
		public void AddMessage(byte[] Buffer)
		{
			if (Buffer != null)
			{
				int bufferLength = Buffer.Length;

				if (bufferLength > 0)
				{
					String message = asciiEncoder.GetString(Buffer, 0, bufferLength);
					if (message.Length > 0)
					{
						RTSPMessage request_message = new RTSPMessage();

						bool parsed = request_message.Parse(message);

						if (!parsed)
							throw new MessageParserException();

						if (request_message.MessageType == MessageTypes.REQUEST)
						{
							RTSPRequest req = request_message.Request;

							ProcessRequestSession(req);

							if (OnRequestReceived != null)
								OnRequestReceived(this, req);
						}
					}
				}
			}
		}
		public void AddRequest(RTSPRequest request)
		{
			ProcessRequestSession(request);

			if (OnRequestReceived != null)
				OnRequestReceived(this, request);
		}
		public RTSPResponse CreateResponse(RTSPRequest request, int responseCode, SDPMessage sdp)
		{
			RTSPResponse response = null;
			
			// Reparsing the request's text yields a separate object, so the Session and CSeq
			// headers moved into the response belong to this copy; if the text does not parse, no
			// response is built.
			RTSPRequest clonedRequest = new RTSPRequest();
			bool cloned = clonedRequest.Parse(request.ToString());
			if (cloned == false)
				return null;

			response = new RTSPResponse();
			response.ResponseLine = ResponseHeader.Create(responseCode);

			BaseHeader sessionHeader = clonedRequest.FindHeader(HeaderTypes.SESSION);
			BaseHeader seqnum = clonedRequest.FindHeader(HeaderTypes.CSEQ);
			// A request without CSeq gets no response at all, since replies are matched to
			// requests by that number.
			if (seqnum == null)
				return null;

			Server serverName = new Server();
			serverName.Content = serverAgent_;

			// The request's own Session header wins; otherwise the stored ID is used, e.g.
			// sessionID_ 42 on a non-temporary session gives Session 42, while -1 or a temporary
			// session gives none.
			if (sessionHeader != null)
			{
				response.AddBaseHeader(sessionHeader);
			}
			else if (!isTemporary_ && sessionID_ != -1)
			{
				Session session_ = new Session();
				session_.SessionID_Int = sessionID_;
				response.AddBaseHeader(session_);
			}
			
			response.AddBaseHeader(serverName);
			response.AddBaseHeader(seqnum);
			if (sdp != null)
			{
				response.Sdp = sdp;
				response.hasContent = true;
			}

			// Only OPTIONS, DESCRIBE and SETUP replies get Last-Modified, Cache-Control, Date and
			// Expires, with Date and Expires both set to the current time; other methods such as
			// PLAY get no caching headers.
			switch (request.MethodType)
			{
				case MethodTypes.OPTIONS:
				case MethodTypes.DESCRIBE:
				case MethodTypes.SETUP:
					{
						Expires expires = new Expires();
						expires.HttpTime = DateTime.Now;
						Date date = new Date();
						date.HttpTime = DateTime.Now;
						CacheControl cacheControl = new CacheControl();
						cacheControl.Content = cacheControlContent_;
						LastModified lastModified = new LastModified();
						lastModified.HttpTime = lastModifiedDateTime_;

						response.AddBaseHeader(lastModified);
						response.AddBaseHeader(cacheControl);
						response.AddBaseHeader(date);
						response.AddBaseHeader(expires);
					}
					break;
				default:
					break;
			}

			return response;
		}

		/// <summary>
		/// Passes a null request or one without Session; otherwise compares integer IDs, e.g.
		/// stored 5 against header 7 throws SessionIdentificationMismatchException.
		/// </summary>
		private void ProcessRequestSession(RTSPRequest req)
		{
			if (req != null)
			{
				BaseHeader session = req.FindHeader(HeaderTypes.SESSION);
				if (session != null)
				{
					int sessionID = ((Session)session).SessionID_Int;
					if (sessionID != sessionID_)
					{
						throw new SessionIdentificationMismatchException();
					}
				}
			}
		}
	}
	
}
