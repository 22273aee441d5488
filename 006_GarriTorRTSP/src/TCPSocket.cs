using System;
using System.Net.Sockets;

namespace GarriTor.Network
{
	/// <summary>
	/// A connected TCP socket. Shutdown ends both directions, so a Receive blocked in another
	/// thread returns; Close releases the socket.
	/// </summary>
	public class TCPSocket : IDisposable
	{
		private Socket socket_;

		public TCPSocket(Socket socket)
		{
			socket_ = socket;
		}

		public Socket Socket
		{
			get { return socket_; }
		}

		public void Shutdown()
		{
			try
			{
				socket_.Shutdown(SocketShutdown.Both);
			}
			catch (SocketException)
			{
				// already disconnected
			}
			catch (ObjectDisposedException)
			{
			}
		}

		public void Close()
		{
			socket_.Close();
		}

		public void Dispose()
		{
			socket_.Dispose();
		}
	}
}
