/*
 * Parameterless exceptions that RTSPSession throws on a mismatched Session ID and on text that
 * will not parse.
 */
using System;

namespace GarriTor.RTSP
{
	public class SessionIdentificationMismatchException : System.Exception
	{
		public SessionIdentificationMismatchException() { }
	}

	public class MessageParserException : System.Exception
	{
		public MessageParserException() { }
	}
}
