using System;

namespace GarriTor.MP4Toolkit
{
    /// <summary>
    /// Result of AACTransform.TransformAdts: the raw frame, or the two-byte AudioSpecificConfig with
    /// the channel configuration and sample frequency it was built from.
    /// </summary>
    public class AACTransformPackage
    {
        public MediaPackage frameData;
        public Byte[] DecSpec;
        public int ChannelConfig;
        public int SampleFrequency;
    }
}
