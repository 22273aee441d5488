namespace GarriTor.MP4Toolkit
{
    /// <summary>
    /// Audio sample description: channel count, sample size and the sample rate, which is stored as
    /// 16.16 fixed point and held here in whole hertz.
    /// </summary>
    public class AudioSampleEntry : SampleEntry
    {
        public ushort ChannelCount = 2;
        public ushort SampleSize = 16;
        public uint SampleRate;

        public AudioSampleEntry(Box box)
            : base(box)
        {
            reader.ReadUintBuffer(2);
            ChannelCount = reader.ReadUShort();
            SampleSize = reader.ReadUShort();
            reader.ReadUint();
            SampleRate = reader.ReadUint() >> 16;
        }

        public AudioSampleEntry(BoxType boxtype)
            : base(boxtype)
        {
        }

        public override MP4StreamWriter WriteBox(MP4StreamWriter hostWriter)
        {
            MP4StreamWriter writer = new MP4StreamWriter();
            writer.FillUint(2, 0);
            writer.WriteUShort(ChannelCount);
            writer.WriteUShort(SampleSize);
            writer.WriteUint(0);
            writer.WriteUint(SampleRate << 16);
            writer.ReadFrom(hostWriter);
            return base.WriteBox(writer);
        }
    }
}
