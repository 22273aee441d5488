/*
 * Holds the mdat box. On read it skips the payload by advancing the reader past it, and Data is
 * not filled.
 */
using System;

namespace GarriTor.MP4Toolkit
{
    public class MediaDataBox : Box
    {
        public Byte[] Data;
        public MediaDataBox() :
            base(BoxType.mdat)
        {
        }
        public MediaDataBox(Box box) :
            base(box)
        {
            this.reader.Advance(this.SizeWithoutHeader);
        }
    }
}
