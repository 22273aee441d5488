/*
 * Reads and writes a hint box holding two 32-bit values, Period then Bytes, in the same order both
 * ways. Only a reading constructor exists, so instances come from parsed input.
 */
namespace GarriTor.MP4Toolkit
{
    public class HintMaxRate : Box
    {
        public uint Period;
        public uint Bytes;
        public HintMaxRate(Box box)
            : base(box)
        {
            Period = reader.ReadUint();
            Bytes = reader.ReadUint();
        }
        public override MP4StreamWriter WriteBox(MP4StreamWriter hostWriter)
        {
            MP4StreamWriter writer = new MP4StreamWriter();
            writer.WriteUint(Period);
            writer.WriteUint(Bytes);
            writer.ReadFrom(hostWriter);
            return base.WriteBox(writer);
        }
    }
}
