/*
 * Parses a track run: a sample count, then optional header fields and per-sample fields whose
 * presence is signalled by bits in the FullBox flags. Every sample carries the same set of fields,
 * so their byte size is added up once and used to reject counts that cannot fit in the payload
 * before any entry is read. A field whose bit is clear stays 0.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace GarriTor.MP4Toolkit
{
    public class TrackRunSampleEntry
    {
        public UInt32 SampleDuration;
        public UInt32 SampleSize;
        public UInt32 SampleFlags;
        public UInt32 SampleCompositionTimeOffset;
    }

    public class TrackRunBox : FullBox
    {
        public UInt32 SampleCount;
        /// <summary>
        /// Read as a signed 32-bit value, unlike the other fields.
        /// </summary>
        public Int32 DataOffset;
        public UInt32 FirstSampleFlags;
        public List<TrackRunSampleEntry> TrackRunSampleEntries = new List<TrackRunSampleEntry>();

        public TrackRunBox(Box box)
            : base(box)
        {
            SampleCount = reader.ReadUint();
            if (Utility.IsMaskPresent(Flags, 0x000001)) DataOffset = reader.ReadInt();
            if (Utility.IsMaskPresent(Flags, 0x000004)) FirstSampleFlags = reader.ReadUint();
            UInt64 entrySize = 0;
            // Each flagged per-sample field adds 4 bytes, e.g. flags 0x000301 give duration and
            // size, an entrySize of 8, so 100 samples need 800 bytes.
            if (Utility.IsMaskPresent(Flags, 0x000100)) entrySize += 4;
            if (Utility.IsMaskPresent(Flags, 0x000200)) entrySize += 4;
            if (Utility.IsMaskPresent(Flags, 0x000400)) entrySize += 4;
            if (Utility.IsMaskPresent(Flags, 0x000800)) entrySize += 4;
            if ((UInt64)SampleCount * entrySize > (UInt64)SizeWithoutHeader)
                throw new InvalidDataException("Sample count exceeds the size of the trun box");
            for (Int64 i = 0; i < SampleCount; i++)
            {
                TrackRunSampleEntry entry = new TrackRunSampleEntry();
                if (Utility.IsMaskPresent(Flags, 0x000100)) entry.SampleDuration = reader.ReadUint();
                if (Utility.IsMaskPresent(Flags, 0x000200)) entry.SampleSize = reader.ReadUint();
                if (Utility.IsMaskPresent(Flags, 0x000400)) entry.SampleFlags = reader.ReadUint();
                if (Utility.IsMaskPresent(Flags, 0x000800)) entry.SampleCompositionTimeOffset = reader.ReadUint();
                TrackRunSampleEntries.Add(entry);
            }
        }
    }
}
