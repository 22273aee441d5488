/*
 * Builds a damr payload from its fields in this order: four-character Vendor, DecoderVersion,
 * 16-bit ModeSet, ModeChangePeriod and FramesPerSample, then any child data, and passes it to
 * base.WriteBox.
 */
namespace Mp4Boxes
{

    using GarriTor.MP4Toolkit;

    sealed class AmrDecoderConfigBox : Box
    {
        public byte DecoderVersion;
        /// <summary>
        /// Because of these defaults, a new instance writes vendor "3GPP" and one frame per sample
        /// without any field being set.
        /// </summary>
        public ushort ModeSet = 0x81FF;
        public byte ModeChangePeriod;
        public string Vendor = "3GPP";
        public byte FramesPerSample = 1;

        public AmrDecoderConfigBox()
            : base(BoxType.damr)
        {

        }

        public override MP4StreamWriter WriteBox(MP4StreamWriter childData)
        {
            MP4StreamWriter boxData = new MP4StreamWriter();

            boxData.WriteString(Vendor, 4);
            boxData.WriteByte(DecoderVersion);
            boxData.WriteUShort(ModeSet);
            boxData.WriteByte(ModeChangePeriod);
            boxData.WriteByte(FramesPerSample);
            boxData.ReadFrom(childData);

            return base.WriteBox(boxData);
        }
    }
}
