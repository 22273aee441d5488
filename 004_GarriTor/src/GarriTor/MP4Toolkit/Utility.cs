/*
 * Helpers for the MP4 code. They pack four characters into a big-endian uint type code and back,
 * test and set bits, and measure UTF-8 byte length. They also convert between seconds counted from
 * Epoch1904 and DateTime, and between timescale units and TimeSpan. Reflection helpers build Box
 * and BaseDescriptor subclasses through a constructor that takes a parent object.
 */
using System;
using System.Text;

namespace GarriTor.MP4Toolkit
{
    public class Utility
    {
        internal static readonly DateTime Epoch1904 = new DateTime(1904, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// The cast keeps only the low 8 bits, so only characters below 256 map unchanged.
        /// </summary>
        public static byte ToByte(char c)
        {
            return (byte)c;
        }

        /// <summary>
        /// The first character becomes the most significant byte: ('a','b','c','d') gives
        /// 0x61626364.
        /// </summary>
        public static uint CreateType(char c1, char c2, char c3, char c4)
        {
            return (uint)ToByte(c1) << 24 |
            (uint)ToByte(c2) << 16 |
            (uint)ToByte(c3) << 8 |
            ToByte(c4);
        }

        /// <summary>
        /// Inverse of CreateType, most significant byte first.
        /// </summary>
        public static char[] CreateCharFromTypeValue(uint value)
        {
            return new char[] {    (char)((value >> 24) & 0xFF),
                                   (char)((value >> 16) & 0xFF),
                                   (char)((value >> 8) & 0xFF),
                                   (char)((value) & 0xFF)
                               };
        }

        public static string CreateStringFromTypeValue(uint value)
        {
            char[] chars = CreateCharFromTypeValue(value);
            return string.Format("{0}{1}{2}{3}", chars[0], chars[1], chars[2], chars[3]);
        }


        /// <summary>
        /// bitnum 0 is the least significant bit, so IsBitSet(0x05, 2) is true.
        /// </summary>
        public static bool IsBitSet(byte value, int bitnum)
        {
            int mask = 1 << bitnum;
            return ((value & mask) == mask);
        }
        public static bool IsBitSet(uint value, int bitnum)
        {
            int mask = 1 << bitnum;
            return ((value & mask) == mask);
        }
        /// <summary>
        /// True only when every bit of mask is set in value; a mask of 0 always gives true.
        /// </summary>
        public static bool IsMaskPresent(uint value, int mask)
        {
            return ((value & mask) == mask);
        }

        /// <summary>
        /// Only ORs the bit in; with isSet false the value is left as it was.
        /// </summary>
        public static void SetBit(ref byte value, int bitnum, bool isSet)
        {
            value |= (byte) ((isSet ? 1 : 0) << bitnum);
        }

        public static void SetBit(ref uint value, int bitnum, bool isSet)
        {
            value |= (uint)((isSet ? 1 : 0) << bitnum);
        }

        public static int GetUTF8Length(string str)
        {
            if (str == null)
                return 0;

            return Encoding.UTF8.GetBytes(str).Length;
        }


        public static DateTime TimeSince1904(ulong seconds)
        {
            return Epoch1904.Add(TimeSpan.FromSeconds(seconds));
        }
        public static ulong SecondsSince1904(DateTime date)
        {
            // The cast drops any fractional second.
            return (ulong)(date - Epoch1904).TotalSeconds;
        }


        public static TimeSpan TimeSpanFromUint64(ulong TimelineTicks, uint Scale)
        {
            // Converts units of 1/Scale second to 100 ns ticks by multiplying before dividing:
            // 90000 units at scale 90000 give 10,000,000 ticks, one second. A Scale of 0 throws on
            // the division.
            long ticks = (long)((TimelineTicks * 1000 * (ulong)TimeSpan.TicksPerMillisecond) / Scale);
            return TimeSpan.FromTicks(ticks);
        }
        public static TimeSpan TimeSpanFromUint(uint TimelineTicks, uint Scale)
        {
            return TimeSpanFromUint64(TimelineTicks, Scale);
        }
        public static ulong Uint64FromTimeSpan(TimeSpan span, uint Scale)
        {
            // Rounds to the nearest unit: 1.5 s at scale 1000 gives 1500.
            return (ulong)Math.Round(span.TotalMilliseconds * Scale / 1000);
        }

        public static T CreateBoxInstance<T>(Box paramBox) where T : Box, new()
        {
            return Activator.CreateInstance(typeof(T), paramBox) as T;
        }

        public static Box CreateBox(Type t, Box paramBox)
        {
            try
            {
                return Activator.CreateInstance(t, paramBox) as Box;
            }
            catch (Exception ex)
            {
                // Activator wraps a constructor's exception, so the inner one is rethrown to
                // surface the real error.
                throw ex.InnerException;
            }
        }

        public static BaseDescriptor CreateDescriptor(Type t, BaseDescriptor paramDesc)
        {
            return Activator.CreateInstance(t, paramDesc) as BaseDescriptor;
        }
    }
}
