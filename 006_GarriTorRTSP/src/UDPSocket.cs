using System;
using System.Net;
using System.Net.Sockets;

namespace GarriTor.Network
{
	/// <summary>
	/// A UDP socket bound to a local endpoint, sending to and receiving from any remote endpoint.
	/// </summary>
	public class UDPSocket : IDisposable
	{
		private Socket socket_;

		public UDPSocket(IPEndPoint localEndpoint)
		{
			socket_ = new Socket(localEndpoint.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
			socket_.Bind(localEndpoint);
		}

		/// <summary>
		/// Blocks until a datagram arrives and returns its length. Returns 0 once the socket has
		/// been disposed (which also ends a Receive blocked in another thread) or on a socket error.
		/// </summary>
		public int Receive(byte[] buffer)
		{
			try
			{
				return socket_.Receive(buffer);
			}
			catch (SocketException)
			{
				return 0;
			}
			catch (ObjectDisposedException)
			{
				return 0;
			}
		}

		public int Send(byte[] buffer, IPEndPoint remoteEndpoint)
		{
			return socket_.SendTo(buffer, remoteEndpoint);
		}

		public void Dispose()
		{
			socket_.Dispose();
		}
	}
}
