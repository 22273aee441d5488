namespace GarriTor
{
	/// <summary>
	/// One access unit or frame of a track. startTime is its time in seconds, endTime its duration in seconds.
	/// </summary>
	public class MediaPackage
	{
		public enum PackageTypes
		{
			MediaPackage_Data,
			MediaPackage_Begin
		}

		private int dataLength = -1;

		public byte[] Buffer;
		public double startTime;
		public double endTime;
		public PackageTypes PackageType;

		/// <summary>
		/// The count of bytes of Buffer that hold data; the whole buffer unless set.
		/// </summary>
		public int DataLength
		{
			get { return dataLength >= 0 || Buffer == null ? System.Math.Max(dataLength, 0) : Buffer.Length; }
			set { dataLength = value; }
		}
	}
}
