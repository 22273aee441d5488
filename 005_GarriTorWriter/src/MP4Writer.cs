/*
 * Wraps a natively allocated MP4 writer: the constructor allocates and constructs the native
 * object, and the other methods pass its pointer to MP4WriterCore calls. Dispose or the finalizer
 * destroys and frees that object, then nulls the pointer so any later release does nothing.
 */
using System;
using System.Runtime.InteropServices;
using GarriTor;

namespace GarriTor.Writer
{
    public partial class MP4Writer : Writer
    {
        private bool compatibilityMode;
        private unsafe global::Writer.MP4Writer* writer;
        public unsafe MP4Writer()
        {
            // Allocation and construction are separate steps, so if construction fails this block
            // can still be freed.
            global::Writer.MP4Writer* memory = (global::Writer.MP4Writer*)global::MP4WriterCore.@new(2264ul);
            bool constructed = false;
            global::Writer.MP4Writer* created;
            try {
                created = memory != null ? global::MP4WriterCore.Construct(memory) : null;
                constructed = true;
            } finally {
                // This runs only when Construct throws. A null allocation skips Construct, leaves
                // created null and frees nothing.
                if (!constructed) {
                    global::MP4WriterCore.delete(memory);
                }
            }
            writer = created;
            // New writers start with compatibility mode on.
            CompatibilityMode = true;
        }
        ~MP4Writer()
        {
            Dispose(false);
        }
        private unsafe void ReleaseNative()
        {
            global::Writer.MP4Writer* native = writer;
            // Destroy must run before delete. Nulling the pointer makes a second release a no-op.
            if (native != null) {
                global::MP4WriterCore.Destroy(native);
                global::MP4WriterCore.delete(native);
                writer = null;
            }
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool WriteTrack(TrackInfo track, MediaPackage mediaPack, [MarshalAs(UnmanagedType.U1)] bool isKeyFrame)
        {
            // isKeyFrame is dropped, and the call goes to the two-argument overload.
            return WriteTrack(track, mediaPack);
        }
        public virtual unsafe void EndTrack(TrackInfo track)
        {
            // After disposal, writer is null and is passed to the native call as is.
            global::MP4WriterCore.EndTrack(writer, track.TrackNumber);
        }
        public virtual bool CompatibilityMode
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get {
                return compatibilityMode;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set {
                compatibilityMode = value;
            }
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual unsafe bool Init()
        {
            return global::MP4WriterCore.Init(writer);
        }
        protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Both branches free the native writer the same way: an explicit Dispose frees it
            // inline, and the finalizer path goes through ReleaseNative.
            if (disposing) {
                global::Writer.MP4Writer* native = writer;
                if (native != null) {
                    global::MP4WriterCore.Destroy(native);
                    global::MP4WriterCore.delete(native);
                    writer = null;
                }
                return;
            }
            ReleaseNative();
        }
        public void Dispose()
        {
            Dispose(true);
            // The native writer is already freed, so the finalizer no longer needs to run.
            GC.SuppressFinalize(this);
        }
    }
}
