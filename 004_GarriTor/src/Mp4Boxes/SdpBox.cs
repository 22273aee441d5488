/*
 * Writes a box holding the Sdp string as zero-terminated UTF-8, then hands the new buffer to the
 * base box writer.
 */
using GarriTor;
using GarriTor.MP4Toolkit;

namespace Mp4Boxes
{
    sealed class SdpBox : Box
    {
        //Fields
        public string Sdp;
        //Methods
        public override MP4StreamWriter WriteBox(MP4StreamWriter Data)
        {
            MP4StreamWriter boxData = new MP4StreamWriter();
            boxData.WriteStringUTF8ZeroTerminated(Sdp);
            // Data is passed to boxData only after the string is written, so the string comes
            // first in boxData.
            boxData.ReadFrom(Data);

            return base.WriteBox(boxData);
        }
    }
}
