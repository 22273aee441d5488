/*
 * Container box created as moov that adds no payload fields of its own.
 */
namespace Mp4Boxes
{

    using GarriTor.MP4Toolkit;

    sealed class MovieBox : Box
    {
        public MovieBox()
            : base(BoxType.moov)
        {

        }
    }
}
