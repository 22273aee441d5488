/*
 * Keeps everything after the full-box header as raw bytes, read between debug-data markers, and
 * writes it back unchanged.
 */
namespace GarriTor.MP4Toolkit
{
	/// <summary>
	/// Meta data box.
	/// </summary>
	internal class MetaBox : FullBox
	{
		public byte[] Data;

		public MetaBox(Box box)
			: base(box)
		{
			ReadDebugData();
			Data = reader.ReadBuffer(RemainingBytes());
			VerifyDebugData();
		}

		public override MP4StreamWriter WriteBox(MP4StreamWriter hostWriter)
		{
			MP4StreamWriter writer = new MP4StreamWriter();

			if (Data != null)
			{
				writer.WriteBuffer(Data);
			}

			writer.ReadFrom(hostWriter);

			return base.WriteBox(writer);
		}
	}
}
