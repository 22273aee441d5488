namespace GarriTor.MP4Toolkit
{
    /// <summary>
    /// RTP hint sample entry: hint track versions and the largest packet size, followed by child
    /// boxes (tims, tsro, snro).
    /// </summary>
    public class RtpHintSampleEntry : SampleEntry
    {
        public ushort HintTrackVersion;
        public ushort HighestCompatibleVersion;
        public uint MaxPacketSize;

        public RtpHintSampleEntry(Box box)
            : base(box)
        {
            HintTrackVersion = reader.ReadUShort();
            HighestCompatibleVersion = reader.ReadUShort();
            MaxPacketSize = reader.ReadUint();
        }
    }
}
