using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Net;
using System.Net.Sockets;
using System.Diagnostics;
using System.Globalization;
using GarriTor;
using GarriTor.SDP;
using GarriTor.Network;
using GarriTor.Timing;

namespace GarriTor.RTSP
{
	#region RTSPManager - Controls the RTSP communication from client side - > Most noteworthy method Send(...)
	/// <summary>
	/// Class controlling the client-side sending and receiving of RTSP messages plus keeping track of track info etc
	/// </summary>
	public class RTSPManager : IDisposable
	{
		public RTSPManager()
		{
			asciiEncoder = new ASCIIEncoding();
			receiveSemaphore = new Semaphore(0, int.MaxValue);
			receiveMutex = new Mutex();
			messageList = new List<RTSPMessage>();
			requestList = new List<RTSPRequest>();
			responseList = new List<RTSPResponse>();
			trackList = new List<TrackInfo>();
			interleave = new InterleaveBuffer(5000, 5000);
			SessionInfo = new SessionInformation();
		}

		/// <summary>
		/// Raised by the connection manager. Stores the connection info that Send needs for TCP and
		/// sets the CONNECTED state that Init returns.
		/// </summary>
		public void OnCMConnected(RTSPConnectionManager sender, ConnectionInfo info)
		{
			connectionInfo = info;
			this.ConnectionState = ConnectionState.CONNECTED;
		}

		/// <summary>
		/// Runs on the connection manager's side. Each buffer is queued whole, and ReceiverRun
		/// takes the same lock to dequeue it.
		/// </summary>
		public void OnCMPacketReceived(RTSPConnectionManager sender, ConnectionInfo info, byte[] Buffer)
		{
			lock (packetQueue)
			{
				packetQueue.Enqueue(Buffer);
			}
		}

		/// <summary>
		/// The state changes before OnDisconnect fires, so a handler already reads DISCONNECTED.
		/// </summary>
		public void OnCMDisconnect(RTSPConnectionManager sender, ConnectionInfo info)
		{
			this.ConnectionState = ConnectionState.DISCONNECTED;
			if (OnDisconnect != null)
			{
				OnDisconnect();
			}
		}

		/// <summary>
		/// Thread entry point. Start passes the manager itself as the thread argument.
		/// </summary>
		static void ReceiverThreadProc(object obj)
		{
			RTSPManager mgr = obj as RTSPManager;
			mgr.ReceiverRun();
		}

		static void DispatcherThreadProc(object obj)
		{
			RTSPManager mgr = obj as RTSPManager;
			mgr.DispatcherRun();
		}
		/// <summary>
		/// Consumer loop. Each semaphore release from ReceiverRun stands for one queued message.
		/// Stop releases once more so a waiting loop wakes, sees isRunning false and ends; the
		/// Count check keeps that extra wake from reading an empty list.
		/// </summary>
		private void DispatcherRun()
		{
			if ( isRunning )
			{
				do {
					receiveSemaphore.WaitOne();
					if (messageList.Count > 0)
					{
						RTSPMessage message;
						lock (receiveMutex)
						{
							message = messageList[0];
							messageList.RemoveAt(0);
						}

						// Runs before the callbacks, so a response handler already sees the CSeq
						// match, any authenticated retry, the new tracks and the session ID.
						ProcessMessage(message);

						if (message.MessageType == MessageTypes.REQUEST)
						{
							RequestReceivedCallback callback = OnRequestReceived;
							if (callback != null && message != null && message.Request != null)
								callback(message.Request);
						}
						if (message.MessageType == MessageTypes.RESPONSE)
						{
							ResponseReceivedCallback callback = OnResponseReceived;
							if (callback != null && message != null && message.Response != null)
								callback(message.Response);
						}
					}
				} while (isRunning == true);
			}
		}
		/// <summary>
		/// Producer loop. For TCP it polls the queue filled by OnCMPacketReceived; for UDP it
		/// blocks in Receive on the reused 5000-byte buffer. The bytes feed the interleave buffer,
		/// and every text slice it yields is parsed as an RTSP message and queued for the dispatcher.
		/// </summary>
		private void ReceiverRun()
		{
			byte[] Buffer = new byte[5000];
			if ( isRunning )
			{
				do {
					int packetLength = 0;
					if ( isTcpConnection )
					{
						lock (packetQueue)
						{
							if (packetQueue.Count > 0)
							{
								// The dequeued array replaces the local buffer, and its whole
								// length counts as the packet length.
								Buffer = packetQueue.Dequeue();
								packetLength = Buffer.Length;
							}
							else
							{
								// Queue empty, so wait 5 ms and poll again.
								Timing.ThisThread.Sleep( 5 );
								continue;
							}
						}
					}
					else
					{
						packetLength = udpSocket.Receive( Buffer );
					}

					// Only packetLength bytes are passed, not the buffer's full capacity.
					interleave.AddBuffer( Buffer, packetLength );
					interleave.ParseData();
					InterleaveSlice slice = interleave.GetSlice();

					if (slice != null)
					{
						while (slice != null)
						{
							// DATA slices go to OnInterleaveData only; they are not RTSP text.
							if (slice.SliceType == InterleaveContentType.DATA)
							{
								if (OnInterleaveData != null)
								{
									OnInterleaveData(slice);
								}
							}

							String message = asciiEncoder.GetString(slice.Buffer, 0, slice.Buffer.Length);
							if (message.Length > 0 && slice.SliceType != InterleaveContentType.DATA)
							{
								RTSPMessage receivedMessage = new RTSPMessage();
								receivedMessage.Parse(message);

								// Adding and releasing under one lock keeps the list count and the
								// semaphore count in step.
								lock (receiveMutex)
								{
									messageList.Add(receivedMessage);
									receiveSemaphore.Release();
								}
							}
								// One buffer may hold several slices, so parsing goes on until
								// GetSlice returns null.
								interleave.ParseData();
								slice = interleave.GetSlice();
						}
					}
				} while (isRunning == true);
			}
		}
		/// <summary>
		/// Only responses are handled here. Each response is stored, then matched by CSeq to the
		/// request that caused it. On a 401 the WWW-Authenticate header is kept so later Create
		/// calls add Authorization. With automatic authentication on, the request is also copied,
		/// given a new CSeq and Authorization, and sent again. The attempt counter is per manager,
		/// not per request, so with the default maximum of 2 only two retries happen in total.
		/// </summary>
		private void ProcessMessage(RTSPMessage msg)
		{
			if (msg.MessageType == MessageTypes.RESPONSE)
			{
				AddResponse(msg.Response);
				
				RTSPRequest request = FindRequest(msg.Response);

				if (request != null)
				{
					if (msg.Response.ResponseLine.ResponseCode == 401 && AuthenticationAttempts < MaximumAuthenticationAttempts)
					{
						authenticationHeader = (WwwAuth)msg.Response.FindHeader(HeaderTypes.WWWAUTH);

						if (autoAuthenticate == true)
						{
							RTSPMessage tmpMsg = new RTSPMessage();
							tmpMsg.Request = request;
							tmpMsg.MessageType = MessageTypes.REQUEST;
							RTSPMessage newMsg = tmpMsg.DeepCopy();
							if (newMsg != null)
							{
								RTSPRequest newRequest = newMsg.Request;
								if (newRequest != null)
								{
									// The copy still carries the old CSeq. Replacing it lets the
									// retry's reply match the retry rather than the first request.
									// An earlier retry's Authorization is replaced the same way.
									newRequest.DeleteHeader(HeaderTypes.CSEQ);
									newRequest.AddBaseHeader(GetNewSequence());
									newRequest.DeleteHeader(HeaderTypes.AUTHORIZATION);
									AddAuthorization(newRequest, newRequest);
									Send(newRequest);
									authenticationAttempts++;
								}
							}
						}
					}
					// This runs for any status code. ParseDescribeReply acts only when the
					// response has content.
					if (request.MethodType == MethodTypes.DESCRIBE)
					{
						ParseDescribeReply(msg.Response);
					}
					else if (request.MethodType == MethodTypes.SETUP)
					{
						ParseSetupReply(msg.Response);
					}
				}
			}
		}
		private void AddUserAgent(BaseMessage msg)
		{
			UserAgent ua = new UserAgent();
			ua.Name = UserAgentName;
			msg.AddBaseHeader(ua);
		}
		/// <summary>
		/// CSeq starts at 1 and rises by one per message. The uint is cast to int, so values past
		/// int.MaxValue come out negative.
		/// </summary>
		private CSeq GetNewSequence()
		{
			uint sequenceNum = seqNum_;
			CSeq cseq = new CSeq();
			cseq.SequenceNumber = (int)sequenceNum;
			seqNum_ = sequenceNum + 1u;
			return cseq;
		}
		/// <summary>
		/// Every message gets CSeq and User-Agent. Session is added only after a SETUP reply has
		/// given a session ID.
		/// </summary>
		private void AddBaseHeaders(BaseMessage msg)
		{
			msg.AddBaseHeader(GetNewSequence());
			AddUserAgent(msg);
			if (SessionInfo.sessionID != null && SessionInfo.sessionID.Length > 0)
			{
				Session session = new Session();
				session.SessionID = SessionInfo.sessionID;
				msg.AddBaseHeader(session);
			}
		}
		/// <summary>
		/// Authorization is added only after a 401 challenge has been seen and credentials are set;
		/// otherwise the message goes without it. The header is built from the request line, which
		/// must be final by then.
		/// </summary>
		private void AddAuthorization(BaseMessage message, RTSPRequest request)
		{
			if (credentialsAvailable == true && authenticationHeader != null)
			{
				Authorization auth = new Authorization(authenticationHeader, request.RequestLine, username, password);
				message.AddBaseHeader(auth);
			}
		}
		/// <summary>
		/// The aggregate URL is set in this order, last one winning: the request URL,
		/// Content-Location, Content-Base, then a session-level control attribute containing "//".
		/// A control of "*" or empty keeps the earlier value. A track control with no host is added
		/// as a path element to the aggregate URL. Video is added before audio, so index 0 is video
		/// when both exist. Media with no control attribute gets no track.
		/// </summary>
		private void ParseDescribeReply(RTSPResponse response)
		{
			if (response.hasContent == true)
			{
				SessionInfo.aggregateURL = SessionInfo.requestURL.Clone();
				if (response.FindHeader(HeaderTypes.CONTENT_LOCATION) != null)
				{
					ContentLocation cb = (ContentLocation)(response.FindHeader(HeaderTypes.CONTENT_LOCATION));
					SessionInfo.aggregateURL = cb.Url.Clone();
				}
				if(response.FindHeader(HeaderTypes.CONTENT_BASE) != null)
				{
					ContentBase cb = (ContentBase)(response.FindHeader(HeaderTypes.CONTENT_BASE));
					SessionInfo.aggregateURL = cb.Url.Clone();
				}

				SDPMessage message = response.Sdp;
				SDPAttribute attrib = message.FindAttribute("control");
				if (attrib != null)
				{
					if (attrib.KeyValue.Value != "*" && attrib.KeyValue.Value != "" && attrib.KeyValue.Value.IndexOf("//") != -1)
					{
						URL ct = new URL(attrib.KeyValue.Value);
						SessionInfo.aggregateURL = ct;
					}
				}

				SDPMedia media = message.FindMedia("video");
				if (media != null)
				{
					SDPAttribute vmedia = media.FindAttribute("control");
					if (vmedia != null)
					{
						TrackInfo ti = new TrackInfo();
						URL trackURL = new URL(vmedia.KeyValue.Value);
						if (string.IsNullOrEmpty(trackURL.Address))
						{
							ti.trackURL = SessionInfo.aggregateURL.Clone();
							ti.trackURL.AddPathElement(trackURL.Path);
						}
						else
						{
							ti.trackURL = trackURL;
						}
						ti.mediaAttribute = media;
						trackList.Add(ti);
					}
				}

				media = message.FindMedia("audio");
				if (media != null)
				{
					SDPAttribute amedia = media.FindAttribute("control");
					if (amedia != null)
					{
						TrackInfo ai = new TrackInfo();
						URL audioTrackURL = new URL(amedia.KeyValue.Value);
						if (string.IsNullOrEmpty(audioTrackURL.Address))
						{
							ai.trackURL = SessionInfo.aggregateURL.Clone();
							ai.trackURL.AddPathElement(audioTrackURL.Path);
						}
						else
						{
							ai.trackURL = audioTrackURL;
						}

						ai.mediaAttribute = media;
						trackList.Add(ai);
					}
				}
			}
		}
		/// <summary>
		/// A SETUP reply without a Session header keeps the earlier ID.
		/// </summary>
		private void ParseSetupReply(RTSPResponse response)
		{
			Session session = (Session)(response.FindHeader(HeaderTypes.SESSION));

			if (session != null)
			{
				SessionInfo.sessionID = session.SessionID;
			}
		}
		private void AddResponse(RTSPResponse response)
		{
			lock (receiveMutex)
			{
				responseList.Add(response);
			}
		}
		/***** Public Methods *****/

		/// <summary>
		/// Initialize the RTSP Manager with the given parameters.  localAddress and localPort
		/// are used as the local endpoint of the connection.
		/// </summary>
		/// <param name="localAddress">A string representation of the local IP address to bind to.</param>
		/// <param name="localPort">An IP port with which to bind to on the local machine.</param>
		/// <param name="remoteURL">A URL representing the remote RTSP resource which we will be connecting to.</param>
		/// <returns>Returns true if the RTSP Manager is connected to the resource, or false if there was a problem.</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool Init(string localAddress, int localPort, string remoteURL)
		{
			localAddress_ = localAddress;
			localPort_ = localPort;
			remoteAddress_ = remoteURL;

			URL uri = new URL(remoteURL);
			remoteURL_ = uri;

			if (uri.Port == -1 || uri.Port == 0)
			{
				uri.Port = 554;	// the default port for RTSP protocol
			}

			// Only the "rtsp" scheme selects TCP. Any other scheme uses the UDP socket.
			isTcpConnection = remoteURL_.UriScheme == "rtsp";

			SessionInfo.requestURL = remoteURL_;

			localEndpoint = new IPEndPoint ( IPAddress.Parse( localAddress ), localPort );
			// A RemoteEndpoint set before Init is kept, and no DNS lookup is made.
			if (remoteEndpoint == null)
			{
				// translate the hostname (if needed)
				try
				{
					IPAddress remoteAddress;
					string resolvedAddress;
					if (!IPAddress.TryParse(remoteURL_.Address, out remoteAddress))
					{
						IPHostEntry remoteHostEntry = Dns.GetHostEntry(remoteURL_.Address);
						if (remoteHostEntry.AddressList.Length == 0)
						{
							LastError = "DNS Host resolved to nothing.";
							return false;
						}
						// Only the first resolved address is used.
						resolvedAddress = remoteHostEntry.AddressList[0].ToString();
					}
					else
					{
						resolvedAddress = remoteURL_.Address;
					}

					remoteEndpoint = new IPEndPoint(IPAddress.Parse(resolvedAddress), remoteURL_.Port);
				}
				catch (Exception e)
				{
					LastError = e.ToString();
					return false;
				}
			}

			if( isTcpConnection )
			{
				try
				{
					DateTime tstart = DateTime.Now;

					connectionManager = new RTSPConnectionManager();

					connectionManager.ConnectionTimeout = ConnectTimeout;
					connectionManager.Endpoint = localEndpoint;
					connectionManager.OnDisconnect += new RTSPConnectionManager.DisconnectedDelegate( OnCMDisconnect );
					connectionManager.OnConnect += new RTSPConnectionManager.ConnectedDelegate( OnCMConnected );
					connectionManager.OnPacketReceived += new RTSPConnectionManager.IncomingPacketDelegate( OnCMPacketReceived );
					connectionManager.Connect( remoteEndpoint, true);
					tcpSocket = connectionManager.Socket;
					DateTime tstop = DateTime.Now;
					TimeSpan tdelta = ( tstop - tstart );
					double msecs = tdelta.TotalMilliseconds;
					Debug.WriteLine( "connect " + msecs );
				}
				catch( Exception e )
				{
					LastError = e.ToString();
					return false;
				}
			}
			else
			{
				udpSocket = new UDPSocket(localEndpoint);
				return true;	// no connection to wait for: the socket is ready
			}

			// For TCP this is true only if OnCMConnected ran before Connect returned.
			return (this.ConnectionState == ConnectionState.CONNECTED);
		}
		/// <summary>
		/// Sets credentials which will be used to authenticate to the remote RTSP resource.
		/// </summary>
		/// <param name="Username">The username to use for authentication</param>
		/// <param name="Password">The password to use for authentication</param>
		public virtual void SetCredentials(string Username, string Password)
		{
			// Only two empty strings clear the flag. One empty value, or nulls, still count as
			// credentials.
			credentialsAvailable = true;
			username = Username;
			password = Password;

			if (Username == "" && Password == "")
				credentialsAvailable = false;
		}
		/// <summary>
		/// Create an OPTIONS message
		/// </summary>
		/// <returns>An initialized RTSPOptions instance.</returns>
		public virtual RTSPOptions CreateOptions()
		{
			RTSPOptions options = new RTSPOptions( remoteURL_ );
			AddBaseHeaders(options);
			return options;
		}
		/// <summary>
		/// Create a DESCRIBE message
		/// </summary>
		/// <returns>An initialized RTSPDescribe instance.</returns>
		public virtual RTSPDescribe CreateDescribe()
		{
			RTSPDescribe describe = new RTSPDescribe( remoteURL_ );
			AddBaseHeaders(describe);
			Accept accept = new Accept();
			describe.AddBaseHeader(accept);

			// this will add the authorization header IF neccessary AND available
			AddAuthorization(describe, describe);
			return describe;
		}
		/// <summary>
		/// Creates a SETUP message
		/// </summary>
		/// <param name="ti">The TrackInfo object representing the track that is to be setup.</param>
		/// <param name="mediaport">The local media port (i.e. RTP input) which is to be utilized.</param>
		public virtual RTSPSetup CreateSetup( TrackInfo ti, uint mediaport )
		{
			RTSPSetup setup = new RTSPSetup(ti.trackURL.Clone());
			AddBaseHeaders(setup);
			Transport transport = new Transport();
			// The client port pair is mediaport and mediaport+1; for example 5000 gives
			// "5000-5001" for RTP and RTCP.
			transport.Client_port = string.Format( "{0}-{1}", ( mediaport ), ( mediaport + 1) );
			setup.AddBaseHeader(transport);

			AddAuthorization(setup, setup);
			return setup;
		}
		/// <summary>
		/// Creates an interleaved SETUP message, useful for using TCP as the underlying protocol for RTP data
		/// </summary>
		/// <param name="ti">The TrackInfo object representing the track that is to be setup.</param>
		/// <param name="suggestedChannel">The channel number to utilize for RTP data - we will use suggestedChannel and suggestedChannel+1 for RTP and RTCP respectively.</param>
		public virtual RTSPSetup CreateInterleaveSetup( TrackInfo ti, uint suggestedChannel)
		{
			RTSPSetup setup = new RTSPSetup(ti.trackURL.Clone());
			AddBaseHeaders(setup);
			Transport transport = new Transport();
			transport.TransportProtocol = "RTP/AVP/TCP";
			// Channel 0 gives "0-1". ChannelID records the RTP channel of this track.
			transport.Interleaved = string.Format( "{0}-{1}", ( suggestedChannel ), ( suggestedChannel + 1 ) );
			setup.AddBaseHeader(transport);

			AddAuthorization(setup, setup);
			ti.ChannelID = (int)suggestedChannel;
			return setup;
		}
		/// <summary>
		/// Creates a PLAY message
		/// </summary>
		/// <param name="timeFrom">A floating point representation of the time from which to PLAY</param>
		/// <param name="timeTo">A floating point representation of the time to which to PLAY</param>
		public virtual RTSPPlay CreatePlay( double timeFrom, double timeTo )
		{
			// PLAY and TEARDOWN use the aggregate URL, so a DESCRIBE reply must be parsed first.
			RTSPPlay play = new RTSPPlay( SessionInfo.aggregateURL );
			AddBaseHeaders(play);
			Range range = new Range();
			// timeTo 0 means open-ended: from 10.5 gives "10.5-", while 0 to 20 gives "0-20". npt
			// always uses '.' for decimals, whatever the culture.
			if (timeTo == 0d)
			{
				range.Npt = String.Format(CultureInfo.InvariantCulture, "{0}-", timeFrom);
			}
			else
			{
				range.Npt = String.Format(CultureInfo.InvariantCulture, "{0}-{1}", timeFrom, timeTo );
			}
			
			play.AddBaseHeader(range);

			AddAuthorization(play, play);
			return play;
		}
		/// <summary>
		/// Creates a TEARDOWN message
		/// </summary>
		public virtual RTSPTeardown CreateTeardown()
		{
			// TEARDOWN gets no Authorization header, unlike the other Create methods.
			RTSPTeardown teardown = new RTSPTeardown(SessionInfo.aggregateURL);
			AddBaseHeaders(teardown);
			return teardown;
		}
		/// <summary>
		/// Sends an OPTIONS message
		/// </summary>
		public virtual void SendOptions()
		{
			RTSPOptions options = CreateOptions();
			Send(options);
		}
		/// <summary>
		/// Sends a DESCRIBE message
		/// </summary>
		public virtual void SendDescribe()
		{
			RTSPDescribe describe = CreateDescribe();
			Send(describe);
		}
		/// <summary>
		/// Starts the RTSP Manager connection
		/// </summary>
		/// <returns>Returns true on success, false otherwise</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool Start()
		{
			// isRunning must be true before the threads start, or both loops return at once.
			isRunning = true;
			receiverThread = new Thread(new ParameterizedThreadStart(ReceiverThreadProc));
			receiverThread.Name = "RTSP Receiver Thread";
			receiverThread.Start(this);


			dispatcherThread = new Thread(new ParameterizedThreadStart(DispatcherThreadProc));
			dispatcherThread.Name = "RTSP Callback Thread";
			dispatcherThread.Start(this);


			return true;
		}
		/// <summary>
		/// Stops the RTSP Manager from sending and receiving RTSP messages
		/// </summary>
		public virtual void Stop()
		{
			// The flag is cleared before the wake-up release, so the woken dispatcher exits.
			isRunning = false;
			receiveSemaphore.Release();	// releases the dispatcher thread if it was waiting for a message that had not been received.
			if (udpSocket != null)
				udpSocket.Dispose();	// ends a Receive the receiver thread is blocked in
			receiverThread.Join();		// waits for the thread to join the main thread
			dispatcherThread.Join();
			if (tcpSocket != null)
			{
				tcpSocket.Shutdown();
				tcpSocket.Close();
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public virtual bool Send(BaseMessage msg)
		{
			// Sent requests are kept for FindRequest's CSeq matching until dispose. The lock keeps
			// the add from racing FindRequest on the dispatcher thread.
			if (msg.MessageType == MessageTypes.REQUEST)
			{
				lock (receiveMutex)
				{
					requestList.Add((RTSPRequest)msg);
				}
			}
			
			string message = msg.ToString();

			// Messages go out as ASCII bytes.
			byte[] buffer = asciiEncoder.GetBytes(message);
			
			if ( isTcpConnection )
			{
				connectionManager.Send( connectionInfo, buffer );
			}
			else
			{
				udpSocket.Send(buffer, remoteEndpoint);
			}
			
			return true;
		}
		/// <summary>
		/// Gets the number of tracks for this session
		/// </summary>
		/// <returns>Returns the track count as a uint value.</returns>
		public virtual uint GetTrackCount()
		{
			return (uint)trackList.Count;
		}
		/// <summary>
		/// Retrieves a TrackInfo object at the 0-based index.
		/// </summary>
		/// <param name="index">The 0-based index of the track info to retrieve.  Must be less than the value returned by GetTrackCount().</param>
		public virtual TrackInfo GetTrackInfo(uint index)
		{
			// An index at or past GetTrackCount() throws from the list indexer.
			return trackList[(int)index];
		}
		/// <summary>
		/// Searches through the list of RTSPRequests that were sent and compares the sequence number with the given response parameter until if finds a match
		/// </summary>
		/// <param name="msg">The RTSPResponse to be matched agains the list of RTSPRequests that are stored within the RTSPManager.</param>
		/// <returns>Returns the RTSPRequest object if a match is found, otherwise returns null</returns>
		public virtual RTSPRequest FindRequest(RTSPResponse msg)
		{
			// Linear search that returns the first request with the same CSeq. If the response has
			// no CSeq, it returns null and sets LastError.
			CSeq seq = msg.GetCSeq();
			if (seq == null)
			{
				LastError = "Response missing CSeq";
				return null;
			}

			lock (receiveMutex)
			{
				foreach (RTSPRequest request in requestList)
				{
					CSeq mcseq = request.GetCSeq();
					if (mcseq != null && mcseq.SequenceNumber == seq.SequenceNumber)
						return request;
				}
			}

			return null;
		}
		/// <summary>
		/// Same CSeq matching over the stored responses. A request without CSeq gives null, and
		/// LastError is not set.
		/// </summary>
		public virtual RTSPResponse FindResponse(RTSPRequest msg)
		{
			CSeq seq = msg.GetCSeq();
			if (seq == null)
				return null;
			lock (receiveMutex)
			{
				foreach (RTSPResponse response in responseList)
				{
					CSeq mcseq = response.GetCSeq();
					if (mcseq != null && mcseq.SequenceNumber == seq.SequenceNumber)
						return response;
				}
			}
			return null;
		}
		/***** Public Properties *****/

		/// <summary>
		/// User agent name string that is used for all RTSP messages.
		/// </summary>
		public virtual string UserAgentName
		{
			get
			{
				return userAgent_;
			}
			set
			{
				userAgent_ = value;
			}
		}
		/// <summary>
		/// Counts automatic authentication retries. Nothing shown resets it.
		/// </summary>
		public virtual int AuthenticationAttempts
		{
			get
			{
				return authenticationAttempts;
			}
		}
		public virtual int MaximumAuthenticationAttempts
		{
			get
			{
				return maxAuthenticationAttempts;
			}
			set
			{
				maxAuthenticationAttempts = value;
			}
		}
		public virtual bool AutomaticAuthentication
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return this.autoAuthenticate;
			}
			[param: MarshalAs(UnmanagedType.U1)]
			set
			{
				this.autoAuthenticate = value;
			}
		}
		public virtual bool CredentialsAvailable
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				return this.credentialsAvailable;
			}
		}
		public delegate void DisconnectedCallback();
		public RTSPManager.DisconnectedCallback OnDisconnect;

		private ConnectionState connState = ConnectionState.DISCONNECTED;
		public virtual ConnectionState ConnectionState
		{
			get
			{
				return connState;
			}
			set
			{
				connState = value;
			}
		}
		public virtual IPEndPoint RemoteEndpoint
		{
			get
			{
				return this.remoteEndpoint;
			}
			set
			{
				remoteEndpoint = value;
			}
		}
		public virtual int ConnectTimeout
		{
			get
			{
				return connectTimeout;
			}
			set
			{
				connectTimeout = value;
			}
		}
		public delegate void InterleaveDataCallback(InterleaveSlice slice);
		public InterleaveDataCallback OnInterleaveData;
		public delegate void RequestReceivedCallback(RTSPRequest request);
		public RequestReceivedCallback OnRequestReceived;
		public delegate void ResponseReceivedCallback(RTSPResponse response);
		public ResponseReceivedCallback OnResponseReceived;
		/***** Private Members *****/

		private IPEndPoint localEndpoint = null;
		private IPEndPoint remoteEndpoint = null;

		private ASCIIEncoding asciiEncoder = null;

		private UDPSocket udpSocket = null;
		private TCPSocket tcpSocket = null;
		private RTSPConnectionManager connectionManager = null;
		private int connectTimeout = 0;
		private bool isTcpConnection = false;
		private string remoteAddress_ = "";
		private int localPort_ = -1;
		private string localAddress_ = "";

		// Threading tings
		private Semaphore receiveSemaphore;
		private Mutex receiveMutex;
		private readonly DelegateManager delManager = new DelegateManager();

		// class data management
		private List<RTSPMessage> messageList;
		private List<RTSPRequest> requestList;
		private List<RTSPResponse> responseList;
		private List<TrackInfo> trackList;
		private Queue<byte[]> packetQueue = new Queue<byte[]>();

		// authentication info
		private string username;
		private string password;
		private bool credentialsAvailable = false;
		private bool autoAuthenticate = true;
		private int authenticationAttempts = 0;
		/// <summary>
		/// The 401 retry stops once authenticationAttempts reaches this value.
		/// </summary>
		private int maxAuthenticationAttempts = 2;
		private WwwAuth authenticationHeader = null;

		// keep track of CSeq sequence number
		private uint seqNum_ = 1u;

		// server info information
		private string userAgent_ = "RTSP Library C# v1.6";	// default user agent moniker for our library
		
		private URL remoteURL_ = null;
		private InterleaveBuffer interleave = null;

		// threading members
		private bool isRunning = false;
		private Thread receiverThread = null;
		private Thread dispatcherThread = null;

		/// <summary>
		/// Local Connection Information
		/// </summary>
		private ConnectionInfo connectionInfo = null;
		private string lastError = null;
		public virtual string LastError
		{
			get
			{
				return lastError;
			}
			set
			{
				lastError = value;
			}
		}

		private SessionInformation SessionInfo;

		/// <summary>
		/// With disposing true, delManager is disposed even if DisposeManaged throws. The false
		/// path goes through DisposeUnmanaged, which calls the public Dispose and so Dispose(true).
		/// </summary>
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// Called by user to clean up resources.

			if (disposing)
			{
				try
				{
					DisposeManaged();
				}
				finally
				{
					delManager.Dispose();
				}
			}
			else
			{
				// Called by finalizer
				DisposeUnmanaged();
			}
		}

		/// <summary>
		/// Stop runs first so both threads are joined before the semaphore and mutex they use are
		/// disposed.
		/// </summary>
		private void DisposeManaged()
		{
			// Dispose managed resources here.
			if (isRunning)
				Stop();

			if (receiveSemaphore != null)
				receiveSemaphore.Dispose();
			if (receiveMutex != null)
				receiveMutex.Dispose();
			IDisposable encoder = asciiEncoder as IDisposable;
			if (encoder != null)
				encoder.Dispose();

			requestList.Clear();
			responseList.Clear();

			if (udpSocket != null)
			{
				udpSocket.Dispose();
			}

			if (tcpSocket != null)
			{
				tcpSocket.Dispose();
			}
		}

		private void DisposeUnmanaged()
		{
			((IDisposable)this).Dispose();
		}

		#region IDisposable Members

		/// <summary>
		/// Releases all resources used by this instance
		/// </summary>
		public void Dispose()
		{
			Dispose(true);

			GC.SuppressFinalize(this);
		}

		#endregion
	}
	#endregion
}
