namespace GarriTor.MP4Toolkit
{
    /// <summary>
    /// Null media header: version and flags only.
    /// </summary>
    public class NullMediaHeaderBox : FullBox
    {
        public NullMediaHeaderBox(Box box)
            : base(box)
        {
        }
    }
}
