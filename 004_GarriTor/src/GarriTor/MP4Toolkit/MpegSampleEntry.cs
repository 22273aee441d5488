namespace GarriTor.MP4Toolkit
{
    /// <summary>
    /// MPEG-4 system stream sample entry (mp4s); its esds child carries the configuration.
    /// </summary>
    public class MpegSampleEntry : SampleEntry
    {
        public MpegSampleEntry(Box box)
            : base(box)
        {
        }
    }
}
