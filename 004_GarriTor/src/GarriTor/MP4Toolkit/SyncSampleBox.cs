/*
 * Reads and writes a full box that lists sample numbers: a 32-bit count, then that many 32-bit
 * values. Parsing reads the count and then the whole block in one buffer.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GarriTor.MP4Toolkit
{
    public class SyncSampleBox : FullBox
    {
        public List<UInt32> SampleNumbers = new List<uint>();

        public SyncSampleBox(Box box)
            : base(box)
        {
            UInt32 entry_count = reader.ReadUint();
            SampleNumbers.AddRange(reader.ReadUintBuffer((Int32)entry_count));
        }

        public SyncSampleBox(Byte Version)
            : base(BoxType.stss, Version, 0)
        {
        }

        public override MP4StreamWriter WriteBox(MP4StreamWriter hostWriter)
        {
            MP4StreamWriter dataWriter = new MP4StreamWriter();
            // The count written is the list length, so adding or removing entries keeps the count
            // and body consistent.
            dataWriter.WriteUint((uint)SampleNumbers.LongCount());
            foreach (UInt32 sampleNumber in SampleNumbers)
            {
                dataWriter.WriteUint(sampleNumber);
            }
            dataWriter.ReadFrom(hostWriter);
            return base.WriteBox(dataWriter);
        }
    }
}
