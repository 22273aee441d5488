namespace GarriTor.Writer
{
    // The base of the file writers: FLVWriter and MP4Writer each write a track's packages through it.
    public abstract class Writer
    {
        // Writes one package of a track; false when the package was not written.
        public abstract bool WriteTrack(TrackInfo track, MediaPackage mediaPack);
    }
}
