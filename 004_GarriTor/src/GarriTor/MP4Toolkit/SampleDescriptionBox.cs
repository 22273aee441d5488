namespace GarriTor.MP4Toolkit
{
    /// <summary>
    /// Sample descriptions: an entry count, then the sample entries as child boxes.
    /// </summary>
    public class SampleDescriptionBox : FullBox
    {
        public SampleDescriptionBox(Box box)
            : base(box)
        {
            reader.ReadUint();
        }

        public SampleDescriptionBox()
            : base(BoxType.stsd, 0, 0)
        {
        }

        public override MP4StreamWriter WriteBox(MP4StreamWriter hostWriter)
        {
            MP4StreamWriter writer = new MP4StreamWriter();
            writer.WriteUint((uint)Children.Count);
            writer.ReadFrom(hostWriter);
            return base.WriteBox(writer);
        }
    }
}
