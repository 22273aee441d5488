/*
 * Full box whose payload is two 32-bit values, Width then Height, read once at construction.
 */
using System;

namespace GarriTor.MP4Toolkit
{
    public class TrackEncodedPixelsDimensionBox : FullBox
    {
        public UInt32 Width;
        public UInt32 Height;

        public TrackEncodedPixelsDimensionBox(Box box)
            : base(box)
        {
            Width = reader.ReadUint();
            Height = reader.ReadUint();
        }
    }
}
