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
            uint entry_count = cm.ReadUint();
            for (int i = 0; i < entry_count; i++)
            {
                EditListBoxEntry item = new EditListBoxEntry();
                if (Version == 1)
                {
                    item.SegmentDuration = cm.ReadUint64();
                    item.MediaTime = (long)cm.ReadUint64();
                }
                else
                {
                    item.SegmentDuration = cm.ReadUint();
                    item.MediaTime = cm.ReadInt();
                }
                item.MediaRateInteger = (short)cm.ReadUShort();
                item.MediaRateFraction = (short)cm.ReadUShort();
                EditListBoxEntries.Add(item);
            }
        }
        public EditListBox(BoxType boxtype, byte Version) :
            base(boxtype, Version, 0)
        {
        }
        /// <summary>
        /// After a 4-byte entry count, each entry takes 20 bytes in version 1 and 12 bytes in
        /// version 0.
        /// </summary>
        public override MP4StreamWriter WriteBox(MP4StreamWriter hostWriter)
        {
            MP4StreamWriter writer = new MP4StreamWriter();
            writer.WriteUint((uint)EditListBoxEntries.LongCount());
            foreach (var item in EditListBoxEntries)
            {
                if (Version == 1)
                {
                    writer.WriteUint64(item.SegmentDuration);
                    writer.WriteInt64(item.MediaTime);
                }
                else
                {
                    // Version 0 narrows duration and media time to 32 bits, so the values must fit
                    // there.
                    writer.WriteUint((uint)item.SegmentDuration);
                    writer.WriteInt((int)item.MediaTime);
                }
                // Rate is written as the integer part, then the fraction part, each 16 bits.
                writer.WriteShort(item.MediaRateInteger);
                writer.WriteShort(item.MediaRateFraction);
            }
            writer.ReadFrom(hostWriter);
            return base.WriteBox(writer);
        }
    }
    public class EditListBoxEntry
    {
        public ulong SegmentDuration;
        public long MediaTime;
        public short MediaRateInteger;
        public short MediaRateFraction;
    }
}
