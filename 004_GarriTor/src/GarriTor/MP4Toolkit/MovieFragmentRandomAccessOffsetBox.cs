/*
 * Reads the mfro full box, whose single field is a 32-bit size kept in MfraSize.
 */
namespace GarriTor.MP4Toolkit
{
    public class MovieFragmentRandomAccessOffsetBox : FullBox
    {
        public uint MfraSize;
        public MovieFragmentRandomAccessOffsetBox(Box box) : base(box)
        {
            MfraSize = reader.ReadUint();
        }
    }
}
