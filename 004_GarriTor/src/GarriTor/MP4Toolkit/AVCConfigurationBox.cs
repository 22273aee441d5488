using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GarriTor.MP4Toolkit
{
    /// <summary>
    /// AVC decoder configuration record (ISO/IEC 14496-15): Data is the whole record, the lists its
    /// sequence and picture parameter sets without start codes.
    /// </summary>
    public class AVCConfig
    {
        public byte[] Data;
        public List<byte[]> SequenceParameterSets = new List<byte[]>();
        public List<byte[]> PictureParameterSets = new List<byte[]>();
    }

    public class AVCConfigurationBox : Box
    {
        public AVCConfig AVCConfig = new AVCConfig();

        public AVCConfigurationBox(Box box)
            : base(box)
        {
            AVCConfig.Data = reader.ReadBuffer(RemainingBytes());

            // version, profile, compatibility, level and the NAL length size come first; then the
            // count of SPS in the low five bits, each SPS with a 16-bit length; then the PPS.
            MP4StreamReader record = new MP4StreamReader(new MemoryStream(AVCConfig.Data));
            record.ReadBuffer(5);
            int spsCount = record.ReadByte() & 0x1F;
            for (int i = 0; i < spsCount; i++)
            {
                AVCConfig.SequenceParameterSets.Add(record.ReadBuffer(record.ReadUShort()));
            }
            int ppsCount = record.ReadByte();
            for (int i = 0; i < ppsCount; i++)
            {
                AVCConfig.PictureParameterSets.Add(record.ReadBuffer(record.ReadUShort()));
            }
        }

        public AVCConfigurationBox()
            : base(BoxType.avcC)
        {
        }

        /// <summary>
        /// With parameter sets gathered, writes a record built from them (each distinct set once, the
        /// profile and level taken from the first SPS, four-byte NAL lengths) and keeps it in Data;
        /// otherwise writes Data as it is.
        /// </summary>
        public override MP4StreamWriter WriteBox(MP4StreamWriter hostWriter)
        {
            MP4StreamWriter writer = new MP4StreamWriter();
            if (AVCConfig.SequenceParameterSets.Count > 0)
            {
                List<byte[]> spsList = Distinct(AVCConfig.SequenceParameterSets);
                List<byte[]> ppsList = Distinct(AVCConfig.PictureParameterSets);
                MP4StreamWriter record = new MP4StreamWriter();
                record.WriteByte(1);
                record.WriteBuffer(spsList[0], 1, 3);
                record.WriteByte(0xFF);
                record.WriteByte((byte)(0xE0 | spsList.Count));
                foreach (byte[] sps in spsList)
                {
                    record.WriteUShort((ushort)sps.Length);
                    record.WriteBuffer(sps);
                }
                record.WriteByte((byte)ppsList.Count);
                foreach (byte[] pps in ppsList)
                {
                    record.WriteUShort((ushort)pps.Length);
                    record.WriteBuffer(pps);
                }
                AVCConfig.Data = ((MemoryStream)record.stream).ToArray();
            }
            if (AVCConfig.Data != null)
            {
                writer.WriteBuffer(AVCConfig.Data);
            }
            writer.ReadFrom(hostWriter);
            return base.WriteBox(writer);
        }

        private static List<byte[]> Distinct(List<byte[]> sets)
        {
            List<byte[]> result = new List<byte[]>();
            foreach (byte[] set in sets)
            {
                if (!result.Any(r => r.SequenceEqual(set)))
                    result.Add(set);
            }
            return result;
        }
    }
}
