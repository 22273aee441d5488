/*
 * Parses as a visual sample entry, then calls VerifyDebugData with "3GPP"; the base parse result
 * is returned unchanged.
 */
namespace Mp4Boxes
{

    using GarriTor.MP4Toolkit;

    sealed class AVCSampleEntry : VisualSampleEntry
    {
        public AVCSampleEntry(BoxType type)
            : base(type)
        {

        }

        public override bool Parse()
        {
            bool result = base.Parse();

            VerifyDebugData("3GPP");

            return result;
        }
    }
}
