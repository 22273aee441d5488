using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using GarriTor.Network;

namespace GarriTor.RTSP
{
	/// <summary>
	/// Client side of an RTSP TCP connection. Connect binds to Endpoint, connects and raises
	/// OnConnect before it returns; a background thread then hands every received chunk to
	/// OnPacketReceived as an array of exactly the received length, and raises OnDisconnect once
	/// the peer closes the connection or the socket is shut down.
	/// </summary>
	public class RTSPConnectionManager
	{
		public delegate void ConnectedDelegate(RTSPConnectionManager sender, ConnectionInfo info);
		public delegate void DisconnectedDelegate(RTSPConnectionManager sender, ConnectionInfo info);
		public delegate void IncomingPacketDelegate(RTSPConnectionManager sender, ConnectionInfo info, byte[] Buffer);

		public event ConnectedDelegate OnConnect;
		public event DisconnectedDelegate OnDisconnect;
		public event IncomingPacketDelegate OnPacketReceived;

		private int connectionTimeout_ = 0;
		private IPEndPoint endpoint_ = null;
		private TCPSocket socket_ = null;
		private ConnectionInfo info_ = null;
		private Thread receiveThread_ = null;

		/// <summary>
		/// Connect timeout in milliseconds; 0 or less waits as long as the system does.
		/// </summary>
		public int ConnectionTimeout
		{
			get { return connectionTimeout_; }
			set { connectionTimeout_ = value; }
		}

		/// <summary>
		/// The local endpoint the connection is bound to.
		/// </summary>
		public IPEndPoint Endpoint
		{
			get { return endpoint_; }
			set { endpoint_ = value; }
		}

		/// <summary>
		/// The connected socket, null before Connect.
		/// </summary>
		public TCPSocket Socket
		{
			get { return socket_; }
		}

		/// <summary>
		/// Connects to remoteEndpoint and raises OnConnect. With receive true, a background thread
		/// starts reading. Throws if the connection fails or the timeout passes.
		/// </summary>
		public void Connect(IPEndPoint remoteEndpoint, bool receive)
		{
			System.Net.Sockets.Socket socket = new System.Net.Sockets.Socket(remoteEndpoint.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
			try
			{
				if (endpoint_ != null)
					socket.Bind(endpoint_);
				if (connectionTimeout_ > 0)
				{
					if (!socket.ConnectAsync(remoteEndpoint).Wait(connectionTimeout_))
						throw new TimeoutException("Connection to " + remoteEndpoint + " timed out.");
				}
				else
				{
					socket.Connect(remoteEndpoint);
				}
			}
			catch
			{
				socket.Dispose();
				throw;
			}

			socket_ = new TCPSocket(socket);
			info_ = new ConnectionInfo();
			info_.LocalEndpoint = socket.LocalEndPoint;
			info_.RemoteEndpoint = socket.RemoteEndPoint;

			if (OnConnect != null)
				OnConnect(this, info_);

			if (receive)
			{
				receiveThread_ = new Thread(ReceiveRun);
				receiveThread_.Name = "RTSP Connection Receive Thread";
				receiveThread_.IsBackground = true;
				receiveThread_.Start();
			}
		}

		public void Send(ConnectionInfo info, byte[] buffer)
		{
			socket_.Socket.Send(buffer);
		}

		private void ReceiveRun()
		{
			byte[] buffer = new byte[8192];
			while (true)
			{
				int received;
				try
				{
					received = socket_.Socket.Receive(buffer);
				}
				catch (SocketException)
				{
					received = 0;
				}
				catch (ObjectDisposedException)
				{
					received = 0;
				}

				if (received <= 0)
					break;

				byte[] packet = new byte[received];
				Array.Copy(buffer, packet, received);
				if (OnPacketReceived != null)
					OnPacketReceived(this, info_, packet);
			}

			if (OnDisconnect != null)
				OnDisconnect(this, info_);
		}
	}
}
