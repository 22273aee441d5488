namespace GarriTor.MP4Toolkit
{
    /// <summary>
    /// MPEG-4 visual sample entry; its esds child carries the decoder configuration.
    /// </summary>
    public class MP4VisualSampleEntry : VisualSampleEntry
    {
        public MP4VisualSampleEntry(Box box)
            : base(box)
        {
        }

        public MP4VisualSampleEntry()
            : base(BoxType.mp4v)
        {
        }
    }
}
