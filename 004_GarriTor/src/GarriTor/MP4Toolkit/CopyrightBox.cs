namespace GarriTor.MP4Toolkit
{
	/// <summary>
	/// Copyright box.
	/// </summary>
	internal class CopyrightBox : FullBox
	{
		/// <summary>
		/// ISO-639-2/T language code
		/// </summary>
		public ushort Language;
		
		/// <summary>
		/// Copyright notice
		/// </summary>
		public string Notice;

		/// <summary>
		/// Constructor
		/// </summary>
		public CopyrightBox(Box box) 
			: base(box)
		{
			Language = reader.ReadUShort();
			// The notice ends at its terminator: one zero byte in UTF-8, two in UTF-16, which
			// starts with the big-endian byte order mark.
			byte[] buf = reader.ReadBuffer(RemainingBytes());
			if (buf[0] == 0xFE && buf[1] == 0xFF)
			{
				// The two order-mark bytes are skipped. Splitting on '\0' keeps only the text
				// before the first terminator, or all of the text if there is no terminator.
				Notice = System.Text.Encoding.BigEndianUnicode.GetString(buf, 2, buf.Length - 2).Split('\0')[0];
			}
			else
			{
				Notice = System.Text.UTF8Encoding.UTF8.GetString(buf).Split('\0')[0];
			}
		}

		/// <summary>
		/// Writes the box to a byte stream.
		/// </summary>
		/// <param name="hostWriter"></param>
		public override MP4StreamWriter WriteBox(MP4StreamWriter hostWriter)
		{
			MP4StreamWriter writer = new MP4StreamWriter();
			
			writer.WriteUShort(Language);
			writer.WriteStringUTF8ZeroTerminated(Notice);

			writer.ReadFrom(hostWriter);

			return base.WriteBox(writer);
		}
	}
}
