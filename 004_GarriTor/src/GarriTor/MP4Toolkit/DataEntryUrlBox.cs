/*
 * Reads and writes a data-entry URL box, a full box whose only payload is an optional
 * zero-terminated UTF-8 location string. The string is present only when flag bit 0 is clear. On
 * read it is also taken only when bytes remain after the version and flags.
 */
using System;

namespace GarriTor.MP4Toolkit
{
    public class DataEntryUrlBox : DataEntryBox
    {
        public string Location;
        public DataEntryUrlBox(Box box) :
            base(box)
        {
            // Bit 0 set means no location follows. If no bytes are left, the string is skipped as
            // well, so Location stays null.
            if (RemainingBytes() > 0 && (this.Flags & 1) != 1)
            {
                Location = reader.ReadZeroTerminatedUTF8Safe((int)RemainingBytes());
            }
        }
        public DataEntryUrlBox(byte Version, uint Flags) :
            base(BoxType.url, Version, Flags)
        {
        }
        public override MP4StreamWriter WriteBox(MP4StreamWriter hostWriter)
        {
            MP4StreamWriter writer = new MP4StreamWriter();
            if (!string.IsNullOrEmpty(Location) && (this.Flags & 1) != 1) //flag 1 = media data in same file as Movie Box containing this data reference and media data is self-contained
            {
                writer.WriteStringUTF8ZeroTerminated(Location);
            }
            writer.ReadFrom(hostWriter);
            return base.WriteBox(writer);
        }
    }
}
