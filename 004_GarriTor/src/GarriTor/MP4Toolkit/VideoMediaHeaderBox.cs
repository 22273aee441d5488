/*
 * Holds a video media header's graphics mode and three opcolor values. The Box constructor reads
 * them from the inherited reader. WriteBox writes them into a new writer, calls
 * ReadFrom(hostWriter) on it, and passes it to FullBox.WriteBox.
 */
using System;

namespace GarriTor.MP4Toolkit
{
    public class VideoMediaHeaderBox : FullBox
    {
        public ushort GraphicsMode;
        public ushort[] OpColor = new ushort[3];

        public VideoMediaHeaderBox(Box box)
            : base(box)
        {
            GraphicsMode = reader.ReadUShort();
            // The three-element array only supplies the count; it is replaced by the read result.
            OpColor = reader.ReadUShortBuffer(OpColor.Length);
        }
        /// <summary>
        /// GraphicsMode stays 0 and OpColor three zeros until set.
        /// </summary>
        public VideoMediaHeaderBox(Byte Version,UInt32 Flags) : base(BoxType.vmhd,Version,Flags)
        {
        }

        public override MP4StreamWriter WriteBox(MP4StreamWriter hostWriter)
        {
            MP4StreamWriter writer = new MP4StreamWriter();
            writer.WriteUShort(GraphicsMode);
            writer.WriteUShortBuffer(OpColor);
            writer.ReadFrom(hostWriter);
            return base.WriteBox(writer);
        }
    }
}
