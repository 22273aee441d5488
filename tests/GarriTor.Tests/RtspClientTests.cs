/*
 * Drives RTSPManager against two loopback peers. The TCP peer uses the library's own server-side
 * classes: it demands Digest authentication, checks the session on PLAY, then sends interleaved
 * data frames. The UDP peer answers one OPTIONS. The manager's callbacks fill BlockingCollections,
 * and the tests take from them with a 5 s limit, so a missing reply fails the test instead of
 * hanging it. The TCP peer also returns a log of what it checked, compared once the client has
 * closed the connection.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using GarriTor.RTSP;
using GarriTor.SDP;
using Xunit;
using Authorization = GarriTor.RTSP.Authorization;
using Range = GarriTor.RTSP.Range;

namespace GarriTor.Tests
{
	public class RtspClientTests
	{
		/// <summary>
		/// Audio comes first here but carries trackID=2. The test expects GetTrackInfo(0) to be
		/// trackID=1 and GetTrackInfo(1) to be trackID=2.
		/// </summary>
		const string Sdp = "v=0\r\no=- 1 1 IN IP4 127.0.0.1\r\ns=t\r\nt=0 0\r\na=control:*\r\n" +
			"m=audio 0 RTP/AVP 97\r\na=rtpmap:97 MPEG4-GENERIC/44100/2\r\na=control:trackID=2\r\n" +
			"m=video 0 RTP/AVP 96\r\na=rtpmap:96 H264/90000\r\na=control:trackID=1\r\n";

		static RTSPResponse Next(BlockingCollection<RTSPResponse> responses)
		{
			RTSPResponse r;
			// Waits up to 5 s; on timeout the test fails with no response.
			Assert.True(responses.TryTake(out r, 5000), "no response");
			return r;
		}

		// The peer: splits the stream with InterleaveBuffer and answers through the server-side
		// session classes until the client closes the connection. Returns the log of what it checked.
		static List<string> Serve(TcpListener listener, string baseUrl)
		{
			var log = new List<string>();
			using Socket s = listener.AcceptSocket();
			s.ReceiveTimeout = 5000;
			var sessions = new RTSPSessionManager();
			var conn = new ConnectionInfo();
			var input = new InterleaveBuffer(4096, 4096);
			var rx = new byte[4096];
			while (true)
			{
				InterleaveSlice slice;
				// Receives more data until InterleaveBuffer yields a complete slice. A Receive of
				// 0 bytes means the client closed the connection, which ends the peer. No data
				// within ReceiveTimeout throws.
				while (!input.ParseData() || (slice = input.GetSlice()) == null)
				{
					int n = s.Receive(rx);
					if (n == 0) return log;
					input.AddBuffer(rx, n);
				}
				RTSPRequest req = sessions.Parse(slice.Buffer).Request;
				// Splitting the raw text on the header name gives one more piece than the number
				// of Authorization headers.
				int authHeaders = Encoding.ASCII.GetString(slice.Buffer).Split("Authorization:").Length - 1;
				RTSPSession session;
				// A request of the stateless type gets a throwaway session; any other reuses the
				// session its request names, or registers a new one.
				if (sessions.QualifyRequestType(req) == SessionRequestType.STATELESS)
					session = sessions.CreateStatelessSession(req, conn);
				else if ((session = sessions.FindSession(req)) == null)
				{
					session = sessions.CreateStatefulSession(req, conn);
					sessions.AddSession(session, conn);
				}
				session.AddRequest(req);	// throws on a Session id mismatch

				int code = 200;
				SDPMessage sdp = null;
				var auth = (Authorization)req.FindHeader(HeaderTypes.AUTHORIZATION);
				if (req.MethodType == MethodTypes.DESCRIBE)
				{
					// The Digest check without qop is MD5(HA1:nonce:HA2), with HA1 =
					// MD5(user:realm:password) and HA2 = MD5(method:uri). The URI is whatever the
					// client put in its header, so the log records it.
					bool valid = auth != null && auth.Response == RtspMessageTests.Md5(RtspMessageTests.Md5("user:test:pass") + ":n0nce:" + RtspMessageTests.Md5("DESCRIBE:" + auth.URI));
					log.Add("describe " + authHeaders + " " + valid + (auth == null ? "" : " " + auth.URI));
					if (valid)
					{
						sdp = new SDPMessage();
						sdp.Parse(Sdp);
					}
					else
						code = 401;
				}
				else if (req.MethodType == MethodTypes.PLAY)
				{
					log.Add("play session " + (session.SessionID == ((Session)req.FindHeader(HeaderTypes.SESSION)).SessionID_Int));
				}
				RTSPResponse resp = session.CreateResponse(req, code, sdp);
				// The realm and nonce here must match those hashed in the DESCRIBE check above.
				if (code == 401)
				{
					var challenge = new WwwAuth();
					challenge.AuthenticationType = AuthenticationTypes.DIGEST;
					challenge.Realm = "test";
					challenge.Nonce = "n0nce";
					resp.AddBaseHeader(challenge);
				}
				// Content-Base is baseUrl with a trailing slash, so the track controls resolve to
				// .../media/trackID=N.
				if (sdp != null)
				{
					var cb = new ContentBase();
					cb.Url = new URL(baseUrl);
					resp.AddBaseHeader(cb);
				}
				s.Send(Encoding.ASCII.GetBytes(resp.ToString()));
				if (req.MethodType == MethodTypes.PLAY)	// an empty frame, one of 4 bytes, one of text
				{
					// Three frames on channel 0: one of length 0, one of length 4 holding 80 60 00
					// 01, and one of length 28. The next Send supplies its 28 bytes, text that
					// reads like a response: 17 + 9 + 2 bytes.
					s.Send(new byte[] { (byte)'$', 0, 0, 0, (byte)'$', 0, 0, 4, 0x80, 0x60, 0, 1, (byte)'$', 0, 0, 28 });
					s.Send(Encoding.ASCII.GetBytes("RTSP/1.0 200 OK\r\nCSeq: 1\r\n\r\n"));
				}
			}
		}

		[Fact]
		public void PlaysFromLoopbackPeerAfterDigestRetriesWithInterleavedData()
		{
			// Port 0 lets the system pick a free port, read back below.
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			string baseUrl = "rtsp://127.0.0.1:" + port + "/media/";
			Task<List<string>> peer = Task.Run(() => Serve(listener, baseUrl));

			var responses = new BlockingCollection<RTSPResponse>();
			var data = new BlockingCollection<InterleaveSlice>();
			var mgr = new RTSPManager();	// no using: a Stop that hangs must fail the test, not block it
			mgr.OnResponseReceived = r => responses.Add(r);
			mgr.OnInterleaveData = sl => data.Add(sl);
			Assert.True(mgr.Init("127.0.0.1", 0, "rtsp://127.0.0.1:" + port + "/media"), mgr.LastError);
			// A wrong password first, so DESCRIBE is refused.
			mgr.SetCredentials("user", "wrong");
			mgr.Start();

			mgr.SendOptions();
			Assert.Equal(200, Next(responses).ResponseLine.ResponseCode);
			mgr.SendDescribe();
			for (int i = 0; i < 3; i++)	// the first answer, then the two automatic retries'
				Assert.Equal(401, Next(responses).ResponseLine.ResponseCode);
			// Two automatic retries were made with the wrong password before the manager gave up.
			Assert.Equal(2, mgr.AuthenticationAttempts);
			mgr.SetCredentials("user", "pass");
			mgr.SendDescribe();
			Assert.Equal(200, Next(responses).ResponseLine.ResponseCode);

			Assert.Equal(2u, mgr.GetTrackCount());
			// The track URLs are resolved against the Content-Base sent with the SDP.
			Assert.Equal(baseUrl + "trackID=1", mgr.GetTrackInfo(0).trackURL.ToString());
			Assert.Equal(baseUrl + "trackID=2", mgr.GetTrackInfo(1).trackURL.ToString());
			Assert.Equal("97 MPEG4-GENERIC/44100/2", mgr.GetTrackInfo(1).mediaAttribute.FindAttribute("rtpmap").KeyValue.Value);

			mgr.Send(mgr.CreateInterleaveSetup(mgr.GetTrackInfo(0), 0));
			Assert.Equal(200, Next(responses).ResponseLine.ResponseCode);
			// The Npt value must be 10.5- with a decimal point even though the call runs inside
			// InGerman.
			RTSPPlay play = RtspMessageTests.InGerman(() => mgr.CreatePlay(10.5, 0));
			Assert.Equal("10.5-", ((Range)play.FindHeader(HeaderTypes.RANGE)).Npt);
			mgr.Send(play);
			Assert.Equal(200, Next(responses).ResponseLine.ResponseCode);

			InterleaveSlice first, second;
			Assert.True(data.TryTake(out first, 5000));
			Assert.True(data.TryTake(out second, 5000));
			// The empty frame is delivered as an empty slice, not skipped.
			Assert.Empty(first.Buffer);
			Assert.Equal(new byte[] { 0x80, 0x60, 0, 1 }, second.Buffer);

			RTSPTeardown teardown = mgr.CreateTeardown();	// the next reply is its own: data frames are no replies
			mgr.Send(teardown);
			// The matching CSeq shows the 28-byte data frame holding response text was not taken
			// as a reply.
			Assert.Equal(teardown.GetCSeq().SequenceNumber, Next(responses).GetCSeq().SequenceNumber);
			// Stop runs on a task so a hang fails after 5 s instead of blocking the test.
			Assert.True(Task.Run(mgr.Stop).Wait(5000), "Stop did not return");
			mgr.Dispose();
			Assert.True(peer.Wait(5000));
			string url = " rtsp://127.0.0.1:" + port + "/media";	// each retry carries one Authorization
			// The peer's log: the first DESCRIBE without Authorization, the two retries and the
			// final attempt with one header each, then a PLAY whose Session header matched.
			Assert.Equal(new[] { "describe 0 False", "describe 1 False" + url, "describe 1 False" + url, "describe 1 True" + url, "play session True" }, peer.Result);
			listener.Stop();
		}

		[Fact]
		public void UdpModeExchangesAndStops()
		{
			using var peer = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
			peer.Client.ReceiveTimeout = 5000;
			int port = ((IPEndPoint)peer.Client.LocalEndPoint).Port;
			var responses = new BlockingCollection<RTSPResponse>();
			var mgr = new RTSPManager();
			mgr.OnResponseReceived = r => responses.Add(r);
			// The rtspu scheme makes the manager talk UDP to the peer's port.
			Assert.True(mgr.Init("127.0.0.1", 0, "rtspu://127.0.0.1:" + port + "/media"));
			mgr.Start();
			mgr.SendOptions();

			IPEndPoint from = null;
			// from receives the client's endpoint so the reply can be sent back to it.
			RTSPRequest req = new RTSPSessionManager().Parse(peer.Receive(ref from)).Request;
			Assert.Equal(MethodTypes.OPTIONS, req.MethodType);
			byte[] reply = Encoding.ASCII.GetBytes(new RTSPSession().CreateResponse(req, 200, null).ToString());
			peer.Send(reply, reply.Length, from);
			Assert.Equal(200, Next(responses).ResponseLine.ResponseCode);

			Assert.True(Task.Run(mgr.Stop).Wait(5000), "Stop did not return");
			mgr.Dispose();
		}
	}
}
