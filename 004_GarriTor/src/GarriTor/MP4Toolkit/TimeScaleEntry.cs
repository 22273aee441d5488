/*
 * Plain box whose whole payload is one 32-bit TimeScale value, read at construction and written
 * back alone.
 */
using System;
namespace GarriTor.MP4Toolkit
{
    public class TimeScaleEntry : Box
    {
        public UInt32 TimeScale;

        public TimeScaleEntry(Box box)
            : base(box)
        {
            TimeScale = reader.ReadUint();
        }

        public override MP4StreamWriter WriteBox(MP4StreamWriter hostWriter)
        {
            MP4StreamWriter dataWriter = new MP4StreamWriter();
            dataWriter.WriteUint(TimeScale);

            dataWriter.ReadFrom(hostWriter);
            return base.WriteBox(dataWriter);
        }
    }
}
