/*
 * Reads and writes a data-entry URN box, whose payload is a zero-terminated UTF-8 name followed by
 * a zero-terminated UTF-8 location.
 */
using System;

namespace GarriTor.MP4Toolkit
{
    public class DataEntryUrnBox : DataEntryBox
    {
        public String Location;
        public String Name;
        public DataEntryUrnBox(Box box)
            : base(box)
        {
            // Name comes before Location in the payload, and WriteBox keeps the same order. Unlike
            // the URL entry, both strings are read whatever the flags say.
            Name = reader.ReadZeroTerminatedUTF8();
            Location = reader.ReadZeroTerminatedUTF8();
        }
        public DataEntryUrnBox(byte Version, uint Flags) :
            base(BoxType.urn, Version, Flags)
        {
        }
        public override MP4StreamWriter WriteBox(MP4StreamWriter hostWriter)
        {
            MP4StreamWriter writer = new MP4StreamWriter();
            writer.WriteStringUTF8ZeroTerminated(Name);
            writer.WriteStringUTF8ZeroTerminated(Location);
            writer.ReadFrom(hostWriter);
            return base.WriteBox(writer);
        }
    }
}
