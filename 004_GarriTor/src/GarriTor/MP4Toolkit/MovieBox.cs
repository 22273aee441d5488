namespace GarriTor.MP4Toolkit
{
	/// <summary>
	/// Container box for all movie meta data.
	/// </summary>
	internal class MovieBox : Box
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public MovieBox()
			: base(BoxType.moov)
		{}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="box"></param>
		public MovieBox(Box box) : base(box)
		{}
	}
}
