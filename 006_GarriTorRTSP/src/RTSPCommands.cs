/*
 * Request classes for the RTSP methods DESCRIBE, OPTIONS, PLAY, RECORD, TEARDOWN, SETUP and PAUSE.
 * Each sets its MethodType; the URL constructor also builds the request line with the shared
 * protocol version and the method name, while the parameterless one leaves RequestLine unset for a
 * later Parse to fill. PLAY alone also owns a DelegateManager, which it disposes along with
 * itself.
 */
using System;
using System.Net.Sockets;

using GarriTor.SDP;
using GarriTor.RTP;

namespace GarriTor.RTSP
{
	public class RTSPDescribe : RTSPRequest
	{
		/// <summary>
		/// Ready to send: the base ToString prints RequestLine, which this constructor fills.
		/// </summary>
		public RTSPDescribe(URL url)
		{
			MethodType = MethodTypes.DESCRIBE;

			RequestLine = new RequestHeader();

			RequestLine.RequestURL = url;
		
			RequestLine.Version = Constants.RTSPVersion;
			RequestLine.MethodName = "DESCRIBE";
		}

		/// <summary>
		/// Leaves RequestLine null, so call Parse before ToString, which dereferences it.
		/// </summary>
		public RTSPDescribe()
		{
			MethodType = MethodTypes.DESCRIBE;
		}
	}


	public class RTSPOptions : RTSPRequest
	{
		public RTSPOptions(URL url)
		{
			MethodType = MethodTypes.OPTIONS;

			RequestLine = new RequestHeader();

			RequestLine.RequestURL = url;
		
			RequestLine.Version = Constants.RTSPVersion;
			RequestLine.MethodName = "OPTIONS";
		}

		public RTSPOptions()
		{
			MethodType = MethodTypes.OPTIONS;
		}
	}


	public class RTSPPlay : RTSPRequest
	{
		/// <summary>
		/// Created by both constructors and released in Dispose, so it is never null when disposed.
		/// </summary>
		private readonly DelegateManager delManager;

		public RTSPPlay(URL url)
		{
			MethodType = MethodTypes.PLAY;

			RequestLine = new RequestHeader();

			RequestLine.RequestURL = url;
		
			RequestLine.Version = Constants.RTSPVersion;
			RequestLine.MethodName = "PLAY";

			delManager = new DelegateManager();
		}

		public RTSPPlay()
		{
			MethodType = MethodTypes.PLAY;

			delManager = new DelegateManager();
		}

		#region Destructors

		/// <summary>
		/// Managed disposal runs the base first, and the nested finally still disposes delManager
		/// if the base throws; the finalizer path only calls the base.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
				}
				finally
				{
					try
					{
						base.Dispose(disposing);
					}
					finally
					{
						delManager.Dispose();
					}
				}
			}
			else
				base.Dispose(disposing);
		}

		#endregion
	}


	public class RTSPRecord : RTSPRequest
	{
		public RTSPRecord(URL url)
		{
			MethodType = MethodTypes.RECORD;

			RequestLine = new RequestHeader();

			RequestLine.RequestURL = url;
		
			RequestLine.Version = Constants.RTSPVersion;
			RequestLine.MethodName = "RECORD";
		}

		public RTSPRecord()
		{
			MethodType = MethodTypes.RECORD;
		}
	}

	public class RTSPTeardown : RTSPRequest
	{
		public RTSPTeardown(URL url)
		{
			MethodType = MethodTypes.TEARDOWN;

			RequestLine = new RequestHeader();

			RequestLine.RequestURL = url;
		
			RequestLine.Version = Constants.RTSPVersion;
			RequestLine.MethodName = "TEARDOWN";
		}

		public RTSPTeardown()
		{
			MethodType = MethodTypes.TEARDOWN;
		}
	}

	public class RTSPSetup : RTSPRequest
	{
		public RTSPSetup(URL url)
		{
			MethodType = MethodTypes.SETUP;

			RequestLine = new RequestHeader();

			RequestLine.RequestURL = url;
		
			RequestLine.Version = Constants.RTSPVersion;
			RequestLine.MethodName = "SETUP";
		}

		public RTSPSetup()
		{
			MethodType = MethodTypes.SETUP;
		}
	}

	public class RTSPPause : RTSPRequest
	{
		public RTSPPause(URL url)
		{
			MethodType = MethodTypes.PAUSE;

			RequestLine = new RequestHeader();

			RequestLine.RequestURL = url;
		
			RequestLine.Version = Constants.RTSPVersion;
			RequestLine.MethodName = "PAUSE";
		}

		public RTSPPause()
		{
			MethodType = MethodTypes.PAUSE;
		}
	}
}
