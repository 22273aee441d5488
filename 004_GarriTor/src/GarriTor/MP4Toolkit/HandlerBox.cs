/*
 * Reads and writes the hdlr box: a predefined word, a 32-bit handler type mapped through
 * BoxHeaderUtility, three reserved words and a zero-terminated UTF-8 name. Reading consumes any
 * bytes left after the name, so the reader reaches the box end before VerifyDebugData runs.
 * Writing emits zeros for the reserved words, whatever the reserved array holds.
 */
using System;

namespace GarriTor.MP4Toolkit
{
    public class HandlerBox : FullBox
    {
        public uint Predefined;
        public HandlerType HandlerType;
        public uint[] reserved = new uint[3];
        public String Name = "Handler";
        public HandlerBox(Box box)
            : base(box)
        {
            ReadDebugData();
            Predefined = reader.ReadUint();
            uint handler_type = reader.ReadUint();
            this.HandlerType = BoxHeaderUtility.GetHandlerType(handler_type);
            reserved = reader.ReadUintBuffer(3);
            // The name may run to the end of the box, so the remaining byte count bounds the read.
            Name = (reader.ReadZeroTerminatedUTF8Safe((int)RemainingBytes()));
            // Trailing bytes after the name are read and dropped; they are not kept for writing.
            if (this.RemainingBytes() > 0)
                this.reader.ReadBuffer(this.RemainingBytes());
            VerifyDebugData();
        }
        public HandlerBox(byte Version) :
            base(BoxType.hdlr, Version, 0)
        {
            reserved = new uint[3];
            Name = "Handler";
        }
        public override MP4StreamWriter WriteBox(MP4StreamWriter hostWriter)
        {
            MP4StreamWriter writer = new MP4StreamWriter();
            writer.WriteUint(Predefined);
            writer.WriteUint(BoxHeaderUtility.GetHandlerTypeValue(this.HandlerType));
            writer.FillUint(3, 0);
            writer.WriteStringUTF8ZeroTerminated(Name);
            writer.ReadFrom(hostWriter);
            return (base.WriteBox(writer));
        }
    }
}
