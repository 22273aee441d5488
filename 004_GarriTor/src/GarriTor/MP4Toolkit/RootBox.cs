namespace GarriTor.MP4Toolkit
{
    /// <summary>
    /// Root of a box tree: reads every top-level box from the reader's position to the end of the
    /// stream and holds them as its children.
    /// </summary>
    public class RootBox : Box
    {
        public RootBox(MP4StreamReader reader)
        {
            this.reader = reader;
            startPosition = reader.Position;
            SizeWithoutHeader = reader.Length - startPosition;
            Size = SizeWithoutHeader;
            Parse();
        }
    }
}
