/*
 * Keeps the iods payload that follows version and flags as raw bytes. It is read to the end of the
 * box, never parsed, and written back unchanged.
 */
using System;

namespace GarriTor.MP4Toolkit
{
    public class InitialObjectDescriptorBox : FullBox
    {
        private Byte[] Content;
        public InitialObjectDescriptorBox(Box box)
            : base(box)
        {
            this.Content = reader.ReadBuffer(RemainingBytes());
        }
        public override MP4StreamWriter WriteBox(MP4StreamWriter hostWriter)
        {
            MP4StreamWriter writer = new MP4StreamWriter();
            if (this.Content != null)
                writer.WriteBuffer(this.Content);
            writer.ReadFrom(hostWriter);
            return base.WriteBox(writer);
        }
    }
}
