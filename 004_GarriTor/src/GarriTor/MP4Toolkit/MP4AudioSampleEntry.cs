namespace GarriTor.MP4Toolkit
{
	/// <summary>
	/// MP4 audio 
	/// </summary>
	internal class MP4AudioSampleEntry : AudioSampleEntry
	{
		/// <summary>
		/// MP4AudioSampleEntry constructor
		/// </summary>
		public MP4AudioSampleEntry(Box box)
			: base(box)
		{
		}

		/// <summary>
		/// MP4AudioSampleEntry constructor
		/// </summary>
		public MP4AudioSampleEntry()
			: base(BoxType.mp4a)
		{
		}
	}
}
