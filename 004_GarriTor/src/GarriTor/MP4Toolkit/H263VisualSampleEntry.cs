/*
 * Tags a visual sample entry with the s263 box type; every field comes from VisualSampleEntry.
 */
namespace GarriTor.MP4Toolkit
{
    public class H263VisualSampleEntry : VisualSampleEntry
    {
        public H263VisualSampleEntry(Box box)
            : base(box)
        {
        }
        public H263VisualSampleEntry() :
            base(BoxType.s263)
        {
        }
    }
}
