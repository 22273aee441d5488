/*
 * Reads and writes the d263 box: a four-character vendor code, then one byte each for decoder
 * version, level and profile. The reader turns the vendor's 32-bit value into text with
 * CreateStringFromTypeValue. The writer emits it with WriteString at length 4. New instances
 * default the vendor to linq, and the three bytes to zero.
 */
using System;

namespace GarriTor.MP4Toolkit
{
    public class H263DecoderSpecificInfoBox : Box
    {
        public String Vendor = "    ";
        public byte DecoderVersion;
        public byte Level;
        public byte Profile;
        public H263DecoderSpecificInfoBox(Box box)
            : base(box)
        {
            uint vendor = reader.ReadUint();
            Vendor = Utility.CreateStringFromTypeValue(vendor);
            DecoderVersion = reader.ReadByte();
            Level = reader.ReadByte();
            Profile = reader.ReadByte();
        }
        public H263DecoderSpecificInfoBox() : base(BoxType.d263)
        {
            Vendor = "linq";
        }
        public override MP4StreamWriter WriteBox(MP4StreamWriter hostWriter)
        {
            MP4StreamWriter writer = new MP4StreamWriter();
            writer.WriteString(Vendor, 4);
            writer.WriteByte(DecoderVersion);
            writer.WriteByte(Level);
            writer.WriteByte(Profile);
            writer.ReadFrom(hostWriter);
            return base.WriteBox(writer);
        }
    }
}
