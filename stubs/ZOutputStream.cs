// Stands in for ComponentAce.Compression.Libs.zlib.ZOutputStream (the zlib port's inflating output
// stream), which cannot be had here: only the members CompressedMovieDataBox calls, with the
// inflating handed to System.IO.Compression.ZLibStream.
using System;
using System.IO;
using System.IO.Compression;

namespace ComponentAce.Compression.Libs.zlib
{
    /// <summary>
    /// Takes zlib-compressed bytes through Write and writes them inflated to the output stream when
    /// closed; closing also closes the output stream.
    /// </summary>
    public class ZOutputStream : Stream
    {
        private readonly Stream output;
        private MemoryStream compressed = new MemoryStream();

        public ZOutputStream(Stream output)
        {
            this.output = output;
        }

        public override bool CanRead { get { return false; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return true; } }
        public override long Length { get { throw new NotSupportedException(); } }
        public override long Position
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            compressed.Write(buffer, offset, count);
        }

        public override void Flush()
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && compressed != null)
            {
                compressed.Position = 0;
                using (ZLibStream inflater = new ZLibStream(compressed, CompressionMode.Decompress))
                {
                    inflater.CopyTo(output);
                }
                compressed = null;
                output.Close();
            }
            base.Dispose(disposing);
        }

        public override int Read(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
        public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
        public override void SetLength(long value) { throw new NotSupportedException(); }
    }
}
