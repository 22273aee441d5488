/*
 * Reads and writes the hint media header: after version and flags come two 16-bit PDU sizes, two
 * 32-bit bitrates and a reserved word. The reserved value is kept when read, but writing emits
 * zero in its place.
 */
namespace GarriTor.MP4Toolkit
{
    public class HintMediaHeaderBox : FullBox
    {
        public ushort MaxPduSize;
        public ushort AvgPduSize;
        public uint MaxBitrate;
        public uint AvgBitrate;
        public uint reserved;
        public HintMediaHeaderBox(Box box)
            : base(box)
        {
            // The fields between ReadDebugData and VerifyDebugData total 2 + 2 + 4 + 4 + 4 = 16
            // bytes.
            ReadDebugData();
            MaxPduSize = reader.ReadUShort();
            AvgPduSize = reader.ReadUShort();
            MaxBitrate = reader.ReadUint();
            AvgBitrate = reader.ReadUint();
            reserved = reader.ReadUint();
            VerifyDebugData();
        }
        public override MP4StreamWriter WriteBox(MP4StreamWriter hostWriter)
        {
            MP4StreamWriter writer = new MP4StreamWriter();
            writer.WriteUShort(MaxPduSize);
            writer.WriteUShort(AvgPduSize);
            writer.WriteUint(MaxBitrate);
            writer.WriteUint(AvgBitrate);
            writer.WriteUint(0);
            writer.ReadFrom(hostWriter);
            return base.WriteBox(writer);
        }
    }
}
