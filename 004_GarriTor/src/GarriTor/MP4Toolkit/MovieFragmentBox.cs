/*
 * Represents the moof container box, adding nothing to Box.
 */
namespace GarriTor.MP4Toolkit
{
    public class MovieFragmentBox : Box
    {
        public MovieFragmentBox(Box box)
            : base(box)
        {
        }
    }
}
