/*
 * Serializes values into a caller-owned byte array in big-endian order. Each call writes at the
 * ref index and advances it by the bytes written, so calls chain without tracking positions. The
 * 16-, 24- and 32-bit writers build on each other: each emits its top byte and delegates the rest.
 * The FLV-prefixed methods write a one-byte type marker before the value. No bounds are checked
 * here, so writing past the array end throws from the array access or the copy.
 */
namespace GarriTor.Writer
{
    using System;

    internal static class FLVHelper
    {
        public static void Write(byte[] buffer, ref uint index, byte token)
        {
            buffer[index++] = token;
        }

        public static void Write(byte[] buffer, ref uint index, char token)
        {
            Write(buffer, ref index, (byte)token);
        }

        public static void Write(byte[] buffer, ref uint index, byte[] token)
        {
            Buffer.BlockCopy(token, 0, buffer, (int)index, token.Length);
            index += (uint)token.Length;
        }

        public static void Write(byte[] buffer, ref uint index, byte[] token, int offset)
        {
            // Copies only the tail of token from offset to its end; an offset equal to the length
            // writes nothing and leaves index unchanged.
            Buffer.BlockCopy(token, offset, buffer, (int)index, token.Length - offset);
            index += (uint)(token.Length - offset);
        }

        public static void Write(byte[] buffer, ref uint index, double token)
        {
            // Writing the high 32 bits first keeps big-endian order, e.g. 1.0 becomes 3F F0 00 00
            // 00 00 00 00.
            long bits = BitConverter.DoubleToInt64Bits(token);
            Write32(buffer, ref index, (int)(bits >> 0x20));
            Write32(buffer, ref index, (int)bits);
        }

        public static void Write(byte[] buffer, ref uint index, int token)
        {
            Write32(buffer, ref index, token);
        }

        public static void Write(byte[] buffer, ref uint index, string token)
        {
            // Each char is cast to a byte, so only its low 8 bits are kept and exactly one byte
            // per char is written.
            foreach (char ch in token)
            {
                Write(buffer, ref index, ch);
            }
        }

        public static void Write16(byte[] buffer, ref uint index, int token)
        {
            // Example: 0x1234 writes 0x12 then 0x34 and advances index by 2; bits above 16 are
            // dropped.
            Write(buffer, ref index, (byte)((token >> 8) & 0xff));
            Write(buffer, ref index, (byte)(token & 0xff));
        }

        public static void Write24(byte[] buffer, ref uint index, int token)
        {
            Write(buffer, ref index, (byte)((token >> 0x10) & 0xff));
            Write16(buffer, ref index, token);
        }

        public static void Write32(byte[] buffer, ref uint index, int token)
        {
            Write(buffer, ref index, (byte)((token >> 0x18) & 0xff));
            Write24(buffer, ref index, token);
        }

        public static void WriteArrayKeyFLVString(byte[] buffer, ref uint index, string token)
        {
            // The length prefix counts chars, matching the one byte per char written below; unlike
            // WriteFLVString there is no type marker.
            Write16(buffer, ref index, token.Length);
            Write(buffer, ref index, token);
        }

        public static void WriteFLVBool(byte[] buffer, ref uint index, bool token)
        {
            // Marker 1 then a single 0 or 1 byte, two bytes in total.
            Write(buffer, ref index, (byte)1);
            Write(buffer, ref index, (byte)(token ? 1 : 0));
        }

        public static void WriteFLVDouble(byte[] buffer, ref uint index, double token)
        {
            // Marker 0 followed by the 8-byte big-endian double, nine bytes in total.
            Write(buffer, ref index, (byte)0);
            Write(buffer, ref index, token);
        }

        public static void WriteFLVString(byte[] buffer, ref uint index, string token)
        {
            // Marker 2, then the two-byte char count, then one byte per char.
            Write(buffer, ref index, (byte)2);
            Write16(buffer, ref index, token.Length);
            Write(buffer, ref index, token);
        }
    }
}
