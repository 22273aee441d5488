namespace Mp4Boxes
{

    using GarriTor.MP4Toolkit;

    sealed class CopyrightBox : FullBox
    {
        public ushort Language;
        public string Notice;

        /// <summary>
        /// Payload is a 16-bit language value followed by the notice as zero-terminated UTF-8.
        /// </summary>
        public override MP4StreamWriter WriteBox(MP4StreamWriter childData)
        {
            MP4StreamWriter boxData = new MP4StreamWriter();

            boxData.WriteUShort(Language);
            boxData.WriteStringUTF8ZeroTerminated(Notice);

            boxData.ReadFrom(childData);

            return base.WriteBox(boxData);
        }
    }
}
