namespace GarriTor.MP4Toolkit
{
    /// <summary>
    /// Sample dependency flags: one byte per sample, filling the rest of the box.
    /// </summary>
    public class SampleDependencyTypeBox : FullBox
    {
        public byte[] SampleDependencies;

        public SampleDependencyTypeBox(Box box)
            : base(box)
        {
            SampleDependencies = reader.ReadBuffer(RemainingBytes());
        }
    }
}
