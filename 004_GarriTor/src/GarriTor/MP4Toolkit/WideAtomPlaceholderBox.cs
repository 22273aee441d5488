/*
 * Adds no fields and no reading beyond the base Box constructor.
 */
namespace GarriTor.MP4Toolkit
{
	/// <summary>
	/// 64-bit support.
	/// See http://developer.apple.com/documentation/QuickTime/QTFF/qtff.pdf
	/// </summary>
	internal class WideAtomPlaceholderBox : Box
	{
		public WideAtomPlaceholderBox(Box box)
			: base(box)
		{}
	}
}
