namespace GarriTor.MP4Toolkit
{
	/// <summary>
	/// AMR audio 
	/// </summary>
	internal class AMRAudioSampleEntry : AudioSampleEntry
	{
		/// <summary>
		/// AMRAudioSampleEntry constructor
		/// </summary>
		public AMRAudioSampleEntry(Box box)
			: base(box)
		{
		}


		/// <summary>
		/// AMRAudioSampleEntry constructor
		/// </summary>
		public AMRAudioSampleEntry()
			: base(BoxType.samr)
		{
		}
	}
}
