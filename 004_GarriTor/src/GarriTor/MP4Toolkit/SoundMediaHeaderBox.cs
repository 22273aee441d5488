/*
 * Reads and writes a full box whose payload is a 16-bit Balance followed by a 16-bit reserved
 * word, in that order.
 */
using System;

namespace GarriTor.MP4Toolkit
{
    public class SoundMediaHeaderBox : FullBox
    {
        public UInt16 Balance;
        public UInt16 reserved;

        public SoundMediaHeaderBox(Box box)
            : base(box)
        {
            ReadDebugData();
            Balance = reader.ReadUShort();
            reserved = reader.ReadUShort();
            VerifyDebugData();
        }

        public SoundMediaHeaderBox(Byte Version)
            : base(BoxType.smhd, Version, 0)
        {
        }

        public override MP4StreamWriter WriteBox(MP4StreamWriter hostWriter)
        {
            MP4StreamWriter dataWriter = new MP4StreamWriter();
            dataWriter.WriteUShort(Balance);
            // The parsed reserved value is not written back; zero always takes its place.
            dataWriter.WriteUShort(0);

            dataWriter.ReadFrom(hostWriter);
            return base.WriteBox(dataWriter);
        }
    }
}
