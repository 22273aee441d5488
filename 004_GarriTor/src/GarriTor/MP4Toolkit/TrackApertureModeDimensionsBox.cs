/*
 * Box subtype whose reading and writing come unchanged from Box.
 */
namespace GarriTor.MP4Toolkit
{
    public class TrackApertureModeDimensionsBox : Box
    {
        public TrackApertureModeDimensionsBox(Box box)
            : base(box)
        {
        }
    }
}
