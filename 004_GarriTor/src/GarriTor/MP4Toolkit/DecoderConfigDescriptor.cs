/*
 * Parses and builds the decoder configuration descriptor: an object type byte, a packed flags
 * byte, a 24-bit buffer size and two 32-bit bitrates. The reading constructor consumes these fixed
 * fields from an already opened BaseDescriptor. Parse then runs the base parse and calls
 * VerifyDebugData, which pairs with the ReadDebugData call made in the constructor.
 * WriteDescriptor writes the same fields in the same order, ahead of any payload passed in.
 */
using System;

namespace GarriTor.MP4Toolkit
{
    public class DecoderConfigDescriptor : BaseDescriptor
    {
        public ObjectTypeId ObjectTypeIndication;
        public StreamType StreamType;
        public Boolean UpStream = false;
        public uint BufferSizeDB;
        public uint MaxBitrate;
        public uint AvgBitrate;
        public bool SpecificInfoFlag = true;
        public DecoderConfigDescriptor(BaseDescriptor bd) : base(bd)
        {
            ReadDebugData();
            ObjectTypeIndication = (ObjectTypeId)reader.ReadByte();
            byte flags = reader.ReadByte();
            // Example: flags 0x15 (binary 00010101) gives StreamType 5, UpStream false and
            // SpecificInfoFlag true.
            this.StreamType = (StreamType)(flags >> 2);             // Bit 7-2
            UpStream = ((flags >> 1) & 0x1) == 1;                // Bit 1
            SpecificInfoFlag = (flags & 0x1) == 1;                    // Bit 0
            BufferSizeDB = reader.ReadUint24();
            MaxBitrate = reader.ReadUint();
            AvgBitrate = reader.ReadUint();
        }
        public DecoderConfigDescriptor() : base(DescriptorTag.DecConfigDescriptor)
        {
        }
        public override bool Parse()
        {
            // The base parse runs before the debug-data check, so the check sees the reader after
            // base parsing is done.
            Boolean success = base.Parse();
            VerifyDebugData();
            return (success);
        }
        public override MP4StreamWriter WriteDescriptor(MP4StreamWriter hostWriter)
        {
            MP4StreamWriter writer = new MP4StreamWriter();
            writer.WriteByte((Byte)this.ObjectTypeIndication);
            Byte flags = 0;
            // StreamType must fit in 6 bits. Any higher bits are shifted out of the byte and lost
            // by the cast.
            flags |= (byte)(((byte)this.StreamType) << 2);
            Utility.SetBit(ref flags, 1, this.UpStream);
            Utility.SetBit(ref flags, 0, this.SpecificInfoFlag);
            writer.WriteByte(flags);
            writer.WriteUint24(BufferSizeDB);
            writer.WriteUint(MaxBitrate);
            writer.WriteUint(AvgBitrate);
            writer.ReadFrom(hostWriter);
            return (base.WriteDescriptor(writer));
        }
    }
}
