/*
 * Serializes values most significant byte first and counts every byte in BytesWritten. All
 * fixed-width writers go through WriteBigEndian and then WriteBuffer, so the count stays exact
 * only while nothing writes to stream directly. Box writers build each payload in a fresh
 * memory-backed writer and splice it into another writer with ReadFrom. That splice is why the
 * parameterless constructor picks a MemoryStream.
 */
using System;
using System.IO;
using System.Text;

namespace GarriTor.MP4Toolkit
{
    /// <summary>
    /// Big-endian writes, as the boxes and descriptors put their fields. Writes go to a MemoryStream
    /// unless a stream is given.
    /// </summary>
    public class MP4StreamWriter
    {
        /// <summary>
        /// Public so callers can take the written bytes out. ReadFrom casts it to MemoryStream, so
        /// a writer built over any other stream cannot be the source of a ReadFrom.
        /// </summary>
        public Stream stream;

        /// <summary>
        /// Count of bytes written through this writer.
        /// </summary>
        public long BytesWritten { get; private set; }

        public MP4StreamWriter()
            : this(new MemoryStream())
        {
        }

        public MP4StreamWriter(Stream stream)
        {
            this.stream = stream;
        }

        public void WriteBuffer(byte[] buffer)
        {
            WriteBuffer(buffer, 0, buffer.Length);
        }

        public void WriteBuffer(byte[] buffer, int offset, int count)
        {
            stream.Write(buffer, offset, count);
            BytesWritten += count;
        }

        public void WriteByte(byte value)
        {
            stream.WriteByte(value);
            BytesWritten++;
        }

        /// <summary>
        /// Fills the buffer from its last byte backwards, taking the low byte of value each time:
        /// 0x0102 with count 3 gives 00 01 02. Bits above count bytes are dropped, so
        /// WriteUint24(0x01000005) writes 00 00 05.
        /// </summary>
        private void WriteBigEndian(ulong value, int count)
        {
            byte[] buffer = new byte[count];
            for (int i = count - 1; i >= 0; i--)
            {
                buffer[i] = (byte)value;
                value >>= 8;
            }
            WriteBuffer(buffer);
        }

        public void WriteShort(short value)
        {
            // A negative value keeps its two's-complement bits in the two bytes written: -2
            // becomes FF FE.
            WriteBigEndian((ushort)value, 2);
        }

        public void WriteUShort(ushort value)
        {
            WriteBigEndian(value, 2);
        }

        public void WriteUint24(uint value)
        {
            WriteBigEndian(value, 3);
        }

        public void WriteInt(int value)
        {
            // As with WriteShort, a negative value is written as its 32-bit two's complement: -1
            // becomes FF FF FF FF.
            WriteBigEndian((uint)value, 4);
        }

        public void WriteUint(uint value)
        {
            WriteBigEndian(value, 4);
        }

        public void WriteInt64(long value)
        {
            WriteBigEndian((ulong)value, 8);
        }

        public void WriteUint64(ulong value)
        {
            WriteBigEndian(value, 8);
        }

        public void WriteUShortBuffer(ushort[] values)
        {
            foreach (ushort value in values)
            {
                WriteUShort(value);
            }
        }

        public void WriteUintBuffer(uint[] values)
        {
            foreach (uint value in values)
            {
                WriteUint(value);
            }
        }

        public void WriteUint64Buffer(ulong[] values)
        {
            foreach (ulong value in values)
            {
                WriteUint64(value);
            }
        }

        /// <summary>
        /// A count of zero or below writes nothing.
        /// </summary>
        public void FillUint(int count, uint value)
        {
            for (int i = 0; i < count; i++)
            {
                WriteUint(value);
            }
        }

        public void FillBytes(int count, byte value)
        {
            for (int i = 0; i < count; i++)
            {
                WriteByte(value);
            }
        }

        /// <summary>
        /// Writes exactly length bytes, one per character: a longer string is cut, a shorter one padded
        /// with zeros.
        /// </summary>
        public void WriteString(string value, int length)
        {
            // The buffer starts zeroed, so a null value writes length zero bytes and a short value
            // is padded.
            byte[] buffer = new byte[length];
            if (value != null)
            {
                // Latin-1 gives one byte per character, so the cut at length counts characters.
                byte[] chars = Encoding.Latin1.GetBytes(value);
                Array.Copy(chars, buffer, Math.Min(chars.Length, length));
            }
            WriteBuffer(buffer);
        }

        public void WriteStringUTF8(string value)
        {
            WriteBuffer(Encoding.UTF8.GetBytes(value));
        }

        /// <summary>
        /// Writes the UTF-8 bytes and then one 0 byte. A null value writes only the 0 byte.
        /// </summary>
        public void WriteStringUTF8ZeroTerminated(string value)
        {
            if (value != null)
            {
                WriteStringUTF8(value);
            }
            WriteByte(0);
        }

        /// <summary>
        /// Appends everything written to another (memory) writer; a null writer adds nothing.
        /// </summary>
        public void ReadFrom(MP4StreamWriter other)
        {
            if (other == null)
                return;

            // GetBuffer can return an array longer than the data, so the copy is bounded by
            // Length. The copy starts at 0 whatever the other stream's Position is.
            MemoryStream ms = (MemoryStream)other.stream;
            WriteBuffer(ms.GetBuffer(), 0, (int)ms.Length);
        }
    }
}
