/*
 * Represents the minf container box; it only supplies the box type to Box.
 */
namespace GarriTor.MP4Toolkit
{
    public class MediaInformationBox : Box
    {
        public MediaInformationBox(Box box) :
            base(box)
        {
        }
        public MediaInformationBox() :
            base(BoxType.minf)
        {
        }
    }
}
