using System.Text;

namespace GarriTor.MP4Toolkit
{
    public class VisualSampleEntry : SampleEntry
    {
        /// <summary>
        /// shall be 0.
        /// </summary>
        public ushort Predefined;
        
        /// <summary>
        /// the maximum visual width of the stream described by this sample description, in pixels
        /// </summary>
        public ushort Width;
        
        /// <summary>
        /// the maximum visual height of the stream described by this sample description, in pixels
        /// </summary>
        public ushort Height;
        
        /// <summary>
        /// horizontal resolution of the image in pixels per inch, as a fixed 16.16 number.
        /// </summary>
        public double HorizontalResolution = 72;

        /// <summary>
        /// vertical resolution of the image in pixels per inch, as a fixed 16.16 number.
        /// </summary>
        public double VerticalResolution = 72;
        
        /// <summary>
        /// how many frames of compressed video are stored in each sample.
        /// </summary>
        public ushort FrameCount = 1;
        
        /// <summary>
        /// a name, for informative purposes.
        /// </summary>
        public string CompressorName;
        
        public ushort Depth = 0x18;
        
        /// <summary>
        /// shall be 0.
        /// </summary>
        public uint[] Predefined2 = new uint[3];

        public VisualSampleEntry(Box box) : base(box)
        {
            Predefined = reader.ReadUShort();
            reader.ReadUShort();
            Predefined2 = reader.ReadUintBuffer(3);

            Width = reader.ReadUShort();
            Height = reader.ReadUShort();
            HorizontalResolution = reader.ReadUint() / (double)0x10000;
            VerticalResolution = reader.ReadUint() / (double)0x10000;
            reader.ReadUint();
            FrameCount = reader.ReadUShort();
            byte[] buffer = reader.ReadBuffer(32);
            CompressorName = System.Text.Encoding.ASCII.GetString(buffer);
            Depth = reader.ReadUShort();
            Predefined = reader.ReadUShort();
        }

        public VisualSampleEntry(BoxType boxtype) : base(boxtype)
        {
        }

        public override MP4StreamWriter WriteBox(MP4StreamWriter hostWriter)
        {
            MP4StreamWriter writer = new MP4StreamWriter();
            writer.WriteUShort(0);
            writer.WriteUShort(0);
            writer.FillUint(3,0);
            writer.WriteUShort(Width);
            writer.WriteUShort(Height);
            writer.WriteUint((uint)(HorizontalResolution * 0x10000));
            writer.WriteUint((uint)(VerticalResolution * 0x10000));
            writer.WriteUint(0);
            writer.WriteUShort(FrameCount);
            writer.WriteBuffer(Encoding.ASCII.GetBytes((CompressorName ?? "").PadRight(32, '\0')), 0, 32);
            writer.WriteUShort(Depth);
            writer.WriteUShort(0xFFFF);
            writer.ReadFrom(hostWriter);
            return base.WriteBox(writer);
        }
    }
}
