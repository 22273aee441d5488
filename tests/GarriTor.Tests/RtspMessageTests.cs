/*
 * These tests drive the RTSP and SDP parsing code through round trips. Raw message text is parsed
 * into typed requests and responses with typed headers and an SDP body, then printed back and
 * compared with the input. A server-side test pushes bytes through RTSPSessionManager and
 * RTSPSession: it classifies each request as stateless or stateful, builds replies, and routes a
 * PLAY by its Session id to the session that answered its SETUP. An authorization test checks
 * Digest and Basic answers against hashes computed here with Md5.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using GarriTor.RTP;
using GarriTor.RTSP;
using GarriTor.SDP;
using Xunit;
using Authorization = GarriTor.RTSP.Authorization;
using Range = GarriTor.RTSP.Range;

namespace GarriTor.Tests
{
	public class RtspMessageTests
	{
		/// <summary>
		/// Every character of Body counts, because its Length serves as the Content-Length in
		/// several tests. It is all ASCII, so characters and bytes agree. It has a session-level
		/// control, a video track with rtpmap, recvonly and control, and an audio track with only
		/// control.
		/// </summary>
		const string Body = "v=0\r\no=- 1 1 IN IP4 127.0.0.1\r\ns=live\r\nt=0 0\r\na=control:rtsp://127.0.0.1:8554/live.sdp/\r\n" +
			"m=video 0 RTP/AVP 96\r\na=rtpmap:96 H264/90000\r\na=recvonly\r\na=control:trackID=1\r\n" +
			"m=audio 0 RTP/AVP 97\r\na=control:trackID=2\r\n";

		/// <summary>
		/// Passing the text as the assertion message makes a failed parse name the input that
		/// caused it.
		/// </summary>
		static RTSPMessage Parse(string text)
		{
			RTSPMessage m = new RTSPMessage();
			Assert.True(m.Parse(text), text);
			return m;
		}

		/// <summary>
		/// Body is parsed again on each call, so every caller gets its own SDPMessage.
		/// </summary>
		static SDPMessage Sdp()
		{
			SDPMessage sdp = new SDPMessage();
			Assert.True(sdp.Parse(Body));
			return sdp;
		}

		// Runs f in de-DE, where ',' is the decimal separator.
		internal static T InGerman<T>(Func<T> f)
		{
			// The culture is saved so the finally block restores it even when f throws. Otherwise
			// later tests on the same thread would run in de-DE.
			CultureInfo culture = CultureInfo.CurrentCulture;
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			try { return f(); }
			finally { CultureInfo.CurrentCulture = culture; }
		}

		// (a) a DESCRIBE reply with an SDP body and a SETUP request: typed headers, body, print-back.
		[Fact]
		public void DescribeReplyAndSetupRequestParseAndPrintBack()
		{
			// X-Extra has no typed header. The whole-text comparison of the reply further down
			// proves that such a header survives in place.
			string reply = "RTSP/1.0 200 OK\r\nCSeq: 2\r\nContent-Base: rtsp://127.0.0.1:8554/live.sdp/\r\n" +
				"Content-Type: application/sdp\r\nContent-Length: " + Body.Length + "\r\nX-Extra: kept\r\n\r\n" + Body;
			RTSPResponse resp = Parse(reply).Response;
			Assert.Equal(200, resp.ResponseLine.ResponseCode);
			Assert.Equal(2, resp.GetCSeq().SequenceNumber);
			URL baseUrl = ((ContentBase)resp.FindHeader(HeaderTypes.CONTENT_BASE)).Url;
			Assert.Equal(new object[] { "rtsp", "127.0.0.1", 8554, "/live.sdp/" }, new object[] { baseUrl.UriScheme, baseUrl.Address, baseUrl.Port, baseUrl.Path });
			Assert.Equal(Body.Length, ((ContentLength)resp.FindHeader(HeaderTypes.CONTENT_LENGTH)).Length);
			Assert.Equal("application/sdp", ((ContentType)resp.FindHeader(HeaderTypes.CONTENT_TYPE)).Content);
			Assert.Equal("rtsp://127.0.0.1:8554/live.sdp/", resp.Sdp.FindAttribute("control").KeyValue.Value);
			SDPMedia video = resp.Sdp.FindMedia("video");
			Assert.Equal("trackID=1", video.FindAttribute("control").KeyValue.Value);
			// An attribute with no value, like recvonly, yields an empty string rather than null.
			Assert.Equal("", video.FindAttribute("recvonly").KeyValue.Value);
			// The rtpmap value starts with the payload type and a space, "96 ". Substring(3) skips
			// those three characters.
			Assert.Equal("H264/90000", video.FindAttribute("rtpmap").KeyValue.Value.Substring(3));
			Assert.Equal("trackID=2", resp.Sdp.FindMedia("audio").FindAttribute("control").KeyValue.Value);
			Assert.Null(resp.Sdp.FindMedia("text"));
			Assert.Equal(reply, resp.ToString());

			// Lines ending in LF alone are accepted; the print-back uses CRLF.
			string setup = "SETUP rtsp://127.0.0.1:8554/live.sdp/trackID=1 RTSP/1.0\nCSeq: 3\n" +
				"Transport: RTP/AVP;unicast;client_port=5000-5001\nSession: 12345678;timeout=60\n" +
				"If-Modified-Since: Sat, 12 Dec 2026 10:00:00 GMT\nAuthorization: Basic YWxpY2U6c2VjcmV0\n\n";
			RTSPMessage msg = Parse(setup);
			Assert.Equal(MessageTypes.REQUEST, msg.MessageType);
			RTSPSetup req = Assert.IsType<RTSPSetup>(msg.Request);
			Assert.Equal(MethodTypes.SETUP, req.MethodType);
			Assert.Equal(3, req.GetCSeq().SequenceNumber);
			Session session = (Session)req.FindHeader(HeaderTypes.SESSION);
			// The id is read as an integer, and the timeout comes from the ";timeout=60"
			// parameter.
			Assert.Equal(12345678, session.SessionID_Int);
			Assert.Equal(60, session.TimeoutSeconds);
			Assert.Equal("5000-5001", ((Transport)req.FindHeader(HeaderTypes.TRANSPORT)).Client_port);
			Assert.Equal("/live.sdp/trackID=1", req.RequestLine.RequestURL.Path);
			// The expected text is the input with every LF turned into CRLF.
			Assert.Equal(setup.Replace("\n", "\r\n"), msg.ToString());

			// A key that ends the header with no value reads as empty.
			Transport transport = new Transport();
			Assert.True(transport.Parse("RTP/AVP;multicast;destination"));
			Assert.Equal("", transport.Destination);

			// A header whose URL does not parse fails, so the message drops it.
			Assert.False(new Location().Parse(""));
			// Both headers have empty values, so both are dropped. Only the status line and CSeq
			// print back.
			Assert.Equal("RTSP/1.0 200 OK\r\nCSeq: 2\r\n\r\n", Parse("RTSP/1.0 200 OK\r\nCSeq: 2\r\nContent-Base: \r\nContent-Location: \r\n\r\n").Response.ToString());
		}

		// A request body follows one blank line, so it still matches its Content-Length; ANNOUNCE and
		// PLAY are created by RTSPMessage, and a PLAY disposes cleanly.
		[Fact]
		public void RequestsWithBodyAndPlayPrintBack()
		{
			string announce = "ANNOUNCE rtsp://127.0.0.1/live.sdp RTSP/1.0\r\nCSeq: 4\r\nContent-Type: application/sdp\r\n" +
				"Content-Length: " + Body.Length + "\r\n\r\n" + Body;
			// The assertions check the copy, not the parsed message, so DeepCopy must carry the
			// request type, the headers and the body.
			RTSPMessage copy = Parse(announce).DeepCopy();
			Assert.IsType<RTSPAnnounce>(copy.Request);
			Assert.Equal(announce, copy.ToString());
			string text = copy.ToString();
			// Text length minus the index of the first CRLFCRLF, minus its 4 characters, leaves
			// exactly Body.Length. This shows no extra line was inserted before the body.
			Assert.Equal(Body.Length, text.Length - text.IndexOf("\r\n\r\n") - 4);

			// The timestamp reads and prints back unchanged in a culture with ',' decimals.
			string play = "PLAY rtsp://127.0.0.1/live.sdp?token=1 RTSP/1.0\r\nCSeq: 5\r\nRange: npt=0-\r\nTimestamp: 1234.567 0.25\r\n\r\n";
			// Parsing runs in de-DE, so "1234.567" must be read with '.' whatever the culture's
			// separator.
			RTSPPlay p = InGerman(() => Assert.IsType<RTSPPlay>(Parse(play).Request));
			Assert.Equal("0-", ((Range)p.FindHeader(HeaderTypes.RANGE)).Npt);
			// Printing also runs in de-DE. A culture-bound format would give "1234,567" and fail
			// the comparison.
			Assert.Equal(play, InGerman(p.ToString));
			p.Dispose();
			// Both a parsed and a constructed PLAY are disposed. The test only needs neither call
			// to throw.
			new RTSPPlay(new URL("rtsp://127.0.0.1/x")).Dispose();
		}

		// Headers built in code print with the defaults their callers rely on.
		[Fact]
		public void BuiltHeadersPrintWithDefaults()
		{
			// No CSeq is added, so none prints. A bare Accept prints application/sdp, and a
			// Transport with only Client_port set prints RTP/AVP;unicast first.
			RTSPDescribe d = new RTSPDescribe(new URL("rtsp://127.0.0.1/a"));
			d.AddBaseHeader(new Accept());
			Transport t = new Transport();
			t.Client_port = "5000-5001";
			d.AddBaseHeader(t);
			Range r = new Range();
			r.Npt = "10.5-";
			d.AddBaseHeader(r);
			Assert.Equal("DESCRIBE rtsp://127.0.0.1/a RTSP/1.0\r\nAccept: application/sdp\r\n" +
				"Transport: RTP/AVP;unicast;client_port=5000-5001\r\nRange: npt=10.5-\r\n\r\n", d.ToString());
		}

		// URL.Parse: every field; a relative control is a path with no address.
		[Theory]
		[InlineData("rtsp://127.0.0.1:8554/live.sdp?x=1", "rtsp", "127.0.0.1", 8554, "/live.sdp", "?x=1", "rtsp://127.0.0.1:8554/live.sdp?x=1")]
		[InlineData("rtsp://127.0.0.1", "rtsp", "127.0.0.1", -1, "/", "", "rtsp://127.0.0.1/")]
		[InlineData("trackID=1", "", "", -1, "trackID=1", "", "trackID=1")]
		public void UrlParseSetsEveryField(string text, string scheme, string address, int port, string path, string query, string printed)
		{
			// In the second row there is no port, so Port is -1, and the empty path becomes "/",
			// which ToString prints as a trailing slash. In the third row there is no scheme, so
			// scheme and address are empty and the whole text is the path.
			URL u = new URL(text);
			Assert.Equal(new object[] { scheme, address, port, path, query }, new object[] { u.UriScheme, u.Address, u.Port, u.Path, u.Query });
			Assert.Equal(printed, u.ToString());
		}

		/// <summary>
		/// This is the smallest MediaEndpoint the session manager can build from its Type.
		/// AddRemoteEndpoint hands out a new participant, and Remove always reports success.
		/// </summary>
		class Endpoint : MediaEndpoint
		{
			public Endpoint(string name, string uri) : base(name, uri) { }
			public override RTPParticipant AddRemoteEndpoint(IPEndPoint remoteEP) { return new RTPParticipant(); }
			public override bool Remove(RTPParticipant participant) { return true; }
		}

		/// <summary>
		/// The session manager and sessions take bytes, and ASCII keeps one byte per character.
		/// </summary>
		static byte[] Bytes(string s) { return Encoding.ASCII.GetBytes(s); }

		// (b) the server side through the session manager and its sessions.
		[Fact]
		public void ServerSessionsAnswerRequests()
		{
			RTSPSessionManager mgr = new RTSPSessionManager();
			List<RTSPRequest> seen = new List<RTSPRequest>();
			// The callback records every request the sessions pass on. The recorded list shows
			// both the order of requests and that a refused request never arrives.
			mgr.OnChildSessionRequestReceived = delegate (RTSPSession s, RTSPRequest r) { seen.Add(r); };
			// Both the stateless and the stateful session share this one connection.
			ConnectionInfo conn = new ConnectionInfo();
			conn.Id = "c1";

			RTSPRequest describe = mgr.Parse(Bytes("DESCRIBE rtsp://127.0.0.1/live.sdp RTSP/1.0\r\nCSeq: 1\r\nAccept: application/sdp\r\n\r\n")).Request;
			// A DESCRIBE with no Session header counts as stateless.
			Assert.Equal(SessionRequestType.STATELESS, mgr.QualifyRequestType(describe));
			RTSPSession stateless = mgr.CreateStatelessSession(describe, conn);
			stateless.AddRequest(describe);
			string text = stateless.CreateResponse(describe, 200, Sdp()).ToString();
			// A stateless reply carries no Session header, and the SDP text follows the blank line
			// unchanged.
			Assert.DoesNotContain("Session:", text);
			Assert.EndsWith("\r\n\r\n" + Body, text);
			RTSPResponse reply = Parse(text).Response;
			Assert.Equal(1, reply.GetCSeq().SequenceNumber);
			Assert.Equal(Body.Length, ((ContentLength)reply.FindHeader(HeaderTypes.CONTENT_LENGTH)).Length);
			// CreateResponse adds Server, Date and Last-Modified headers on its own.
			Assert.Equal("Garritor RTSP Server", ((Server)reply.FindHeader(HeaderTypes.SERVER)).Content);
			Assert.IsType<Date>(reply.FindHeader(HeaderTypes.DATE));
			Assert.IsType<LastModified>(reply.FindHeader(HeaderTypes.LAST_MODIFIED));
			Assert.Equal("trackID=1", reply.Sdp.FindMedia("video").FindAttribute("control").KeyValue.Value);

			RTSPRequest setup = mgr.Parse(Bytes("SETUP rtsp://127.0.0.1/live.sdp/trackID=1 RTSP/1.0\r\nCSeq: 2\r\nTransport: RTP/AVP/TCP;unicast;interleaved=0-1\r\n\r\n")).Request;
			Assert.Equal(SessionRequestType.STATEFULL, mgr.QualifyRequestType(setup));
			// A SETUP is stateful, but FindSession finds nothing until AddSession registers the
			// session.
			Assert.Null(mgr.FindSession(setup));
			RTSPSession session = mgr.CreateStatefulSession(setup, conn);
			mgr.AddSession(session, conn);
			session.AddRequest(setup);
			RTSPResponse setupReply = Parse(session.CreateResponse(setup, 200, null).ToString()).Response;
			// The Session header of the reply carries the id of the session that created it.
			Assert.Equal(session.SessionID, ((Session)setupReply.FindHeader(HeaderTypes.SESSION)).SessionID_Int);
			Assert.Equal(2, setupReply.GetCSeq().SequenceNumber);

			string play = "PLAY rtsp://127.0.0.1/live.sdp RTSP/1.0\r\nCSeq: 3\r\nSession: " + session.SessionID + "\r\n\r\n";
			RTSPRequest playReq = mgr.Parse(Bytes(play)).Request;
			Assert.Equal(SessionRequestType.STATEFULL, mgr.QualifyRequestType(playReq));
			Assert.Same(session, mgr.FindSession(playReq));
			// AddMessage parses the raw bytes itself. Together with the two AddRequest calls, each
			// reaches the callback once, which gives the three names checked next.
			session.AddMessage(Bytes(play));
			Assert.Equal(new[] { "DESCRIBE", "SETUP", "PLAY" }, seen.ConvertAll(r => r.RequestLine.MethodName));
			Assert.Contains("Session: " + session.SessionID + "\r\n", session.CreateResponse(playReq, 200, null).ToString());

			// A Session id other than the session's is refused before the callback runs.
			string other = play.Replace("Session: " + session.SessionID, "Session: " + (session.SessionID ^ 1));
			Assert.Throws<SessionIdentificationMismatchException>(() => session.AddMessage(Bytes(other)));
			// The count stays at 3 because the mismatched PLAY never reached the callback.
			Assert.Equal(3, seen.Count);

			// A request with a lower-case method and no CSeq makes Parse throw rather than return
			// a message.
			Assert.Throws<MessageParserException>(() => mgr.Parse(Bytes("play rtsp://127.0.0.1/live.sdp RTSP/1.0\r\n\r\n")));
			// This response's 7-character body "not sdp" matches its Content-Length, yet
			// AddMessage still throws MessageParserException.
			Assert.Throws<MessageParserException>(() => session.AddMessage(Bytes("RTSP/1.0 200 OK\r\nCSeq: 9\r\nContent-Length: 7\r\n\r\nnot sdp")));

			MediaEndpoint ep = mgr.CreateMediaEndpoint("live", "rtsp://127.0.0.1/live.sdp", typeof(Endpoint), false);
			Assert.IsType<Endpoint>(ep);
			// A second call for the same name and URI returns the first instance instead of
			// building another.
			Assert.Same(ep, mgr.CreateMediaEndpoint("live", "rtsp://127.0.0.1/live.sdp", typeof(Endpoint), true));
			RTPParticipant part = ep.AddRemoteEndpoint(new IPEndPoint(IPAddress.Loopback, 5000));
			// Activating the participant returned by the stub sets its Active flag.
			ep.ActivateParticipant(part);
			Assert.True(part.Active);
		}

		/// <summary>
		/// Returns the lower-case hex MD5 of the ASCII bytes, the form Digest authentication
		/// compares.
		/// </summary>
		internal static string Md5(string s)
		{
			return Convert.ToHexString(MD5.HashData(Encoding.ASCII.GetBytes(s))).ToLowerInvariant();
		}

		// (c) challenges parsed and printed; Authorization answers them for a request line.
		[Fact]
		public void AuthorizationAnswersDigestAndBasicChallenges()
		{
			string challenge = "WWW-Authenticate: Digest realm=\"GarriTor\", nonce=\"5f3a9c\"\r\n";
			RTSPResponse r401 = Parse("RTSP/1.0 401 Unauthorized\r\nCSeq: 2\r\n" + challenge + "\r\n").Response;
			WwwAuth digest = (WwwAuth)r401.FindHeader(HeaderTypes.WWWAUTH);
			Assert.Equal(AuthenticationTypes.DIGEST, digest.AuthenticationType);
			// The challenge prints back exactly, including the header name and the CRLF.
			Assert.Equal(challenge, digest.ToString());

			RTSPDescribe describe = new RTSPDescribe(new URL("rtsp://127.0.0.1:8554/live.sdp"));
			Authorization auth = new Authorization(digest, describe.RequestLine, "user", "pass");
			// The expected response is MD5(HA1:nonce:HA2), where HA1 is MD5(user:realm:pass) and
			// HA2 is MD5(method:uri). The uri is the full request URL.
			string expected = Md5(Md5("user:GarriTor:pass") + ":5f3a9c:" + Md5("DESCRIBE:rtsp://127.0.0.1:8554/live.sdp"));
			string line = "Authorization: Digest username=\"user\", realm=\"GarriTor\", nonce=\"5f3a9c\", " +
				"uri=\"rtsp://127.0.0.1:8554/live.sdp\", response=\"" + expected + "\"\r\n";
			Assert.Equal(line, auth.ToString());
			describe.AddBaseHeader(auth);
			// The answer is added to the request, and the whole request is printed and parsed
			// again. The header must come back with the same response and the same printed line.
			Authorization parsed = (Authorization)Parse(describe.ToString()).Request.FindHeader(HeaderTypes.AUTHORIZATION);
			Assert.Equal(expected, parsed.Response);
			Assert.Equal(line, parsed.ToString());
			Assert.Equal("rtsp://127.0.0.1:8554/live.sdp", parsed.URI);

			WwwAuth basic = (WwwAuth)Parse("RTSP/1.0 401 Unauthorized\r\nCSeq: 3\r\nWWW-Authenticate: Basic realm=\"GarriTor\"\r\n\r\n")
				.Response.FindHeader(HeaderTypes.WWWAUTH);
			Assert.Equal(AuthenticationTypes.BASIC, basic.AuthenticationType);
			WwwAuth again = new WwwAuth();
			// The header name is cut off because WwwAuth.Parse takes only the value after it.
			Assert.True(again.Parse(basic.ToString().Substring("WWW-Authenticate: ".Length)));
			Assert.Equal("GarriTor", again.Realm);
			// The Basic answer is the Base64 form of "user:pass".
			Assert.Equal("Authorization: Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes("user:pass")) + "\r\n",
				new Authorization(again, describe.RequestLine, "user", "pass").ToString());

			// ToMD5 keeps each digest byte, also those above 127.
			Assert.Equal(MD5.HashData(Encoding.ASCII.GetBytes("user:pass")), Encoding.Latin1.GetBytes(ParserHelper.ToMD5("user:pass")));
		}
	}
}
