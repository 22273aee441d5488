/*
 * Reads and writes the ES descriptor: a 16-bit ES_ID, then a flags byte packing three presence
 * flags with a 5-bit priority, then optional fields in a fixed order. Those optional fields are a
 * dependency ID, a length-prefixed URL and an OCR stream ID. Each one exists on the wire only when
 * its flag is set, so the reader and WriteDescriptor test the same flags in the same order. The
 * parameterless constructor sets defaults for building a new descriptor.
 */
using System;
using System.Text;

namespace GarriTor.MP4Toolkit
{
    public class EsDescriptor : BaseDescriptor
    {
        public ushort ES_ID;
        public ushort DependsOn_ES_ID;
        public ushort OCR_ES_ID;
        public Byte StreamPriority = 0x10;  //=16 recommended
        public String URLString = "";
        public Boolean StreamDependenceFlag = false;
        public Boolean URLFlag = false;
        public Boolean OCRStreamFlag = false;
        public EsDescriptor(BaseDescriptor bd) : base(bd)
        {
            ES_ID = reader.ReadUShort();
            
            byte flags = reader.ReadByte();
            // Example: flags 0x90 sets StreamDependenceFlag (bit 7), clears the URL and OCR flags,
            // and leaves a priority of 0x10, that is 16.
            StreamDependenceFlag = ((flags >> 7) & 0x1) == 1;
            URLFlag = ((flags >> 6) & 0x1) == 1;
            OCRStreamFlag = ((flags >> 5) & 0x1) == 1;
            StreamPriority = (byte)(flags & 0x1f);
            if (StreamDependenceFlag)
            {
                DependsOn_ES_ID = reader.ReadUShort();
            }
            if (URLFlag)
            {
                // The URL carries a one-byte length prefix and no terminator, so the reader takes
                // at most 255 bytes.
                byte length = reader.ReadByte();
                byte[] buffer = reader.ReadBuffer(length);
                URLString = Encoding.UTF8.GetString(buffer);
            }
            if (OCRStreamFlag)
            {
                OCR_ES_ID = reader.ReadUShort();
            }
        }
        public EsDescriptor() :
            base(DescriptorTag.ES_DescrTag)
        {
            StreamPriority = 0x10;  //=16 recommended
            URLString = "";
        }
        public override MP4StreamWriter WriteDescriptor(MP4StreamWriter hostWriter)
        {
            MP4StreamWriter writer = new MP4StreamWriter();
            writer.WriteUShort(ES_ID);
            // Priority is masked to 5 bits so it cannot disturb the three flag bits set next.
            Byte flags = (Byte)(StreamPriority & 0x1F);
            Utility.SetBit(ref flags, 7, this.StreamDependenceFlag);
            Utility.SetBit(ref flags, 6, this.URLFlag);
            Utility.SetBit(ref flags, 5, this.OCRStreamFlag);
            writer.WriteByte(flags);
            if (this.StreamDependenceFlag)
            {
                writer.WriteUShort(this.DependsOn_ES_ID);
            }
            if (URLFlag)
            {
                // The length counts UTF-8 bytes, not characters, matching how the reader uses it
                // as a buffer size.
                int length = Utility.GetUTF8Length(URLString);
                writer.WriteByte((byte)length);
                // With an empty URL only the zero length byte is written.
                if (length > 0)
                {
                    writer.WriteStringUTF8(this.URLString);
                }
            }
            if (OCRStreamFlag)
            {
                writer.WriteUShort(OCR_ES_ID);
            }
            writer.ReadFrom(hostWriter);
            return (base.WriteDescriptor(writer));
        }
    }
}
