/*
 * Box subtype whose reading and writing come unchanged from Box.
 */
namespace GarriTor.MP4Toolkit
{
    public class UserDataBox : Box
    {
        public UserDataBox(Box box)
            : base(box)
        {
        }
    }
}
