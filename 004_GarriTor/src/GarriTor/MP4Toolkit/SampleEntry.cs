/*
 * Reads and writes the head shared by sample descriptions: six reserved bytes, then the data
 * reference index.
 */
namespace GarriTor.MP4Toolkit
{
    /// <summary>
    /// Start of every sample description: six reserved bytes and the data reference index.
    /// </summary>
    public class SampleEntry : Box
    {
        public ushort DataReferenceIndex;

        public SampleEntry(Box box)
            : base(box)
        {
            // The reserved bytes are skipped unread so the index comes next; WriteBox writes zeros
            // in their place.
            reader.ReadBuffer(6);
            DataReferenceIndex = reader.ReadUShort();
        }

        public SampleEntry(BoxType boxtype)
            : base(boxtype)
        {
        }

        public override MP4StreamWriter WriteBox(MP4StreamWriter hostWriter)
        {
            MP4StreamWriter writer = new MP4StreamWriter();
            writer.FillBytes(6, 0);
            writer.WriteUShort(DataReferenceIndex);
            // The payload passed in as hostWriter goes after the index.
            writer.ReadFrom(hostWriter);
            return base.WriteBox(writer);
        }
    }
}
