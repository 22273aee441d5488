/*
 * Represents the mdia container box, adding only its box type to Box.
 */
namespace GarriTor.MP4Toolkit
{
    public class MediaBox : Box
    {
        public MediaBox(Box box) :
            base(box)
        {
        }
        public MediaBox() :
            base(BoxType.mdia)
        {
        }
    }
}
