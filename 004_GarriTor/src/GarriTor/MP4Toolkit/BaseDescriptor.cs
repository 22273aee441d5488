using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace GarriTor.MP4Toolkit
{
    /// <summary>
    /// Tags of the descriptors of the ES descriptor family (ISO/IEC 14496-1).
    /// </summary>
    public enum DescriptorTag : byte
    {
        ES_DescrTag = 0x03,
        DecConfigDescriptor = 0x04,
        DecSpecificInfoTag = 0x05,
        SLConfigDescrTag = 0x06,
    }

    /// <summary>
    /// Base of the descriptors. The header is a tag byte and a size of one to four bytes, seven bits
    /// each, high bit set on all but the last. Read descriptors go through this header to the
    /// BaseDescriptor constructor of the class their tag names (a descriptor of another tag is kept
    /// as its header only); Parse reads the child descriptors that follow the descriptor's own fields.
    /// </summary>
    public class BaseDescriptor
    {
        private static Dictionary<DescriptorTag, Type> descriptorsMapping = new Dictionary<DescriptorTag, Type>
        {
            {DescriptorTag.ES_DescrTag, typeof(EsDescriptor)},
            {DescriptorTag.DecConfigDescriptor, typeof(DecoderConfigDescriptor)},
            {DescriptorTag.DecSpecificInfoTag, typeof(DecoderSpecificInfo)},
            {DescriptorTag.SLConfigDescrTag, typeof(SLConfigDescriptor)},
        };

        public DescriptorTag Tag;

        /// <summary>
        /// Size of the descriptor after its header.
        /// </summary>
        public long Size;

        public BaseDescriptor Parent;
        public List<BaseDescriptor> Children = new List<BaseDescriptor>();

        protected MP4StreamReader reader;

        private long startPosition;
        private int headerSize;
        private long debugPosition;

        public BaseDescriptor(DescriptorTag tag)
        {
            Tag = tag;
        }

        /// <summary>
        /// Reads a descriptor header at the reader's position.
        /// </summary>
        public BaseDescriptor(MP4StreamReader reader)
        {
            this.reader = reader;
            long start = reader.Position;
            Tag = (DescriptorTag)reader.ReadByte();
            byte b;
            int count = 0;
            do
            {
                b = reader.ReadByte();
                Size = Size << 7 | (long)(b & 0x7F);
                count++;
            }
            while ((b & 0x80) != 0 && count < 4);
            startPosition = reader.Position;
            headerSize = (int)(startPosition - start);
            debugPosition = startPosition;
        }

        public BaseDescriptor(BaseDescriptor bd)
        {
            Tag = bd.Tag;
            Size = bd.Size;
            Parent = bd.Parent;
            reader = bd.reader;
            startPosition = bd.startPosition;
            headerSize = bd.headerSize;
            debugPosition = bd.debugPosition;
        }

        /// <summary>
        /// Length of the header (tag and size bytes) the descriptor was read with.
        /// </summary>
        public int Size_BoxHeader()
        {
            return headerSize;
        }

        public long RemainingBytes()
        {
            return Size - (reader.Position - startPosition);
        }

        /// <summary>
        /// Reads the child descriptors that fill the rest of this descriptor, leaving the reader at
        /// its end.
        /// </summary>
        public virtual bool Parse()
        {
            while (RemainingBytes() >= 2)
            {
                BaseDescriptor header = new BaseDescriptor(reader);
                header.Parent = this;
                long end = header.startPosition + header.Size;
                Type t;
                BaseDescriptor child = header;
                if (descriptorsMapping.TryGetValue(header.Tag, out t))
                {
                    child = Utility.CreateDescriptor(t, header);
                    child.Parse();
                }
                reader.Position = end;
                AddChild(child);
            }
            return true;
        }

        public void AddChild(BaseDescriptor descriptor)
        {
            descriptor.Parent = this;
            Children.Add(descriptor);
        }

        /// <summary>
        /// First descriptor of exactly type T below this one, searched depth first.
        /// </summary>
        public T FindChildAll<T>() where T : BaseDescriptor
        {
            foreach (BaseDescriptor child in Children)
            {
                if (child.GetType() == typeof(T))
                    return (T)child;
                T found = child.FindChildAll<T>();
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// Writes the header, then hostWriter's bytes (the fields of the derived descriptor), then
        /// the children.
        /// </summary>
        public virtual MP4StreamWriter WriteDescriptor(MP4StreamWriter hostWriter)
        {
            MP4StreamWriter content = new MP4StreamWriter();
            content.ReadFrom(hostWriter);
            foreach (BaseDescriptor child in Children)
            {
                content.ReadFrom(child.WriteDescriptor(new MP4StreamWriter()));
            }

            MP4StreamWriter writer = new MP4StreamWriter();
            writer.WriteByte((byte)Tag);
            long size = content.BytesWritten;
            int count = 1;
            while (count < 4 && (size >> (7 * count)) != 0)
            {
                count++;
            }
            for (int i = count - 1; i >= 0; i--)
            {
                writer.WriteByte((byte)((int)((size >> (7 * i)) & 0x7F) | (i > 0 ? 0x80 : 0)));
            }
            writer.ReadFrom(content);
            return writer;
        }

        public void ReadDebugData()
        {
            debugPosition = reader.Position;
        }

        /// <summary>
        /// Reports, on the debug output, a descriptor whose reading did not end at its end.
        /// </summary>
        public void VerifyDebugData()
        {
            if (RemainingBytes() != 0)
            {
                Debug.WriteLine(String.Format("{0}: read {1} bytes from {2}, {3} left in the descriptor",
                    GetType().Name, reader.Position - debugPosition, debugPosition, RemainingBytes()));
            }
        }
    }
}
