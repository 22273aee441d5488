/*
 * Serves as the base for boxes that start with a one-byte version and 24-bit flags. The reading
 * constructor consumes both right after the box header, before any subclass fields. WriteBox
 * writes them ahead of the subclass payload passed in as hostWriter, then hands the result to
 * Box.WriteBox.
 */
using System;

namespace GarriTor.MP4Toolkit
{
    public class FullBox : Box
    {
        public byte Version;
        public uint Flags;
        public FullBox(BoxType boxtype, byte version, uint flags) :
            base(boxtype)
        {
            Version = version;
            Flags = flags;
        }
        public FullBox()
        {
        }
        public FullBox(Box box) : base(box)
        {
            Version = reader.ReadByte();
            Flags = reader.ReadUint24();
        }
        public override MP4StreamWriter WriteBox(MP4StreamWriter hostWriter)
        {
            MP4StreamWriter writer = new MP4StreamWriter();
            writer.WriteByte(Version);
            writer.WriteUint24(Flags);
            writer.ReadFrom(hostWriter);
            return (base.WriteBox(writer));
        }
    }
}
