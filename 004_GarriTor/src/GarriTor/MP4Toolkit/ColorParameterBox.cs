namespace GarriTor.MP4Toolkit
{
    using System; 

    public class ColorParameterBox : Box
    {
        public string ColorParameterType; //string attribute ( 'nclx' or 'nclc' )

        /// <summary>
        /// Each index is an unsigned 16-bit value, range 0 to 65535.
        /// </summary>
        public UInt16 PrimariesIndex;
        public UInt16 TransferFunctionIndex;
        public UInt16 MatrixIndex;

        /// <summary>
        /// The three indexes follow only the 'nclx' and 'nclc' types.
        /// </summary>
        public ColorParameterBox(Box box) : base(box)
        {
            ColorParameterType = reader.ReadString(4);
            if (ColorParameterType == "nclx" || ColorParameterType == "nclc")
            {
                PrimariesIndex = reader.ReadUShort();
                TransferFunctionIndex = reader.ReadUShort();
                MatrixIndex = reader.ReadUShort();
            }
        }
    }
}
