using System;

namespace GarriTor.MP4Toolkit
{
    /// <summary>
    /// Box whose payload is a single 32-bit sequence number offset, with no version or flags.
    /// </summary>
    public class SequenceOffset : Box
    {
        public UInt32 Offset;

        public SequenceOffset(Box box)
            : base(box)
        {
            Offset = reader.ReadUint();
        }
    }
}
