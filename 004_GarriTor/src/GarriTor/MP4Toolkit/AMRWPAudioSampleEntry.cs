namespace GarriTor.MP4Toolkit
{
	/// <summary>
	/// AMR-WB audio 
	/// </summary>
	internal class AMRWPAudioSampleEntry : AudioSampleEntry
	{
		/// <summary>
		/// AMRWPAudioSampleEntry constructor
		/// </summary>
		public AMRWPAudioSampleEntry(Box box)
			: base(box)
		{
		}

		/// <summary>
		/// AMRWPAudioSampleEntry constructor
		/// </summary>
		public AMRWPAudioSampleEntry()
			: base(BoxType.sawp)
		{
		}
	}
}
