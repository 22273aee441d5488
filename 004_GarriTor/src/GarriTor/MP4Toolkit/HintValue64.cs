/*
 * Reads and writes a box whose whole payload is one 64-bit unsigned value. Only a reading
 * constructor exists.
 */
namespace GarriTor.MP4Toolkit
{
    public class HintValue64 : Box
    {
        public ulong Value;
        public HintValue64(Box box)
            : base(box)
        {
            Value = reader.ReadUint64();
        }
        public override MP4StreamWriter WriteBox(MP4StreamWriter hostWriter)
        {
            MP4StreamWriter writer = new MP4StreamWriter();
            writer.WriteUint64(Value);
            writer.ReadFrom(hostWriter);
            return base.WriteBox(writer);
        }
    }
}
