using System;
using System.Collections.Generic;
using System.Linq;

namespace GarriTor.MP4Toolkit
{
    /// <summary>
    /// One run of chunks, from FirstChunk (one-based) up to the next entry's first chunk, each holding
    /// SamplesPerChunk samples.
    /// </summary>
    public class SampleToChunkEntry
    {
        public uint FirstChunk;
        public uint SamplesPerChunk;
        public uint SampleDescriptionIndex;
    }

    /// <summary>
    /// Result of GetChunk: the zero-based chunk index and the zero-based position of the sample
    /// inside that chunk.
    /// </summary>
    public class SampleToChunkPoint
    {
        public ulong Chunk;
        public ulong SampleOffset;
    }

    public class SampleToChunkBox : FullBox
    {
        public List<SampleToChunkEntry> SampleToChunkEntries = new List<SampleToChunkEntry>();

        private uint chunkCount;

        public SampleToChunkBox(Box box)
            : base(box)
        {
            uint entry_count = reader.ReadUint();
            for (int i = 0; i < entry_count; i++)
            {
                SampleToChunkEntry entry = new SampleToChunkEntry();
                entry.FirstChunk = reader.ReadUint();
                entry.SamplesPerChunk = reader.ReadUint();
                entry.SampleDescriptionIndex = reader.ReadUint();
                SampleToChunkEntries.Add(entry);
            }
        }

        public SampleToChunkBox(byte Version)
            : base(BoxType.stsc, Version, 0)
        {
        }

        /// <summary>
        /// Records the next chunk; a new run starts only when its sample count or description
        /// differs from the last run's.
        /// </summary>
        public void AddChunk(uint samplesPerChunk, uint sampleDescriptionIndex)
        {
            chunkCount++;
            SampleToChunkEntry last = SampleToChunkEntries.LastOrDefault();
            if (last == null || last.SamplesPerChunk != samplesPerChunk || last.SampleDescriptionIndex != sampleDescriptionIndex)
            {
                SampleToChunkEntries.Add(new SampleToChunkEntry() { FirstChunk = chunkCount, SamplesPerChunk = samplesPerChunk, SampleDescriptionIndex = sampleDescriptionIndex });
            }
        }

        /// <summary>
        /// Finds the chunk of a zero-based sample number. With runs (chunk 1, 3 samples) and
        /// (chunk 3, 2 samples), sample 7 lies in the third chunk (index 2) at position 1. The last
        /// run goes on to the end of the track.
        /// </summary>
        public SampleToChunkPoint GetChunk(ulong sampleNumber)
        {
            ulong firstSample = 0;
            for (int i = 0; i < SampleToChunkEntries.Count; i++)
            {
                SampleToChunkEntry entry = SampleToChunkEntries[i];
                bool lastRun = i + 1 == SampleToChunkEntries.Count;
                ulong samples = lastRun ? 0 : (ulong)(SampleToChunkEntries[i + 1].FirstChunk - entry.FirstChunk) * entry.SamplesPerChunk;
                if (lastRun || sampleNumber < firstSample + samples)
                {
                    ulong inRun = sampleNumber - firstSample;
                    return new SampleToChunkPoint()
                    {
                        Chunk = entry.FirstChunk - 1 + inRun / entry.SamplesPerChunk,
                        SampleOffset = inRun % entry.SamplesPerChunk,
                    };
                }
                firstSample += samples;
            }
            throw new Exception("Sample number out of range.");
        }

        public override MP4StreamWriter WriteBox(MP4StreamWriter hostWriter)
        {
            MP4StreamWriter writer = new MP4StreamWriter();
            writer.WriteUint((uint)SampleToChunkEntries.Count);
            foreach (SampleToChunkEntry entry in SampleToChunkEntries)
            {
                writer.WriteUint(entry.FirstChunk);
                writer.WriteUint(entry.SamplesPerChunk);
                writer.WriteUint(entry.SampleDescriptionIndex);
            }
            writer.ReadFrom(hostWriter);
            return base.WriteBox(writer);
        }
    }
}
