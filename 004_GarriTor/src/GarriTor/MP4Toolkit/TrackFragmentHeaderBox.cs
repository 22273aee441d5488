/*
 * Parses a fragment header: a 32-bit TrackID always, then optional fields, each read only when its
 * FullBox flag bit is set. A field whose bit is clear stays 0.
 */
using System;

namespace GarriTor.MP4Toolkit
{
    public class TrackFragmentHeaderBox : FullBox
    {
        public UInt32 TrackID;
        public UInt64 BaseDataOffset;
        public UInt32 SampleDescriptionIndex;
        public UInt32 DefaultSampleDuation;
        public UInt32 DefaultSampleSize;
        public UInt32 DefaultSampleFlags;


        public TrackFragmentHeaderBox(Box box) : base(box) {
            TrackID = reader.ReadUint();
            // The optional fields appear in flag-bit order; e.g. flags 0x000009 read an 8-byte
            // base offset and then a default duration.
            if ((Flags & 0x000001) == 0x000001) BaseDataOffset = reader.ReadUint64();
            if ((Flags & 0x000002) == 0x000002) SampleDescriptionIndex = reader.ReadUint();
            if ((Flags & 0x000008) == 0x000008) DefaultSampleDuation = reader.ReadUint();
            if ((Flags & 0x000010) == 0x000010) DefaultSampleSize = reader.ReadUint();
            if ((Flags & 0x000020) == 0x000020) DefaultSampleFlags = reader.ReadUint();
        }
    }
}
