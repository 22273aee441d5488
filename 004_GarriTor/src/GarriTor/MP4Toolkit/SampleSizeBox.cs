using System;
using System.Collections.Generic;
using System.Linq;

namespace GarriTor.MP4Toolkit
{
    /// <summary>
    /// Sample sizes. A constant SampleSize stands for every sample; EntrySize still holds one size
    /// per sample, however the box was stored.
    /// </summary>
    public class SampleSizeBox : FullBox
    {
        public uint SampleSize;
        public List<uint> EntrySize = new List<uint>();

        public SampleSizeBox(Box box)
            : base(box)
        {
            SampleSize = reader.ReadUint();
            uint sample_count = reader.ReadUint();
            if (SampleSize == 0)
            {
                EntrySize.AddRange(reader.ReadUintBuffer((int)sample_count));
            }
            else
            {
                EntrySize.AddRange(Enumerable.Repeat(SampleSize, (int)sample_count));
            }
        }

        public SampleSizeBox(byte Version)
            : base(BoxType.stsz, Version, 0)
        {
        }

        public void AddSample(uint size)
        {
            EntrySize.Add(size);
        }

        public uint GetSampleSize(ulong sampleNumber)
        {
            return EntrySize[(int)sampleNumber];
        }

        /// <summary>
        /// Byte offset of a zero-based sample inside its chunk, where it is the sampleOffset-th
        /// sample: the sizes of the samples before it in the chunk added up.
        /// </summary>
        public uint GetOffsetInChunk(ulong sampleNumber, ulong sampleOffset)
        {
            uint offset = 0;
            for (ulong i = sampleNumber - sampleOffset; i < sampleNumber; i++)
            {
                offset += EntrySize[(int)i];
            }
            return offset;
        }

        public override MP4StreamWriter WriteBox(MP4StreamWriter hostWriter)
        {
            MP4StreamWriter writer = new MP4StreamWriter();
            writer.WriteUint(SampleSize);
            writer.WriteUint((uint)EntrySize.Count);
            if (SampleSize == 0)
            {
                writer.WriteUintBuffer(EntrySize.ToArray());
            }
            writer.ReadFrom(hostWriter);
            return base.WriteBox(writer);
        }
    }
}
