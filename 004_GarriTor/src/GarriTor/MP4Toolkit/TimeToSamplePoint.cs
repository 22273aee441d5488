using System;

namespace GarriTor.MP4Toolkit
{
    /// <summary>
    /// Result of GetSample: the run Index, the zero-based Offset within that run, the Dts total and
    /// the sample Duration.
    /// </summary>
    public class TimeToSamplePoint
    {
        public UInt64 Dts;
        public UInt32 Duration;
        public UInt64 SampleCount;
        public Int32 Index;
        public UInt64 Offset;
    }
}
