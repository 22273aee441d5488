/*
 * Reads and writes an AMR decoder configuration payload with these fields in order: a 4-character
 * vendor, version, mode set, mode change period and frames per sample. The field defaults apply
 * when the box is built empty for writing. The read order in the constructor must match the write
 * order in WriteBox.
 */
namespace GarriTor.MP4Toolkit
{
	internal class AMRDecoderSpecificInfoBox : Box
	{
		public string Vendor = "scod";
		public byte DecoderVersion = 0;
		public ushort ModeSet = 0x81ff;
		public byte ModeChangePeriod = 0;
		public byte FramesPerSample = 1;

		public AMRDecoderSpecificInfoBox(Box box)
			: base(box)
		{
			uint vendor = reader.ReadUint();
			Vendor = Utility.CreateStringFromTypeValue(vendor);
			DecoderVersion = reader.ReadByte();
			ModeSet = reader.ReadUShort();
			ModeChangePeriod = reader.ReadByte();
			FramesPerSample = reader.ReadByte();
		}

		public AMRDecoderSpecificInfoBox()
			: base(BoxType.damr)
		{
		}

		public override MP4StreamWriter WriteBox(MP4StreamWriter hostWriter)
		{
			MP4StreamWriter writer = new MP4StreamWriter();

			// The vendor is written as exactly 4 bytes, which matches the single uint read in the
			// constructor.
			writer.WriteString(Vendor, 4);
			writer.WriteByte(DecoderVersion);
			writer.WriteUShort(ModeSet);
			writer.WriteByte(ModeChangePeriod);
			writer.WriteByte(FramesPerSample);

			writer.ReadFrom(hostWriter);

			return base.WriteBox(writer);
		}
	}
}
