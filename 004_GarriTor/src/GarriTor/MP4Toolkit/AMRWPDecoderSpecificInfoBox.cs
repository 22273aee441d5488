namespace GarriTor.MP4Toolkit
{
    /// <summary>
    /// AMR-WB+ specific box (3GPP TS 26.244): the vendor code and the decoder version.
    /// </summary>
    public class AMRWPDecoderSpecificInfoBox : Box
    {
        public string Vendor;
        public byte DecoderVersion;

        public AMRWPDecoderSpecificInfoBox(Box box)
            : base(box)
        {
            Vendor = Utility.CreateStringFromTypeValue(reader.ReadUint());
            DecoderVersion = reader.ReadByte();
        }
    }
}
