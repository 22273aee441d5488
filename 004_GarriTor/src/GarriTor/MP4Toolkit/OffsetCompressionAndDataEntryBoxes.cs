/*
 * Box types for 32- and 64-bit chunk offset tables, composition offsets, composition-to-decode
 * shifts, a zlib-compressed movie header and data-entry references. Each reading constructor
 * continues from the Box it is given and pulls fields from reader in file order. Each WriteBox
 * builds its payload in a new memory writer, appends the caller's hostWriter, and passes the
 * result to the base class. CompressedMovieDataBox inflates its payload while it is constructed
 * and replaces reader with one over the inflated bytes, so reads made later through this box see
 * uncompressed data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using ComponentAce.Compression.Libs.zlib;

namespace GarriTor.MP4Toolkit
{
    public class ChunkLargeOffsetBox : FullBox
    {
        public ulong[] ChunkOffsets;

        public ChunkLargeOffsetBox(Box box)
            : base(box)
        {
            uint entry_count = reader.ReadUint();
            ChunkOffsets = new ulong[entry_count];
            // Each offset is a 64-bit big-endian value; entry_count alone sets how many are read.
            for (int i = 0; i < entry_count; i++)
                ChunkOffsets[i] = reader.ReadUint64();
        }

        /// <summary>
        /// chunk is a zero-based array index. Any index at or past the number of offsets throws.
        /// </summary>
        public ulong GetOffset(ulong chunk)
        {
            if ((ulong)ChunkOffsets.LongLength <= chunk)
                throw new Exception("Chunk index out of range.");

			return ChunkOffsets[chunk];
        }

        public override MP4StreamWriter WriteBox(MP4StreamWriter hostWriter)
        {
            MP4StreamWriter osm = new MP4StreamWriter();

            // The count is written as 32 bits, matching the 32-bit entry_count read by the
            // constructor.
            osm.WriteUint((uint)ChunkOffsets.LongLength);
            osm.WriteUint64Buffer(ChunkOffsets);

            osm.ReadFrom(hostWriter);

            return base.WriteBox(osm);
        }
    }

    public class ChunkOffsetBox : FullBox
    {
        /// <summary>
        /// Initialized here so a box made with the version constructor starts empty and writes a
        /// count of 0.
        /// </summary>
        public List<uint> ChunkOffsets= new List<uint>();

        public ChunkOffsetBox(Box box)
            : base(box)
        {
            uint entry_count = reader.ReadUint();
            ChunkOffsets.AddRange(reader.ReadUintBuffer((int)entry_count));
        }

        public ChunkOffsetBox(byte Version)
            : base(BoxType.stco, Version, 0)
        {

        }

        /// <summary>
        /// Zero-based like ChunkLargeOffsetBox.GetOffset: index 3 of a three-entry table throws.
        /// </summary>
        public uint GetOffset(uint chunk)
        {
            if (ChunkOffsets.Count <= chunk)
                throw new Exception("Chunk index out of range.");

			return ChunkOffsets[(int)chunk];
        }

        public override MP4StreamWriter WriteBox(MP4StreamWriter hostWriter)
        {
            MP4StreamWriter osm = new MP4StreamWriter();

            osm.WriteUint((uint)ChunkOffsets.LongCount());
            osm.WriteUintBuffer(ChunkOffsets.ToArray());

            osm.ReadFrom(hostWriter);

            return base.WriteBox(osm);
        }
    }

    public class CompositionOffsetBox : FullBox
    {
        public List<CompositionOffsetEntry> CompositionOffsetEntries = new List<CompositionOffsetEntry>();

        public CompositionOffsetBox(Box box)
            : base(box)
        {
            uint entry_count = reader.ReadUint();

            // Each entry is two 32-bit values, 8 bytes, so a count larger than RemainingBytes()/8
            // is rejected before any entry is read. The ulong arithmetic keeps the product from
            // wrapping: 0x20000000 * 8 is 2^32, which would be 0 in uint.
            if ((ulong)entry_count * 8 > (ulong)RemainingBytes())
                throw new Exception("Entry count exceeds box size.");

            for (int i = 0; i < entry_count; i++)
            {
                CompositionOffsetEntry entry = new CompositionOffsetEntry();

                entry.SampleCount = reader.ReadUint();
                entry.SampleOffset = reader.ReadUint();

                CompositionOffsetEntries.Add(entry);
            }
        }

        public CompositionOffsetBox(byte Version)
            : base(BoxType.ctts, Version, 0)
        {

        }

        public override MP4StreamWriter WriteBox(MP4StreamWriter hostWriter)
        {
            MP4StreamWriter osm = new MP4StreamWriter();

            osm.WriteUint((uint)CompositionOffsetEntries.LongCount());

            foreach (CompositionOffsetEntry entry in CompositionOffsetEntries)
            {
                osm.WriteUint(entry.SampleCount);
                osm.WriteUint(entry.SampleOffset);
            }

            osm.ReadFrom(hostWriter);

            return base.WriteBox(osm);
        }
    }

    /// <summary>
    /// One run of the table: SampleCount consecutive samples that share SampleOffset, both stored
    /// as 32 bits.
    /// </summary>
    public class CompositionOffsetEntry
    {
        public uint SampleCount;
        public uint SampleOffset;
    }

    public class CompositionToDecodeBox : FullBox
    {
        /// <summary>
        /// Five signed 32-bit fields, read with ReadInt and written with WriteInt in the order
        /// declared.
        /// </summary>
        public int CompositionToDTSShift;
        public int LeastDecodeToDisplayDelta;
        public int GreatestDecodeToDisplayDelta;
        public int DisplayStartTime;
        public int DisplayEndTime;

        public CompositionToDecodeBox(Box box)
            : base(box)
        {
            CompositionToDTSShift = reader.ReadInt();
            LeastDecodeToDisplayDelta = reader.ReadInt();
            GreatestDecodeToDisplayDelta = reader.ReadInt();
            DisplayStartTime = reader.ReadInt();
            DisplayEndTime = reader.ReadInt();
        }

        /// <summary>
        /// Builds an empty box of version 0 and flags 0 with all five fields at 0.
        /// </summary>
        public CompositionToDecodeBox()
            : base(BoxType.cslg, 0, 0)
        {

        }

        public override MP4StreamWriter WriteBox(MP4StreamWriter hostWriter)
        {
            MP4StreamWriter osm = new MP4StreamWriter();

            osm.WriteInt(CompositionToDTSShift);
            osm.WriteInt(LeastDecodeToDisplayDelta);
            osm.WriteInt(GreatestDecodeToDisplayDelta);
            osm.WriteInt(DisplayStartTime);
            osm.WriteInt(DisplayEndTime);

            osm.ReadFrom(hostWriter);

            return base.WriteBox(osm);
        }
    }

    public class CompressedMovieBox : Box
    {

        public CompressedMovieBox(Box box) : base(box) { }
    }

    public class CompressedMovieDataBox : Box
    {

        public uint UncompressedSize;

        public CompressedMovieDataBox(Box box)
            : base(box)
        {
            // The payload is a 32-bit uncompressed size followed by the compressed bytes, which
            // run to the end of the box.
            UncompressedSize = reader.ReadUint();

            byte[] data = reader.ReadBuffer(RemainingBytes());
            // The box is re-described to match the new reader: it declares UncompressedSize bytes
            // and starts at position 0.
            this.SizeWithoutHeader = UncompressedSize;
            startPosition = 0;

            data = Decompress(data);
            reader = new MP4StreamReader(new MemoryStream(data));
        }

        /// <summary>
        /// Copies in reads of up to 2000 bytes until Read returns 0, then flushes the output.
        /// </summary>
        private void CopyStream(System.IO.Stream input, System.IO.Stream output)
        {
            byte[] buffer = new byte[2000];
            int len;
            while ((len = input.Read(buffer, 0, 2000)) > 0)
            {
                output.Write(buffer, 0, len);
            }
            output.Flush();
        }

        private byte[] Decompress(byte[] data)
        {
            MemoryStream outMemoryStream = new MemoryStream();
            // Bytes written through a ZOutputStream built without a compression level are inflated
            // into outMemoryStream.
            ZOutputStream outZStream = new ZOutputStream(outMemoryStream);
            MemoryStream inMemoryStream = new MemoryStream(data);

            try
            {
                CopyStream(inMemoryStream, outZStream);
            }
            finally
            {
                // Closing the zlib stream first finishes the inflate and pushes out its last
                // bytes. MemoryStream.ToArray still works after Close, so the return below sees
                // the full result.
                outZStream.Close();
                outMemoryStream.Close();
                inMemoryStream.Close();
            }
            return outMemoryStream.ToArray();
        }
    }

    public class DataCompressionBox : Box
    {
        public string CompressionId;

        public DataCompressionBox(Box box)
            : base(box)
        {
            CompressionId = reader.ReadZeroTerminatedUTF8Safe(4);

            // The identifier is compared case-insensitively through ToUpper. Any identifier other
            // than zlib throws NotSupportedException.
            if (CompressionId.ToUpper() != "ZLIB")
                throw new NotSupportedException("don't no what this is");

            // Skips the rest of the payload so the reader ends at the end of the box.
            reader.ReadBuffer(RemainingBytes());
        }
    }

    #region null boxes

    /// <summary>
    /// Shared base for data-entry boxes. Its constructors only forward to FullBox, either to read
    /// an existing box or to start a new one.
    /// </summary>
    public abstract class DataEntryBox : FullBox
    {
        public DataEntryBox(Box box)
            : base(box)
        {

        }

        public DataEntryBox(BoxType boxType, byte Version, uint Flags)
            : base(boxType, Version, Flags)
        {

        }
    }

    /// <summary>
    /// Reads nothing past the FullBox header.
    /// </summary>
    public class DataEntryFileAliasBox : DataEntryBox
    {
        public DataEntryFileAliasBox(Box box)
            : base(box)
        {
        }
    }
    #endregion
}
