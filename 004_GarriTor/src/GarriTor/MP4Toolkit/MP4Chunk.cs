/*
 * Buffers media samples for one track and writes them to the output as chunks, recording each
 * chunk and sample in that track's sample tables. WriteSample adds a sample and flushes once
 * SamplesPerChunk samples are buffered. Finalize must be called at the end to write any partial
 * chunk that is left. WriteChunk looks up the track's header and table boxes, records the chunk's
 * offset and sample count, then writes each sample while extending durations and adding time and
 * size entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarriTor;

namespace GarriTor.MP4Toolkit
{
    public class MP4Chunk
    {
        ulong samplesWritten;
        ulong chunksWritten;
        int SamplesPerChunk;
        TrackBox trak;
        uint SampleEntryDescriptionIndex = 1;
        List<MediaPackage> Buffer = new List<MediaPackage>();
        public MP4Chunk(TrackBox trak, uint SampleEntryDescriptionIndex, int SamplesPerChunk)
        {
            this.trak = trak;
            this.SamplesPerChunk = SamplesPerChunk;
            this.SampleEntryDescriptionIndex = SampleEntryDescriptionIndex;
        }
        public void WriteSample(MP4StreamWriter writer, MediaPackage mp)
        {
            Buffer.Add(mp);
            samplesWritten++;
            FlushIfFull(writer);
        }
        public void Finalize(MP4StreamWriter writer)
        {
            if (Buffer.Count > 0)
                WriteChunk(writer);
        }
        internal void FlushIfFull(MP4StreamWriter writer)
        {
            // Flushing at >= keeps each full chunk at exactly SamplesPerChunk samples. A
            // SamplesPerChunk of zero or less writes a chunk for every sample.
            if (Buffer.Count >= SamplesPerChunk)
            {
                WriteChunk(writer);
            }
        }
        internal void WriteChunk(MP4StreamWriter writer)
        {
            // The track must already contain all seven boxes looked up here; they are found again
            // on every chunk write.
            TrackHeaderBox thd = trak.FindChildFull<TrackHeaderBox>();
            SampleDescriptionBox stsd = trak.FindChildFull<SampleDescriptionBox>();
            MediaHeaderBox mdhd = trak.FindChildFull<MediaHeaderBox>();
            TimeToSampleBox stts = trak.FindChildFull<TimeToSampleBox>();
            SampleSizeBox stsz = trak.FindChildFull<SampleSizeBox>();
            SampleToChunkBox stsc = trak.FindChildFull<SampleToChunkBox>();
            ChunkOffsetBox stco = trak.FindChildFull<ChunkOffsetBox>();
            stsc.AddChunk((uint)Buffer.Count, SampleEntryDescriptionIndex);
            // The offset is the stream position before any sample bytes go out, so it points at
            // the chunk's first sample. It must stay below 2^32 to survive the uint cast.
            stco.ChunkOffsets.Add((uint)writer.stream.Position);
            foreach (var mp in Buffer)
            {
                // endTime is used as this sample's length in seconds and added to both track and
                // media durations. Example: endTime 0.5 with TimeScale 1000 gives a sample
                // duration of 500.
                TimeSpan timedelta = TimeSpan.FromSeconds(mp.endTime);
                thd.Duration += timedelta;
                mdhd.Duration += timedelta;
                uint SampleDuration = (uint)(mp.endTime * mdhd.TimeScale);
                stts.AddSample(SampleDuration);
                stsz.AddSample((uint)mp.DataLength);
                writer.WriteBuffer(mp.Buffer, 0, mp.DataLength);
            }
            chunksWritten++;
            // Clearing the buffer after writing keeps Finalize from writing the same samples
            // again.
            Buffer.Clear();
        }
    }
}
