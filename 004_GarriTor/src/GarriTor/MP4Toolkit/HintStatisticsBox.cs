/*
 * Represents a hint statistics container box with no fields of its own.
 */
namespace GarriTor.MP4Toolkit
{
    public class HintStatisticsBox : Box
    {
        public HintStatisticsBox(Box box)
            : base(box)
        {
        }
    }
}
