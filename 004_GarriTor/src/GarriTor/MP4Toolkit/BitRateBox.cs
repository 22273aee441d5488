/*
 * Reads the three 32-bit fields from the box's reader, in the order declared, when the box is
 * built. WriteBox writes them back in that same order.
 */
namespace GarriTor.MP4Toolkit
{
    /// <summary>
    /// Bit rate box: decoding buffer size, maximum and average bit rate, 32 bits each.
    /// </summary>
    public class BitRateBox : Box
    {
        public uint BufferSizeDB;
        public uint MaxBitrate;
        public uint AvgBitrate;

        public BitRateBox(Box box)
            : base(box)
        {
            BufferSizeDB = reader.ReadUint();
            MaxBitrate = reader.ReadUint();
            AvgBitrate = reader.ReadUint();
        }

        public override MP4StreamWriter WriteBox(MP4StreamWriter hostWriter)
        {
            MP4StreamWriter writer = new MP4StreamWriter();
            writer.WriteUint(BufferSizeDB);
            writer.WriteUint(MaxBitrate);
            writer.WriteUint(AvgBitrate);
            // Anything already in hostWriter is appended after the three fields. base.WriteBox
            // then receives the combined payload.
            writer.ReadFrom(hostWriter);
            return base.WriteBox(writer);
        }
    }
}
