/*
 * Audio sample entry created as sawp that adds no members beyond AudioSampleEntry.
 */
namespace Mp4Boxes
{

    using GarriTor.MP4Toolkit;

    sealed class AmrWbPlusSampleEntry : AudioSampleEntry
    {
        public AmrWbPlusSampleEntry()
            : base(BoxType.sawp)
        {

        }
    }
}
