/*
 * Reads and writes the mdhd box: creation and modification times, a time scale, a duration in
 * time-scale units, a packed language code and a predefined word. Version 1 stores the times and
 * duration in 64 bits; any other version uses 32 bits. Times pass through Utility's 1904-based
 * helpers. Duration is kept as a TimeSpan and converted to and from units with TimeScale. New
 * instances default both times to now and the language to und.
 */
using System;

namespace GarriTor.MP4Toolkit
{
    public class MediaHeaderBox : FullBox
    {
        public DateTime CreationTime = DateTime.Now;
        public DateTime ModificationTime = DateTime.Now;
        /// <summary>
        /// TimeScale starts at 0 on new instances, so callers set it before a Duration is converted
        /// for writing.
        /// </summary>
        public uint TimeScale;
        public TimeSpan Duration = TimeSpan.FromSeconds(0);
        /// <summary>
        /// Each letter is stored as its code minus 0x60 in 5 bits, first letter highest. So u (21),
        /// n (14), d (4) give 21&lt;&lt;10 | 14&lt;&lt;5 | 4 = 21956.
        /// </summary>
        public ushort Language = (ushort)(('u' - 0x60) << 10 | ('n' - 0x60) << 5 | ('d' - 0x60));
        public ushort Predefined;
        public MediaHeaderBox(Box box) : base(box)
        {
            ReadDebugData();
            if (Version == 1)
            {
                CreationTime = Utility.TimeSince1904(reader.ReadUint64());
                ModificationTime = Utility.TimeSince1904(reader.ReadUint64());
                TimeScale = reader.ReadUint();
                // Duration is converted with the TimeScale read just before it. Example: 90000
                // units at TimeScale 90000 is one second.
                Duration = Utility.TimeSpanFromUint64(reader.ReadUint64(), TimeScale);
            }
            else
            {
                CreationTime = Utility.TimeSince1904(reader.ReadUint());
                ModificationTime = Utility.TimeSince1904(reader.ReadUint());
                TimeScale = reader.ReadUint();
                Duration = Utility.TimeSpanFromUint(reader.ReadUint(), TimeScale);
            }
            Language = reader.ReadUShort();
            Predefined = reader.ReadUShort();
            VerifyDebugData();
        }
        public MediaHeaderBox(byte Version) :
            base(BoxType.mdhd, Version, 0)
        {

        }
        /// <summary>
        /// Writing branches on Version exactly as the reader does, so the widths match on a round
        /// trip.
        /// </summary>
        public override MP4StreamWriter WriteBox(MP4StreamWriter hostWriter)
        {
            MP4StreamWriter writer = new MP4StreamWriter();
            if (Version == 1)
            {
                writer.WriteUint64(Utility.SecondsSince1904(CreationTime));
                writer.WriteUint64(Utility.SecondsSince1904(ModificationTime));
                writer.WriteUint(TimeScale);
                writer.WriteUint64(Utility.Uint64FromTimeSpan(Duration, TimeScale));
            }
            else
            {
                // In version 0 the 64-bit values are cast down, keeping only their low 32 bits.
                writer.WriteUint((uint)Utility.SecondsSince1904(CreationTime));
                writer.WriteUint((uint)Utility.SecondsSince1904(ModificationTime));
                writer.WriteUint(TimeScale);
                writer.WriteUint((uint)Utility.Uint64FromTimeSpan(Duration, TimeScale));
            }
            writer.WriteUShort(Language);
            writer.WriteUShort(Predefined);
            writer.ReadFrom(hostWriter);
            return (base.WriteBox(writer));
        }
    }
}
