/*
 * Box subtype whose reading and writing come unchanged from Box.
 */
namespace GarriTor.MP4Toolkit
{
    public class TrackReferenceBox : Box
    {
        public TrackReferenceBox(Box box) : base(box) {
        }
    }
}
