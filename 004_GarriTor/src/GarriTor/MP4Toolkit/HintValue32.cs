/*
 * Reads and writes a box whose whole payload is one 32-bit unsigned value. Only a reading
 * constructor exists.
 */
namespace GarriTor.MP4Toolkit
{
    public class HintValue32 : Box
    {
        public uint Value;
        public HintValue32(Box box)
            : base(box)
        {
            Value = reader.ReadUint();
        }
        public override MP4StreamWriter WriteBox(MP4StreamWriter hostWriter)
        {
            MP4StreamWriter writer = new MP4StreamWriter();
            writer.WriteUint(Value);
            writer.ReadFrom(hostWriter);
            return base.WriteBox(writer);
        }
    }
}
