/*
 * Parses a movie fragment header. After the full-box header it reads only the 32-bit sequence
 * number.
 */
namespace GarriTor.MP4Toolkit
{
	/// <summary>
	/// Movie fragment header box.
	/// </summary>
	internal class MovieFragmentHeaderBox : FullBox
	{
		/// <summary>
		/// Sequence number, assoiciated with this fragment.
		/// </summary>
		public uint SequenceNumber;

		/// <summary>
		/// Constructor
		/// </summary>
		public MovieFragmentHeaderBox(Box box)
			: base(box)
		{
			SequenceNumber = reader.ReadUint();
		}
	}
}
