/*
 * Builds the 13-byte start of an FLV file with ByteWriter: the signature characters, version byte,
 * audio/video flag byte, big-endian data offset and a trailing previous-tag value, in that order.
 */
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
			byte[] buffer = new byte[13];
			uint offset = 0u;
			byte flags = 0;
			if (hasAudio)
			{
				// Audio sets bit 2 and video sets bit 0, so a file with both gets flag byte 5.
				flags |= 4;
			}
			if (hasVideo)
			{
				flags |= 1;
			}
			ByteWriter.WriteChars(buffer, ref offset, signature);
			ByteWriter.WriteByte(buffer, ref offset, Version);
			ByteWriter.WriteByte(buffer, ref offset, flags);
			ByteWriter.WriteInt32(buffer, ref offset, DataOffset);
			ByteWriter.WriteInt32(buffer, ref offset, PreviousTag);
			return buffer;
		}
	}
}
