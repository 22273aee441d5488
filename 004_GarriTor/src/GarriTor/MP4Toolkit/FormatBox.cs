using System;

namespace GarriTor.MP4Toolkit
{
    public class FormatBox : Box
    {
        String Type;
        public FormatBox(Box box) : base(box)
        {
            // The 32-bit format code is kept only as text.
            uint Format = cm.ReadUint();
            Type = Utility.CreateStringFromTypeValue(Format);
        }
    }
}
