/*
 * Parses a full box of five consecutive 32-bit values in fixed order: the track ID, then the
 * default sample description index, duration, size and flags. None of the fields is optional.
 */
using System;

namespace GarriTor.MP4Toolkit
{
    public class TrackExtendsBox : FullBox
    {
        public UInt32 TrackID;
        public UInt32 DefaultSampleDescriptionIndex;
        public UInt32 DefaultSampleDuration;
        public UInt32 DefaultSampleSize;
        public UInt32 DefaultSampleFlags;

        public TrackExtendsBox(Box box) : base(box) {
            TrackID = reader.ReadUint();
            DefaultSampleDescriptionIndex = reader.ReadUint();
            DefaultSampleDuration = reader.ReadUint();
            DefaultSampleSize = reader.ReadUint();
            DefaultSampleFlags = reader.ReadUint();

        }
    }
}
