/*
 * Keeps the free-space payload as raw bytes so that it can be written back unchanged.
 */
namespace GarriTor.MP4Toolkit
{
	/// <summary>
	/// Free space box.
	/// </summary>
	internal class FreeSpaceBox : Box
	{
		public byte[] Data;

		public FreeSpaceBox(Box box) 
			: base(box)
		{
			Data = reader.ReadBuffer(SizeWithoutHeader);
		}
		
		public override MP4StreamWriter WriteBox(MP4StreamWriter hostWriter)
		{
			MP4StreamWriter writer = new MP4StreamWriter();

			// If Data is null, the box is written with no payload bytes.
			if (Data != null)
			{
				writer.WriteBuffer(Data);
			}

			writer.ReadFrom(hostWriter);
			
			return base.WriteBox(writer);
		}
	}
}
