/*
 * Plain holder for one random-access entry; nothing in this class fills or reads its fields.
 */
using System;

namespace GarriTor.MP4Toolkit
{
    public class TrackFragmentRandomAccessEntry
    {
        public TimeSpan Time;
        public UInt64 MoofOffset;
        public UInt32 TrafNumber;
        public UInt32 TranNumber;
        public UInt32 SampleNumber;

    }
}
