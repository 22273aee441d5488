/*
 * Holds the dref box, a full box carrying a 32-bit entry count followed by that many data-entry
 * child boxes. Parsing reads the count, then reads each child through ReadChildBox and casts it to
 * DataEntryBox. Writing emits the current list count and then serializes each entry in list order.
 * AddUrl appends new URL entries when authoring.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GarriTor.MP4Toolkit
{
    public class DataReferenceBox : FullBox
    {
        public List<DataEntryBox> DataEntryBoxes = new List<DataEntryBox>();
        /// <summary>
        /// The entries are read as boxes of their own, after the entry count.
        /// </summary>
        public DataReferenceBox(Box box) :
            base(box)
        {
            uint entry_count = reader.ReadUint();
            for (int i = 0; i < entry_count; i++)
            {
                // A child that is not a DataEntryBox makes this cast throw.
                DataEntryBoxes.Add((DataEntryBox)ReadChildBox());
            }
        }
        public DataReferenceBox(byte Version) :
            base(BoxType.dref, Version, 0)
        {
        }
        public DataEntryUrlBox AddUrl(bool isLocalContent, String url = null)
        {
            // The new entry takes this box's version. isLocalContent sets flag 1, which makes
            // DataEntryUrlBox skip writing Location even when a url is given.
            DataEntryUrlBox newbox = new DataEntryUrlBox(Version, isLocalContent ? 1u : 0u);
            newbox.Location = url;
            DataEntryBoxes.Add(newbox);
            return (newbox);
        }
        public override MP4StreamWriter WriteBox(MP4StreamWriter hostWriter)
        {
            MP4StreamWriter writer = new MP4StreamWriter();
            // The count is taken from the list at write time, so entries added through AddUrl
            // after construction are included.
            writer.WriteUint((uint)DataEntryBoxes.LongCount());
            foreach (DataEntryBox box in DataEntryBoxes)
            {
                writer.ReadFrom(box.WriteBox(null));
            }
            writer.ReadFrom(hostWriter);
            return base.WriteBox(writer);
        }
    }
}
