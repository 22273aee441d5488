/*
 * Reads and writes the track header: timestamps, track ID, duration, layer, group, volume, matrix
 * and display size, plus three enable flags carried in the FullBox flags. Duration is stored in
 * ticks of the movie header's TimeScale, so both parsing and writing need the MovieHeaderBox,
 * which is kept in MovieHeader once found. Version 1 uses 64-bit creation, modification and
 * duration fields and any other version uses 32-bit ones; the rest of the layout is the same.
 * Width and Height are held as doubles and converted from and to fixed point with 16 fractional
 * bits.
 */
using System;

namespace GarriTor.MP4Toolkit
{
    public class TrackHeaderBox : FullBox
    {
        /// <summary>
        /// These defaults matter only for boxes built in code; parsing overwrites every one of
        /// them.
        /// </summary>
        public DateTime CreationTime = DateTime.Now;
        public DateTime ModificationTime = DateTime.Now;
        public UInt32 TrackID;
        public UInt32 reserved;
        public TimeSpan Duration = TimeSpan.FromSeconds(0);
        public UInt32[] reserved2 = new UInt32[2];
        public UInt16 Layer;
        public UInt16 Alternate_Group;
        public UInt16 Volume = 0x0100;
        public UInt16 reserved3;
        public UInt32[] Matrix = new UInt32[] { 0x00010000, 0, 0, 0, 0x00010000, 0, 0, 0, 0x40000000 };
        public double Width;
        public double Height;

        public Boolean TrackEnabled = true;
        public Boolean TrackInMovie = true;
        public Boolean TrackInPreview = true;

        /// <summary>
        /// Set during parsing; for boxes built in code it stays null until WriteBox looks it up.
        /// </summary>
        internal MovieHeaderBox MovieHeader;

        /// <summary>
        /// The duration is counted in the movie header's TimeScale, so the mvhd before this box is
        /// looked up first.
        /// </summary>
        public TrackHeaderBox(Box box)
            : base(box)
        {
            MovieHeader = FindParentOrChild<MovieHeaderBox>();
            // Bits 0, 1 and 2 of the flags become the three booleans, and WriteBox rebuilds the
            // flags from them.
            TrackEnabled = Utility.IsBitSet(Flags, 0);
            TrackInMovie = Utility.IsBitSet(Flags, 1);
            TrackInPreview = Utility.IsBitSet(Flags, 2);
            // Version 1 reads 8-byte times and duration; any other version reads 4-byte ones.
            if (Version == 1)
            {
                CreationTime = Utility.TimeSince1904(reader.ReadUint64());
                ModificationTime = Utility.TimeSince1904(reader.ReadUint64());
                TrackID = reader.ReadUint();
                reserved = reader.ReadUint();
                Duration = Utility.TimeSpanFromUint64(reader.ReadUint64(), MovieHeader.TimeScale);
            }
            else
            {
                CreationTime = Utility.TimeSince1904(reader.ReadUint());
                ModificationTime = Utility.TimeSince1904(reader.ReadUint());
                TrackID = reader.ReadUint();
                reserved = reader.ReadUint();
                Duration = Utility.TimeSpanFromUint(reader.ReadUint(), MovieHeader.TimeScale);
            }
            reserved2 = reader.ReadUintBuffer(2);
            Layer = reader.ReadUShort();
            Alternate_Group = reader.ReadUShort();
            Volume = reader.ReadUShort();
            reserved3 = reader.ReadUShort();
            Matrix = reader.ReadUintBuffer(9);
            // The value is divided by 65536, e.g. 0x01400000 (20,971,520) becomes 320.0.
            Width = reader.ReadUint() / 65536.0;
            Height = reader.ReadUint() / 65536.0;
        }

        public TrackHeaderBox()
            : base(BoxType.tkhd, 0, 0)
        {
            
        }

        public TrackHeaderBox(Byte Version, UInt32 Flags)
            : base(BoxType.tkhd, Version, Flags)
        {
            
        }

        public override MP4StreamWriter WriteBox(MP4StreamWriter hostWriter)
        {
            // The flags are cleared before the three booleans are set again, so no other flag bit
            // is written even if a constructor supplied it.
            Flags = 0;

            Utility.SetBit(ref Flags, 0, TrackEnabled);
            Utility.SetBit(ref Flags, 1, TrackInMovie);
            Utility.SetBit(ref Flags, 2, TrackInPreview);

            MP4StreamWriter dataWriter = new MP4StreamWriter();

            // The lookup depends on where the box sits in the tree; if no movie header is found,
            // writing stops with an exception.
            if (MovieHeader == null)
            {
                MovieHeader = FindParentOrChild<MovieHeaderBox>();
                if (MovieHeader == null)
                    throw new Exception("Cannot find MovieHeaderBox box _'_'_");
            }

            if (Version == 1)
            {
                dataWriter.WriteUint64(Utility.SecondsSince1904(CreationTime));
                dataWriter.WriteUint64(Utility.SecondsSince1904(ModificationTime));
                dataWriter.WriteUint(TrackID);
                // The reserved word is written as 0 whatever the field holds, while reserved2 and
                // reserved3 are written as stored.
                dataWriter.WriteUint(0);
                dataWriter.WriteUint64(Utility.Uint64FromTimeSpan(Duration, MovieHeader.TimeScale));
            }
            else
            {
                dataWriter.WriteUint((UInt32)Utility.SecondsSince1904(CreationTime));
                dataWriter.WriteUint((UInt32)Utility.SecondsSince1904(ModificationTime));
                dataWriter.WriteUint(TrackID);
                dataWriter.WriteUint(0);
                dataWriter.WriteUint((UInt32)Utility.Uint64FromTimeSpan(Duration, MovieHeader.TimeScale));
            }

            dataWriter.WriteUintBuffer(reserved2);
            dataWriter.WriteUShort(Layer);
            dataWriter.WriteUShort(Alternate_Group);
            dataWriter.WriteUShort(Volume);
            dataWriter.WriteUShort(reserved3);
            dataWriter.WriteUintBuffer(Matrix);
            // This is the inverse of the parse, e.g. 320.0 becomes 20,971,520; any fraction finer
            // than 1/65536 is dropped by the cast.
            dataWriter.WriteUint((UInt32)(Width * 65536));
            dataWriter.WriteUint((UInt32)(Height * 65536));
            dataWriter.ReadFrom(hostWriter);

            return base.WriteBox(dataWriter);
        }
    }
}
