/*
 * Box of type trak, made from a parsed Box or created new.
 */
namespace GarriTor.MP4Toolkit
{
    public class TrackBox : Box
    {
        public TrackBox(Box box)
            : base(box)
        {
        }

        public TrackBox()
            : base(BoxType.trak)
        {
        }
    }
}
