namespace GarriTor.Writer
{
	public class FLVHeader
	{
		public string signature = StringTable.DecodeString(603829875);

		public bool hasAudio;

		public bool hasVideo;

		public byte Version = 1;

		public int DataOffset = 9;

		public int PreviousTag;

		public byte[] CompileBuffer()
		{
			byte[] array = new byte[13];
			uint offset = 0u;
			byte val = 0;
			if (hasAudio)
			{
				val |= 4;
			}
			if (hasVideo)
			{
				val |= 1;
			}
			ByteWriter.WriteChars(array, ref offset, signature);
			ByteWriter.WriteByte(array, ref offset, Version);
			ByteWriter.WriteByte(array, ref offset, val);
			ByteWriter.WriteInt32(array, ref offset, DataOffset);
			ByteWriter.WriteInt32(array, ref offset, PreviousTag);
			return array;
		}
	}
}
