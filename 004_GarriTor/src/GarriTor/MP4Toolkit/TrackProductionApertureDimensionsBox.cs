/*
 * After the full-box header, reads the width and then the height as two unsigned 32-bit values.
 */
namespace GarriTor.MP4Toolkit
{
	internal class TrackProductionApertureDimensionsBox : FullBox
	{
		/// <summary>
		/// Width of aperture
		/// </summary>
		public uint Width;
		public uint Height;
		
		public TrackProductionApertureDimensionsBox(Box box)
			: base(box)
		{
			Width = reader.ReadUint();
			Height = reader.ReadUint();
		}
	}
}
