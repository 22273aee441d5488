/*
 * Box subtype whose reading and writing come unchanged from Box.
 */
namespace GarriTor.MP4Toolkit
{
    public class TerminationBox : Box
    {
        public TerminationBox(Box box)
            : base(box)
        {
        }
    }
}
