/*
 * Plain box whose whole payload is one 32-bit Offset, read at construction and written back alone.
 */
using System;

namespace GarriTor.MP4Toolkit
{
    public class TimeOffset : Box
    {
        public UInt32 Offset;

        public TimeOffset(Box box)
            : base(box)
        {
            Offset = reader.ReadUint();
        }

        public override MP4StreamWriter WriteBox(MP4StreamWriter hostWriter)
        {
            MP4StreamWriter dataWriter = new MP4StreamWriter();
            dataWriter.WriteUint(Offset);

            dataWriter.ReadFrom(hostWriter);
            return base.WriteBox(dataWriter);
        }
    }
}
