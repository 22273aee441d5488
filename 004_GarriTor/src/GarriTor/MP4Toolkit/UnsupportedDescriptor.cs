/*
 * Creating this descriptor always throws NotSupportedException with no message.
 */
using System;

namespace GarriTor.MP4Toolkit
{
    public class UnsupportedDescriptor : BaseDescriptor
    {
        public UnsupportedDescriptor(BaseDescriptor bd)
            : base(bd)
        {
            throw new NotSupportedException();
        }
    }
}
