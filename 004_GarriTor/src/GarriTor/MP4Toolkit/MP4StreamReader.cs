using System;
using System.IO;
using System.Text;

namespace GarriTor.MP4Toolkit
{
    /// <summary>
    /// Big-endian reads over a seekable stream, as the boxes and descriptors take their fields.
    /// </summary>
    public class MP4StreamReader
    {
        public Stream stream;

        public MP4StreamReader(Stream stream)
        {
            this.stream = stream;
        }

        public long Position
        {
            get { return stream.Position; }
            set { stream.Position = value; }
        }

        public long Length
        {
            get { return stream.Length; }
        }

        public byte[] ReadBuffer(long count)
        {
            byte[] buffer = new byte[count];
            stream.ReadExactly(buffer, 0, buffer.Length);
            return buffer;
        }

        public byte ReadByte()
        {
            int b = stream.ReadByte();
            if (b < 0)
                throw new EndOfStreamException();
            return (byte)b;
        }

        private ulong ReadBigEndian(int count)
        {
            byte[] buffer = ReadBuffer(count);
            ulong value = 0;
            foreach (byte b in buffer)
            {
                value = value << 8 | b;
            }
            return value;
        }

        public ushort ReadUShort()
        {
            return (ushort)ReadBigEndian(2);
        }

        public uint ReadUint24()
        {
            return (uint)ReadBigEndian(3);
        }

        public uint ReadUint()
        {
            return (uint)ReadBigEndian(4);
        }

        public int ReadInt()
        {
            return (int)ReadUint();
        }

        public ulong ReadUint64()
        {
            return ReadBigEndian(8);
        }

        public ushort[] ReadUShortBuffer(int count)
        {
            ushort[] values = new ushort[count];
            for (int i = 0; i < count; i++)
            {
                values[i] = ReadUShort();
            }
            return values;
        }

        public uint[] ReadUintBuffer(int count)
        {
            uint[] values = new uint[count];
            for (int i = 0; i < count; i++)
            {
                values[i] = ReadUint();
            }
            return values;
        }

        /// <summary>
        /// Reads count bytes as one character each, e.g. a four-character code.
        /// </summary>
        public string ReadString(int count)
        {
            return Encoding.Latin1.GetString(ReadBuffer(count));
        }

        /// <summary>
        /// Reads up to and including a zero byte; the string is the bytes before it.
        /// </summary>
        public string ReadZeroTerminatedUTF8()
        {
            return ReadZeroTerminatedUTF8Safe(int.MaxValue);
        }

        /// <summary>
        /// As ReadZeroTerminatedUTF8, but reads no more than maxLength bytes.
        /// </summary>
        public string ReadZeroTerminatedUTF8Safe(int maxLength)
        {
            return Encoding.UTF8.GetString(ReadZeroTerminatedByteArraySafe(maxLength));
        }

        /// <summary>
        /// Reads bytes up to and including a zero byte, or maxLength bytes if none comes first; the
        /// zero byte is not returned.
        /// </summary>
        public byte[] ReadZeroTerminatedByteArraySafe(int maxLength)
        {
            MemoryStream bytes = new MemoryStream();
            for (int i = 0; i < maxLength; i++)
            {
                byte b = ReadByte();
                if (b == 0)
                    break;
                bytes.WriteByte(b);
            }
            return bytes.ToArray();
        }

        public void Advance(long count)
        {
            stream.Seek(count, SeekOrigin.Current);
        }

        /// <summary>
        /// Reads the size bytes of a sample stored at offset.
        /// </summary>
        public byte[] GetSample(long offset, uint size)
        {
            stream.Position = offset;
            return ReadBuffer(size);
        }
    }
}
