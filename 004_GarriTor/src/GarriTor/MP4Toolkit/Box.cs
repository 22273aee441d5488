using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace GarriTor.MP4Toolkit
{
    /// <summary>
    /// Base of every box. A box read from a stream starts as a header (size and type); parsing hands
    /// that header to the Box(Box) constructor of the class BoxHeaderUtility names for the type, and
    /// Parse then reads the children that follow the box's own fields. A box built for writing starts
    /// from its BoxType, and WriteBox puts the header before its fields and its children.
    /// </summary>
    public class Box
    {
        private BoxType type;

        /// <summary>
        /// The four-character code as read from or written to the stream.
        /// </summary>
        public uint ValueType;

        /// <summary>
        /// Size of the whole box, header included.
        /// </summary>
        public long Size;

        /// <summary>
        /// Size of the box after its header.
        /// </summary>
        public long SizeWithoutHeader;

        /// <summary>
        /// Stream position of the first byte after the header.
        /// </summary>
        protected long startPosition;

        public Box Parent;
        public List<Box> Children = new List<Box>();

        protected MP4StreamReader reader;

        private long debugPosition;

        public BoxType Type
        {
            get { return type; }
            set
            {
                type = value;
                ValueType = BoxHeaderUtility.GetHeaderValue(value);
            }
        }

        public Box()
        {
        }

        public Box(BoxType boxtype)
        {
            Type = boxtype;
        }

        /// <summary>
        /// Takes over the header read from the stream, so a typed box continues where the header ended.
        /// </summary>
        public Box(Box box)
        {
            type = box.type;
            ValueType = box.ValueType;
            Size = box.Size;
            SizeWithoutHeader = box.SizeWithoutHeader;
            startPosition = box.startPosition;
            Parent = box.Parent;
            reader = box.reader;
            debugPosition = startPosition;
        }

        /// <summary>
        /// Reads a box header at the reader's position: a 32-bit size, the type, and a 64-bit size when
        /// the first is 1. A size of 0 means the box runs to the end of the stream; a size smaller
        /// than the header is refused, as reading could not move on from it.
        /// </summary>
        protected Box(MP4StreamReader reader, Box parent)
        {
            this.reader = reader;
            Parent = parent;
            long boxStart = reader.Position;
            long size = reader.ReadUint();
            ValueType = reader.ReadUint();
            if (size == 1)
                size = (long)reader.ReadUint64();
            else if (size == 0)
                size = reader.Length - boxStart;
            type = BoxHeaderUtility.GetBoxType(ValueType);
            startPosition = reader.Position;
            if (size < startPosition - boxStart)
                throw new System.IO.InvalidDataException("Box size is smaller than its header");
            Size = size;
            SizeWithoutHeader = size - (startPosition - boxStart);
        }

        public long RemainingBytes()
        {
            return SizeWithoutHeader - (reader.Position - startPosition);
        }

        /// <summary>
        /// Reads the child boxes that fill the rest of this box. A child that is not supported
        /// (its constructor throws NotSupportedException) ends the reading of this box.
        /// </summary>
        public virtual bool Parse()
        {
            while (RemainingBytes() >= 8)
            {
                Box child;
                try
                {
                    child = ReadChildBox();
                }
                catch (NotSupportedException ex)
                {
                    Debug.WriteLine(ex.Message);
                    return false;
                }
                AddChild(child);
            }
            return true;
        }

        /// <summary>
        /// Reads one box at the reader's position as the class its type maps to, with its children,
        /// and leaves the reader at the box's end.
        /// </summary>
        protected Box ReadChildBox()
        {
            Box header = new Box(reader, this);
            long end = header.startPosition + header.SizeWithoutHeader;
            try
            {
                Box child = Utility.CreateBox(BoxHeaderUtility.GetBoxObjectType(header), header);
                child.Parse();
                return child;
            }
            finally
            {
                reader.Position = end;
            }
        }

        public void AddChild(Box box)
        {
            box.Parent = this;
            Children.Add(box);
        }

        /// <summary>
        /// First direct child of exactly type T.
        /// </summary>
        public T FindChild<T>() where T : Box
        {
            foreach (Box child in Children)
            {
                if (child.GetType() == typeof(T))
                    return (T)child;
            }
            return null;
        }

        /// <summary>
        /// First box of exactly type T below this one, searched depth first.
        /// </summary>
        public T FindChildFull<T>() where T : Box
        {
            foreach (Box child in Children)
            {
                if (child.GetType() == typeof(T))
                    return (T)child;
                T found = child.FindChildFull<T>();
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// First box of type T or a type derived from it below this one, searched depth first.
        /// </summary>
        public T FindChildFullSubClassed<T>() where T : Box
        {
            foreach (Box child in Children)
            {
                if (child is T)
                    return (T)child;
                T found = child.FindChildFullSubClassed<T>();
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// Searches below this box, then below each parent in turn up to the root.
        /// </summary>
        public T FindParentOrChild<T>() where T : Box
        {
            for (Box box = this; box != null; box = box.Parent)
            {
                T found = box.FindChildFull<T>();
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// Writes the header, then hostWriter's bytes (the fields of the derived boxes), then the
        /// children. A box larger than 32 bits allow gets the 64-bit size form.
        /// </summary>
        public virtual MP4StreamWriter WriteBox(MP4StreamWriter hostWriter)
        {
            MP4StreamWriter content = new MP4StreamWriter();
            content.ReadFrom(hostWriter);
            foreach (Box child in Children)
            {
                content.ReadFrom(child.WriteBox(new MP4StreamWriter()));
            }

            MP4StreamWriter writer = new MP4StreamWriter();
            long size = content.BytesWritten + 8;
            if (size > uint.MaxValue)
            {
                writer.WriteUint(1);
                writer.WriteUint(ValueType);
                writer.WriteUint64((ulong)(size + 8));
            }
            else
            {
                writer.WriteUint((uint)size);
                writer.WriteUint(ValueType);
            }
            writer.ReadFrom(content);
            return writer;
        }

        /// <summary>
        /// Notes where the box's own reading starts, for VerifyDebugData.
        /// </summary>
        public void ReadDebugData()
        {
            debugPosition = reader.Position;
        }

        public void VerifyDebugData()
        {
            VerifyDebugData(GetType().Name);
        }

        /// <summary>
        /// Reports, on the debug output, a box whose reading did not end at the box's end.
        /// </summary>
        public void VerifyDebugData(string name)
        {
            if (RemainingBytes() != 0)
            {
                Debug.WriteLine(String.Format("{0} ({1}): read {2} bytes from {3}, {4} left in the box",
                    name, Utility.CreateStringFromTypeValue(ValueType), reader.Position - debugPosition, debugPosition, RemainingBytes()));
            }
        }
    }
}
