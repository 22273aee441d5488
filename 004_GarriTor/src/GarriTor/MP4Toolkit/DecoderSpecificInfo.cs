/*
 * Keeps the decoder-specific info descriptor as an opaque byte buffer. It is read whole using the
 * descriptor's Size and written back unchanged.
 */
using System;

namespace GarriTor.MP4Toolkit
{
    public class DecoderSpecificInfo : BaseDescriptor
    {
        public Byte[] Buffer;
        public DecoderSpecificInfo(BaseDescriptor bd)
            : base(bd)
        {
            Buffer = reader.ReadBuffer(Size);
        }
        public DecoderSpecificInfo()
            : base(DescriptorTag.DecSpecificInfoTag)
        {
        }
        public override MP4StreamWriter WriteDescriptor(MP4StreamWriter hostWriter)
        {
            MP4StreamWriter writer = new MP4StreamWriter();
            // A descriptor built with the parameterless constructor has a null Buffer and writes
            // no payload bytes.
            if (Buffer != null)
            {
                writer.WriteBuffer(Buffer);
            }
            writer.ReadFrom(hostWriter);
            return (base.WriteDescriptor(writer));
        }
    }
}
