/*
 * Reads the mehd full box's duration: 64-bit in version 1, 32-bit otherwise. It converts the units
 * to a TimeSpan using the time scale of a MovieHeaderBox found through FindParentOrChild.
 */
using System;

namespace GarriTor.MP4Toolkit
{
    public class MovieExtendsHeaderBox : FullBox
    {
        public TimeSpan Duration = TimeSpan.FromSeconds(0);
        MovieHeaderBox mvhd = null;
        public MovieExtendsHeaderBox(Box box)
            : base(box)
        {
            // A MovieHeaderBox must be reachable, with its TimeScale already read, when this box
            // is parsed, since TimeScale is used right away.
            mvhd = FindParentOrChild<MovieHeaderBox>();
            if (Version == 1)
            {
                Duration = Utility.TimeSpanFromUint64(reader.ReadUint64(), mvhd.TimeScale);
            }
            else
            {
                Duration = Utility.TimeSpanFromUint(reader.ReadUint(), mvhd.TimeScale);
            }
        }
    }
}
