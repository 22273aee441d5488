/*
 * Per-connection bookkeeping record: creation time, last send and receive times, packet and byte
 * counters, both endpoints and an id, all exposed as plain get/set properties. Nothing here
 * updates the values; callers set them, and the setters store whatever they get with no checks or
 * locking.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace GarriTor.RTSP
{
	public class ConnectionInfo
	{
		private DateTime creationTime_;
		private DateTime lastReceivedMessage_;
		private DateTime lastSentMessage_;

		private int packetsReceived_;
		private int packetsSent_;
		private int bytesReveived_;
		private int bytesSent_;

		/// <summary>
		/// Both endpoints stay null until the owner assigns them.
		/// </summary>
		private System.Net.EndPoint remoteEndpoint_;
		private System.Net.EndPoint localEndpoint_;

		private string id_;

		public ConnectionInfo()
		{
			// Local time, not UTC, so compare it only with other DateTime.Now values.
			creationTime_ = DateTime.Now;

			// MinValue stands for no message sent or received yet.
			lastReceivedMessage_ = lastSentMessage_ = DateTime.MinValue;

			packetsReceived_ = packetsSent_ = bytesReveived_ = bytesSent_ = 0;
		}

		public DateTime CreationTime
		{
			get { return creationTime_; }

			set { creationTime_ = value; }
		}

		public DateTime LastReceivedMessage
		{
			get { return lastReceivedMessage_; }

			set { lastReceivedMessage_ = value; }
		}

		public DateTime LastSentMessage
		{
			get { return lastSentMessage_; }

			set { lastSentMessage_ = value; }
		}

		public int PacketsReceived
		{
			get { return packetsReceived_; }

			set { packetsReceived_ = value; }
		}

		public int PacketsSent
		{
			get { return packetsSent_; }

			set { packetsSent_ = value; }
		}

		public int BytesReceived
		{
			get { return bytesReveived_; }

			set { bytesReveived_ = value; }
		}

		public int BytesSent
		{
			get { return bytesSent_; }

			set { bytesSent_ = value; }
		}

		public EndPoint RemoteEndpoint
		{
			get { return remoteEndpoint_; }

			set { remoteEndpoint_ = value; }
		}

		public EndPoint LocalEndpoint
		{
			get { return localEndpoint_; }

			set { localEndpoint_ = value; }
		}

		public string Id
		{
			get { return id_; }

			set { id_ = value; }
		}
	}
}
