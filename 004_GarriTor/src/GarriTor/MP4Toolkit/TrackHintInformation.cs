/*
 * Box subtype whose reading and writing come unchanged from Box.
 */
namespace GarriTor.MP4Toolkit
{
    public class TrackHintInformation : Box
    {
        public TrackHintInformation(Box box)
            : base(box)
        {
        }
    }
}
