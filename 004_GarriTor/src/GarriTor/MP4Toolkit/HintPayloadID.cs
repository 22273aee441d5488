/*
 * Reads and writes a payload ID hint box: a 32-bit ID, a one-byte length and a zero-terminated
 * rtpmap string.
 */
namespace GarriTor.MP4Toolkit
{
    public class HintPayloadID : Box
    {
        public uint PayloadID;
        public byte Count;
        public string RtpMapString;
        public HintPayloadID(Box box)
            : base(box)
        {
            PayloadID = reader.ReadUint();
            Count = reader.ReadByte();
            // Count bounds the string read, in bytes.
            RtpMapString = reader.ReadZeroTerminatedUTF8Safe(Count);
        }
        public override MP4StreamWriter WriteBox(MP4StreamWriter hostWriter)
        {
            MP4StreamWriter writer = new MP4StreamWriter();
            writer.WriteUint(PayloadID);
            // The length byte counts the UTF-8 bytes of RtpMapString and is written ahead of the
            // zero-terminated string.
            writer.WriteByte((byte)Utility.GetUTF8Length(RtpMapString));
            writer.WriteStringUTF8ZeroTerminated(RtpMapString);
            writer.ReadFrom(hostWriter);
            return base.WriteBox(writer);
        }
    }
}
