/*
 * Reads and writes the mvhd box. After the version-dependent times, time scale and duration come
 * fixed-point rate and volume, reserved space, a nine-word matrix, six predefined words and the
 * next track ID. New instances use version 0, time scale 1000, rate and volume 1, the default
 * matrix below and next track ID 1. Reading and writing branch on Version identically, with 64-bit
 * times and duration in version 1 and 32-bit ones otherwise.
 */
using System;

namespace GarriTor.MP4Toolkit
{
    public class MovieHeaderBox : FullBox
    {
        public ushort reserved;
        public DateTime CreationTime = DateTime.Now;
        public DateTime ModificationTime = DateTime.Now;
        /// <summary>
        /// With TimeScale 1000, durations are counted in thousandths of a second, so a 2.5 s
        /// Duration maps to 2500 units.
        /// </summary>
        public uint TimeScale = 1000;
        public TimeSpan Duration = TimeSpan.FromSeconds(0);
        public Double Rate = 1;
        public Double Volume = 1;
        public uint[] reserved2 = new uint[2];
        public uint[] Matrix = new uint[] {
            0x00010000, 0x0, 0x0, 0x0, 0x00010000, 0x0, 0x0, 0x0,
            0x40000000
        };
        public uint[] Predefined = new uint[6];
        public uint NextTrackID = 0x00000001;
        public MovieHeaderBox(Box box) : base(box)
        {
            if (Version == 1)
            {
                CreationTime = Utility.TimeSince1904(reader.ReadUint64());
                ModificationTime = Utility.TimeSince1904(reader.ReadUint64());
                TimeScale = reader.ReadUint();
                Duration = Utility.TimeSpanFromUint64(reader.ReadUint64(), TimeScale);
            }
            else
            {
                CreationTime = Utility.TimeSince1904(reader.ReadUint());
                ModificationTime = Utility.TimeSince1904(reader.ReadUint());
                TimeScale = reader.ReadUint();
                Duration = Utility.TimeSpanFromUint(reader.ReadUint(), TimeScale);
            }
            // Rate is 16.16 fixed point: 0x00010000 reads as 1.0 and 0x00018000 as 1.5.
            Rate = reader.ReadUint() / (double)0x10000;
            // Volume is 8.8 fixed point: 0x0100 reads as 1.0 and 0x0080 as 0.5.
            Volume = reader.ReadUShort() / 256.0;
            reserved = reader.ReadUShort();
            reserved2 = reader.ReadUintBuffer(2);
            // Matrix is read as nine 32-bit words and written back as stored, so it must keep nine
            // entries for the layout to hold.
            Matrix = reader.ReadUintBuffer(9);
            Predefined = reader.ReadUintBuffer(6);
            NextTrackID = reader.ReadUint();
        }
        public MovieHeaderBox() :
            base(BoxType.mvhd, 0, 0)
        {

        }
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
                // Version 0 keeps only the low 32 bits of the seconds and duration values.
                writer.WriteUint((uint)Utility.SecondsSince1904(CreationTime));
                writer.WriteUint((uint)Utility.SecondsSince1904(ModificationTime));
                writer.WriteUint(TimeScale);
                writer.WriteUint((uint)Utility.Uint64FromTimeSpan(Duration, TimeScale));
            }
            // Scaling back truncates toward zero, so a Rate of 1.5 writes 0x00018000 and a Volume
            // of 0.5 writes 0x0080.
            writer.WriteUint((uint)(Rate * 0x10000));
            writer.WriteUShort((ushort)(Volume * 256));
            // The reserved ushort, the two reserved words and the six predefined words are written
            // as zeros, not taken from the fields that were read.
            writer.WriteUShort(0);
            writer.FillUint(2, 0);
            writer.WriteUintBuffer(Matrix);
            writer.FillUint(6, 0);
            writer.WriteUint(NextTrackID);
            writer.ReadFrom(hostWriter);
            return (base.WriteBox(writer));
        }
    }
}
