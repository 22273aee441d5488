/*
 * One received piece of interleaved stream data: the raw bytes, the channel byte it came on and
 * its content type, stamped with the local arrival time when built.
 */
using System;
namespace GarriTor.RTSP
{
	public class InterleaveSlice
	{
		private byte[] slice_;
		private byte channel_;
		private InterleaveContentType sliceType_;
		private DateTime arrivalTime_;

		public InterleaveSlice(byte[] SliceBuffer, byte Channel, InterleaveContentType SliceType)
		{
			// Keeps the caller's array reference, so later changes to that array show through
			// Buffer.
			slice_ = SliceBuffer;
			channel_ = Channel;
			sliceType_ = SliceType;
			arrivalTime_ = DateTime.Now;
		}

		public byte[] Buffer
		{
			get { return slice_; }
			set { slice_ = value; }
		}

		public byte Channel
		{
			get { return channel_; }
			set { channel_ = value; }
		}

		public InterleaveContentType SliceType
		{
			get { return sliceType_; }
			set { sliceType_ = value; }
		}

		/// <summary>
		/// Time of arrival
		/// </summary>
		public DateTime ArrivalTime
		{
			get { return arrivalTime_; }
			set { arrivalTime_ = value; }
		}
	}
}
