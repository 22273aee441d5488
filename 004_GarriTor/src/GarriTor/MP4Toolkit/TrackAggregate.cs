/*
 * Plain grouping of a root box, a track and a chunk reference.
 */
namespace GarriTor.MP4Toolkit
{
    public class TrackAggregate
    {
        public RootBox rootbox;
        public MP4Track track;
        public MP4Chunk chunk;
    }
}
