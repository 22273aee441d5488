/*
 * Sample entry for AVC visual data. Parse runs the base visual sample entry parsing, then runs a
 * debug-data check labelled with this class name, and returns the base result unchanged.
 */
namespace GarriTor.MP4Toolkit
{
	/// <summary>
	/// Container box for H264 specific data.
	/// </summary>
	internal class AVC1VisualSampleEntry : VisualSampleEntry
	{
		/// <summary>
		/// AVC1VisualSampleEntry constructor
		/// </summary>
		public AVC1VisualSampleEntry(Box box) 
			: base(box)
		{ }

		/// <summary>
		/// AVC1VisualSampleEntry constructor
		/// </summary>
		public AVC1VisualSampleEntry(BoxType boxtype) 
			: base(boxtype)
		{ }

		/// <summary>
		/// Parse container box and all child boxes.
		/// </summary>
		public override bool Parse()
		{
			bool ret = base.Parse();

			VerifyDebugData("AVC1VisualSampleEntry");
			
			return ret;
		}
	}
}
