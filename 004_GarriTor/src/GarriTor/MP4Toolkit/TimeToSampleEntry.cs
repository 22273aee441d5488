/*
 * One run of samples: SampleCount samples that each last SampleDelta.
 */
using System;

namespace GarriTor.MP4Toolkit
{
    public class TimeToSampleEntry
    {
        public UInt32 SampleCount;
        public UInt32 SampleDelta;
    }
}
