using System;
using System.Runtime.InteropServices;
using GarriTor;

namespace GarriTor.Writer
{
    public partial class MP4Writer : IDisposable
    {
        // The path Init creates the file at; it replaces an existing file.
        public unsafe string Filename
        {
            get {
                return global::MP4WriterCore.GetFilename(writer);
            }
            set {
                global::MP4WriterCore.SetFilename(writer, value);
            }
        }
        // Adds a track before Init; its number follows the order of AddTrack calls, starting at 1.
        public unsafe TrackInfo AddTrack(TrackInfo track)
        {
            return global::MP4WriterCore.AddTrack(writer, track);
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public override unsafe bool WriteTrack(TrackInfo track, MediaPackage mediaPack)
        {
            return global::MP4WriterCore.WritePackage(writer, track.TrackNumber, mediaPack);
        }
    }
}
