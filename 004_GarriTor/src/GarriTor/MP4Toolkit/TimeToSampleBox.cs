/*
 * Maps between sample numbers and decode times for a track, from a table of runs that each give a
 * sample count and a per-sample delta. GetSample and GetSampleNumberByTime both walk the runs from
 * the first, adding counts and durations until they reach the target, so each costs time in
 * proportion to the number of runs. WriteBox serialises only the entry list, as a count followed
 * by count and delta pairs; the internal totals are never written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GarriTor.MP4Toolkit
{
    /// <summary>
    /// Time-to-sample table: runs of samples that share one duration. The totals are filled in
    /// while parsing and by AddSample.
    /// </summary>
    public class TimeToSampleBox : FullBox
    {
        /// <summary>
        /// These totals are not updated by direct edits to TimeToSampleEntries, so
        /// IsValidSampleNumber only sees samples counted by parsing or AddSample.
        /// </summary>
        internal UInt64 TotalSampleCount;
        internal UInt64 TotalDuration;
        public List<TimeToSampleEntry> TimeToSampleEntries = new List<TimeToSampleEntry>();

        public TimeToSampleBox(Box box)
            : base(box)
        {
            ReadDebugData();
            UInt32 entry_count = reader.ReadUint();
            // Each entry takes 8 bytes, so a count whose entries cannot fit in the payload is
            // rejected before the loop; the 64-bit multiply keeps counts near UInt32.MaxValue from
            // overflowing.
            if ((UInt64)entry_count * 8 > (UInt64)SizeWithoutHeader)
                throw new InvalidDataException("Entry count exceeds the size of the stts box");
            for (Int32 i = 0; i < entry_count; i++)
            {
                TimeToSampleEntry entry = new TimeToSampleEntry();
                entry.SampleCount = reader.ReadUint();
                entry.SampleDelta = reader.ReadUint();

                TotalSampleCount += entry.SampleCount;
                // The product is widened first, e.g. 2,000,000 samples of delta 3,000 give
                // 6,000,000,000, more than a UInt32 holds.
                TotalDuration += (UInt64)entry.SampleCount * entry.SampleDelta;

                TimeToSampleEntries.Add(entry);
            }
            VerifyDebugData();
        }

        public TimeToSampleBox(Byte Version)
            : base(BoxType.stts, Version, 0)
        {
        }

        public override MP4StreamWriter WriteBox(MP4StreamWriter hostWriter)
        {
            MP4StreamWriter dataWriter = new MP4StreamWriter();

            dataWriter.WriteUint((UInt32)TimeToSampleEntries.Count);
            foreach (TimeToSampleEntry entry in TimeToSampleEntries)
            {
                dataWriter.WriteUint(entry.SampleCount);
                dataWriter.WriteUint(entry.SampleDelta);
            }

            dataWriter.ReadFrom(hostWriter);
            return base.WriteBox(dataWriter);
        }

        /// <summary>
        /// SampleNumber is zero-based. The loop adds up runs until the running count passes it,
        /// then backs out the surplus. With runs (3 × 10) and (2 × 20), sample 4 gives Index 1,
        /// Offset 1, Dts 50 and Duration 20.
        /// </summary>
        public TimeToSamplePoint GetSample(UInt64 SampleNumber)
        {
            TimeToSamplePoint point = new TimeToSamplePoint();
            for (Int32 i = 0; i < TimeToSampleEntries.Count; i++)
            {
                TimeToSampleEntry entry = TimeToSampleEntries[i];
                point.SampleCount += entry.SampleCount;
                point.Dts += (UInt64)entry.SampleCount * entry.SampleDelta;
                point.Index = i;
                if (point.SampleCount > SampleNumber)
                {
                    UInt64 surplus = point.SampleCount - SampleNumber;
                    point.SampleCount -= surplus;
                    point.Dts -= surplus * entry.SampleDelta;
                    point.Offset = entry.SampleCount - surplus;
                    point.Duration = entry.SampleDelta;
                    return point;
                }
            }
            // Past the last sample, or with no runs, the loop falls through with the totals of all
            // runs, the last Index, and Offset and Duration of 0.
            return point;
        }

        public Boolean IsValidSampleNumber(UInt64 SampleNumber)
        {
            // Numbers are zero-based, so valid values run from 0 to TotalSampleCount - 1.
            return SampleNumber < TotalSampleCount;
        }

        public void AddSample(UInt32 delta)
        {
            TotalSampleCount++;
            TotalDuration += delta;
            // Equal consecutive deltas extend the last run, e.g. deltas 10, 10, 20 give runs (2 ×
            // 10) and (1 × 20).
            if (TimeToSampleEntries.LongCount() == 0)
            {
                TimeToSampleEntries.Add(new TimeToSampleEntry() { SampleCount = 1, SampleDelta = delta });
            }
            else if (TimeToSampleEntries.Last().SampleDelta != delta)
            {
                TimeToSampleEntries.Add(new TimeToSampleEntry() { SampleCount = 1, SampleDelta = delta });
            }
            else 
            {
                TimeToSampleEntries.Last().SampleCount++;
            }
        }

        /// <summary>
        /// Returns the zero-based number of the sample whose interval holds the offset; with runs
        /// (3 × 10) and (2 × 20), times 0, 30, 45 and 50 give 0, 3, 3 and 4.
        /// </summary>
        public UInt64 GetSampleNumberByTime(UInt64 TimeOffset)
        {
            UInt64 runDuration = 0;
            UInt64 samplesBefore = 0;
            UInt64 timeBefore = 0;
            foreach (TimeToSampleEntry entry in TimeToSampleEntries)
            {
                runDuration = (UInt64)entry.SampleCount * entry.SampleDelta;

                // Because the test is >=, a time exactly at a run's end is resolved in that run,
                // e.g. time 30 gives samplesIntoRun 30 / 10 = 3, which is already the first sample
                // of the next run.
                if ((timeBefore + runDuration) >= TimeOffset)
                {
                    // need to calculate how far in the run we are
                    UInt64 timeLeftInRun = runDuration - (TimeOffset - timeBefore);
                    UInt64 samplesIntoRun = (runDuration - timeLeftInRun) / entry.SampleDelta;
                    return samplesBefore + samplesIntoRun;
                }
                else
                {
                    samplesBefore += entry.SampleCount;
                    timeBefore += ((UInt64)entry.SampleCount * entry.SampleDelta);
                }
            }

            // Offsets beyond the total duration also return 0, the same as time 0.
            return 0;
        }
    }
}
