/*
 * Holds a decompression parameters box and adds nothing to the base Box handling.
 */
namespace GarriTor.MP4Toolkit
{
	/// <summary>
	/// Decompression parameters box.
	/// See http://developer.apple.com/documentation/QuickTime/QTFF/QTFFChap3/chapter_4_section_2.html
	/// </summary>
	internal class DecompressionParamBox : Box
	{
		public DecompressionParamBox(Box box) 
			: base(box)
		{}
	}


	
}
