using System;

namespace GarriTor.MP4Toolkit
{
    /// <summary>
    /// Turns ADTS frames into what an MP4 AAC track stores: raw frames, and once, the decoder
    /// configuration.
    /// </summary>
    internal class AACTransform
    {
        private static readonly int[] SampleFrequencies = { 96000, 88200, 64000, 48000, 44100, 32000, 24000, 22050, 16000, 12000, 11025, 8000, 7350 };

        /// <summary>
        /// For the first package, returns only the AudioSpecificConfig built from its ADTS header
        /// (object type = profile + 1, frequency index, channel configuration); for the others, the
        /// frame without its 7-byte header (9 bytes with CRC). A package that does not start with
        /// the ADTS sync word is passed on as the frame.
        /// </summary>
        public AACTransformPackage TransformAdts(MediaPackage mp, bool isFirst)
        {
            AACTransformPackage package = new AACTransformPackage();
            byte[] b = mp.Buffer;

            if (mp.DataLength < 7 || b[0] != 0xFF || (b[1] & 0xF0) != 0xF0)
            {
                package.frameData = mp;
                return package;
            }

            int profile = (b[2] >> 6) & 0x03;
            int frequencyIndex = (b[2] >> 2) & 0x0F;
            int channelConfig = ((b[2] & 0x01) << 2) | ((b[3] >> 6) & 0x03);

            if (isFirst)
            {
                int objectType = profile + 1;
                package.DecSpec = new byte[] { (byte)((objectType << 3) | (frequencyIndex >> 1)), (byte)(((frequencyIndex & 0x01) << 7) | (channelConfig << 3)) };
                package.ChannelConfig = channelConfig;
                package.SampleFrequency = frequencyIndex < SampleFrequencies.Length ? SampleFrequencies[frequencyIndex] : 0;
                return package;
            }

            int headerLength = (b[1] & 0x01) == 1 ? 7 : 9;
            int frameLength = ((b[3] & 0x03) << 11) | (b[4] << 3) | (b[5] >> 5);
            int length = Math.Min(frameLength, mp.DataLength) - headerLength;

            package.frameData = new MediaPackage();
            package.frameData.Buffer = new byte[length];
            Array.Copy(b, headerLength, package.frameData.Buffer, 0, length);
            package.frameData.startTime = mp.startTime;
            package.frameData.endTime = mp.endTime;
            return package;
        }
    }
}
