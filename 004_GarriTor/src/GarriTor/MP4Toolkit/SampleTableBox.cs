namespace GarriTor.MP4Toolkit
{
    /// <summary>
    /// Holds no fields of its own; the parameterless form starts an empty stbl box.
    /// </summary>
    public class SampleTableBox : Box
    {
        public SampleTableBox(Box box)
            : base(box)
        {
        }

        public SampleTableBox()
            : base(BoxType.stbl)
        {
        }
    }
}
