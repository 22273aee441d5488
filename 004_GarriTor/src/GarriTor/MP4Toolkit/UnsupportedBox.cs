/*
 * Creating this box always throws NotSupportedException, naming the box type.
 */
using System;

namespace GarriTor.MP4Toolkit
{
    public class UnsupportedBox : Box
    {
        public UnsupportedBox(Box box)
            : base(box)
        {
            throw new NotSupportedException(String.Format("Box {0} is not supported yet", Utility.CreateStringFromTypeValue(this.ValueType)));
        }
    }
}
