using System;
using System.Collections.Generic;

namespace GarriTor.MP4Toolkit
{
    /// <summary>
    /// Shadow sync table: pairs of a shadowed sample number (Value1) and its sync sample (Value2).
    /// </summary>
    public class ShadowSyncSampleBox : FullBox
    {
        public List<TwoTuple<UInt32, UInt32>> ShadowSyncEntries = new List<TwoTuple<UInt32, UInt32>>();

        public ShadowSyncSampleBox(Box box)
            : base(box)
        {
            UInt32 entry_count = reader.ReadUint();
            for (Int32 i = 0; i < entry_count; i++)
            {
                ShadowSyncEntries.Add(new TwoTuple<UInt32, UInt32>() { Value1 = reader.ReadUint(), Value2 = reader.ReadUint() });
            }
        }
    }
}
