/*
 * Reads and writes a box whose whole payload is a list of 32-bit track IDs with no count field.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GarriTor.MP4Toolkit
{
    public class TrackReferenceTypeBox : Box
    {
        public List<UInt32> TrackIDs = new List<UInt32>();

        public TrackReferenceTypeBox(Box box)
            : base(box)
        {
            // The count comes from the size, e.g. 12 payload bytes give 3 IDs; integer division
            // leaves any 1 to 3 trailing bytes unread.
            TrackIDs = reader.ReadUintBuffer((Int32)(SizeWithoutHeader / 4)).ToList();
        }

        public override MP4StreamWriter WriteBox(MP4StreamWriter hostWriter)
        {
            MP4StreamWriter dataWriter = new MP4StreamWriter();
            foreach (UInt32 trackID in TrackIDs)
            {
                dataWriter.WriteUint(trackID);
            }
            dataWriter.ReadFrom(hostWriter);
            return base.WriteBox(dataWriter);
        }
    }
}
