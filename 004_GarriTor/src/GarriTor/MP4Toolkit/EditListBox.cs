/*
 * Reads and writes an edit list: a 32-bit entry count followed by that many entries, each stored
 * as an EditListBoxEntry in EditListBoxEntries. The box version decides the width of each entry's
 * duration and media time: 64 bits in version 1, 32 bits otherwise. Both rate fields are always 16
 * bits. Reading and writing branch on Version in the same way, so an entry round-trips at the
 * version it was read with.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GarriTor.MP4Toolkit
{
    public class EditListBox : FullBox
    {
        public ulong SegmentDuration;
        public long MediaTime;
        public short MediaRateInteger;
        public short MediaRateFraction;
        public List<EditListBoxEntry> EditListBoxEntries = new List<EditListBoxEntry>();
        public EditListBox(Box box) :
            base(box)
        {
            uint entry_count = reader.ReadUint();
            for (int i = 0; i < entry_count; i++)
            {
                EditListBoxEntry entry = new EditListBoxEntry();
                // In any version other than 1, MediaTime is read as a signed 32-bit value, so a
                // negative value such as -1 keeps its sign in the long field.
                if (Version == 1)
                {
                    entry.SegmentDuration = reader.ReadUint64();
                    // The unsigned 64-bit value is reinterpreted as signed, so 0xFFFFFFFFFFFFFFFF
                    // becomes -1.
                    entry.MediaTime = (long)reader.ReadUint64();
                }
                else
                {
                    entry.SegmentDuration = reader.ReadUint();
                    entry.MediaTime = reader.ReadInt();
                }
                // The rate parts are read unsigned and cast to short, so 0xFFFF becomes -1.
                entry.MediaRateInteger = (short)reader.ReadUShort();
                entry.MediaRateFraction = (short)reader.ReadUShort();
                EditListBoxEntries.Add(entry);
            }
        }
        public EditListBox(BoxType boxtype, byte Version) :
            base(boxtype, Version, 0)
        {
        }
        public override MP4StreamWriter WriteBox(MP4StreamWriter hostWriter)
        {
            MP4StreamWriter writer = new MP4StreamWriter();
            writer.WriteUint((uint)EditListBoxEntries.LongCount());
            foreach (var entry in EditListBoxEntries)
            {
                // Version at write time decides the widths. In version 0 the casts keep only the
                // low 32 bits, so a SegmentDuration above uint.MaxValue wraps.
                if (Version == 1)
                {
                    writer.WriteUint64(entry.SegmentDuration);
                    writer.WriteInt64(entry.MediaTime);
                }
                else
                {
                    writer.WriteUint((uint)entry.SegmentDuration);
                    writer.WriteInt((int)entry.MediaTime);
                }
                writer.WriteShort(entry.MediaRateInteger);
                writer.WriteShort(entry.MediaRateFraction);
            }
            writer.ReadFrom(hostWriter);
            return base.WriteBox(writer);
        }
    }
    /// <summary>
    /// Holds one edit entry, with fields wide enough for either box version.
    /// </summary>
    public class EditListBoxEntry
    {
        public ulong SegmentDuration;
        public long MediaTime;
        public short MediaRateInteger;
        public short MediaRateFraction;
    }
}
