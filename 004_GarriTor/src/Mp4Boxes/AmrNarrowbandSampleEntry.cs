/*
 * Audio sample entry created as samr that adds no members beyond AudioSampleEntry.
 */
namespace Mp4Boxes
{

    using GarriTor.MP4Toolkit;

    sealed class AmrNarrowbandSampleEntry : AudioSampleEntry
    {
        public AmrNarrowbandSampleEntry()
            : base(BoxType.samr)
        {

        }
    }
}
