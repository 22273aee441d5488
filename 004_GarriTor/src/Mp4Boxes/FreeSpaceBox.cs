/*
 * Free-space box whose payload is the raw Data bytes followed by any child data, passed on to
 * base.WriteBox.
 */
namespace Mp4Boxes
{

    using GarriTor.MP4Toolkit;

    sealed class FreeSpaceBox : Box
    {
        public byte[] Data;

        public override MP4StreamWriter WriteBox(MP4StreamWriter childData)
        {
            MP4StreamWriter boxData = new MP4StreamWriter();

            // A null Data writes no bytes of its own, so only the child data makes up the payload.
            if (Data != null)
            {
                boxData.WriteBuffer(Data);
            }

            boxData.ReadFrom(childData);

            return base.WriteBox(boxData);
        }
    }
}
