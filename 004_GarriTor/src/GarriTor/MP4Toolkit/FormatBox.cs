/*
 * Reads a box holding a single 32-bit format code and keeps it as text in DataFormat.
 */
using System;

namespace GarriTor.MP4Toolkit
{
    public class FormatBox : Box
    {
        String DataFormat;
        public FormatBox(Box box) : base(box)
        {
            uint format = reader.ReadUint();
            DataFormat = Utility.CreateStringFromTypeValue(format);
        }
    }
}
