/*
 * Wraps an ES descriptor inside the esds full box. Reading opens a BaseDescriptor on this box's
 * reader, builds an EsDescriptor from it and calls Parse before verifying debug data. Writing
 * hands the payload to EsDescriptor.WriteDescriptor.
 */
using System;

namespace GarriTor.MP4Toolkit
{
    public class ESDBox : FullBox
    {
        public EsDescriptor ES;
        public ESDBox(Box box) :base(box)
        {
            ReadDebugData();
            BaseDescriptor bd = new BaseDescriptor(reader);
            ES = new EsDescriptor(bd);
            ES.Parse();
            VerifyDebugData();
        }
        public ESDBox(byte Version) :
            base(BoxType.esds, Version, 0)
        {
            ES = new EsDescriptor();
        }
        public override MP4StreamWriter WriteBox(MP4StreamWriter hostWriter)
        {
            MP4StreamWriter writer = new MP4StreamWriter();
            writer = ES.WriteDescriptor(writer);
            writer.ReadFrom(hostWriter);
            return (base.WriteBox(writer));
        }
    }
}
