namespace GarriTor
{
	public enum TrackCategories
	{
		Other,
		Audio,
		Video
	}

	public enum TrackTypes
	{
		Unknown,
		AAC,
		MP3,
		AMR,
		AMRWB,
		AMRWBP,
		H263,
		H264,
		MP4V
	}

	public enum TrackStatus
	{
		Prepared,
		End
	}

	/// <summary>
	/// Describes one track of a file or stream: its number, kind and the parameters of its audio or video.
	/// </summary>
	public class TrackInfo
	{
		public uint TrackNumber;
		public TrackCategories TrackCategory;
		public TrackTypes TrackType;
		public AudioTrack Audio;
		public VideoTrack Video;
	}

	public class AudioTrack
	{
		public int Channels;
		public int SampleFrequency;
		public int BitsPerSample;
		public int Bitrate;
		public double Duration;
		public byte[] DecoderData;
	}

	public class VideoTrack
	{
		public int Width;
		public int Height;
		public double Framerate;
		public int Bitrate;
		public double Duration;
		public byte[] DecoderData;
	}
}
