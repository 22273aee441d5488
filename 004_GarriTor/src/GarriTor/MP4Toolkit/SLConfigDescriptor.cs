/*
 * Reads and writes a descriptor whose first payload byte, Predefined, picks one of two fixed
 * presets or a fully spelled-out layout. Parsing happens in the constructor that takes a
 * BaseDescriptor and pulls bytes from the inherited reader. Values 0x01 and 0x02 fill every field
 * from a fixed table and read nothing more, while 0x00 reads a flag byte, resolutions, lengths and
 * optional duration and start-timestamp blocks. WriteDescriptor writes out only the 0x00 layout in
 * full and otherwise emits just the Predefined byte. In both directions DurationFlag and
 * UseTimeStampsFlag decide which trailing blocks exist, so a change to one side must be matched on
 * the other.
 */
using System;

namespace GarriTor.MP4Toolkit
{
    public class SLConfigDescriptor : BaseDescriptor
    {
        /// <summary>
        /// Defaults to 0x02, so a descriptor built with the parameterless constructor is written as
        /// that single byte.
        /// </summary>
        public byte Predefined = 0x02;

        public bool UseAccessUnitStartFlag;
        public bool UseAccessUnitEndFlag;
        public bool UseRandomAccesssPointFlag;
        public bool hasRandomAccessUnitsOnlyFlag;
        public bool UsePaddingFlag;
        /// <summary>
        /// True by default to match the 0x02 preset, which the declared defaults of all fields
        /// reproduce.
        /// </summary>
        public bool UseTimeStampsFlag = true;
        public bool UseIdleFlag;
        public bool DurationFlag;

        public uint TimeStampResolution;
        public uint OCRResolution;
        public byte TimeStampLength;
        public byte OCRLength;
        public byte AULength;
        public byte InstantBitRateLength;
        public byte DegradationPriorityLength;
        public byte AUSeqNumLength;
        public byte PacketSeqNumLength;
        /// <summary>
        /// TimeScale and the two unit durations are read and written only when DurationFlag is set.
        /// </summary>
        public uint TimeScale;
        public ushort AccessUnitDuration;
        public ushort CompositionUnitDuration;
        /// <summary>
        /// Start timestamps are kept only when UseTimeStampsFlag is clear and TimeStampLength is
        /// exactly 32.
        /// </summary>
        public uint StartDecodingTimeStamp;
        public uint StartCompositionTimeStamp;

        public SLConfigDescriptor()
            : base(DescriptorTag.SLConfigDescrTag)
        {

        }

        public SLConfigDescriptor(BaseDescriptor bd)
            : base(bd)
        {
            Byte flags;
            UInt16 lengths;

            // A Predefined value other than 0x00, 0x01 or 0x02 matches no branch, so nothing more
            // is read and every field keeps its declared default.
            Predefined = reader.ReadByte();
            if (Predefined == 0x02)
            {
                UseAccessUnitStartFlag = false;
                UseAccessUnitEndFlag = false;
                UseRandomAccesssPointFlag = false;
                hasRandomAccessUnitsOnlyFlag = false;
                UsePaddingFlag = false;
                UseTimeStampsFlag = true;
                UseIdleFlag = false;
                DurationFlag = false;
                TimeStampResolution = 0;
                OCRResolution = 0;
                TimeStampLength = 0;
                OCRLength = 0;
                AULength = 0;
                InstantBitRateLength = 0;
                DegradationPriorityLength = 0;
                AUSeqNumLength = 0;
                PacketSeqNumLength = 0;
            }
            else if (Predefined == 0x01)
            {
                // Preset 0x01 turns off every flag, including UseTimeStampsFlag, and fixes
                // TimeStampLength at 32 and TimeStampResolution at 1000.
                UseAccessUnitStartFlag = false;
                UseAccessUnitEndFlag = false;
                UseRandomAccesssPointFlag = false;
                hasRandomAccessUnitsOnlyFlag = false;
                UsePaddingFlag = false;
                UseTimeStampsFlag = false;
                UseIdleFlag = false;
                DurationFlag = false;
                TimeStampResolution = 1000;
                OCRResolution = 0;
                TimeStampLength = 32;
                OCRLength = 0;
                AULength = 0;
                InstantBitRateLength = 0;
                DegradationPriorityLength = 0;
                AUSeqNumLength = 0;
                PacketSeqNumLength = 0;
            }
            else if (Predefined == 0x00)
            {
                // Bit positions 7 down to 0 map to the flags in declaration order; WriteDescriptor
                // uses the same positions with SetBit, so flags round-trip.
                flags = reader.ReadByte();
                UseAccessUnitStartFlag = Utility.IsBitSet(flags, 7);
                UseAccessUnitEndFlag = Utility.IsBitSet(flags, 6);
                UseRandomAccesssPointFlag = Utility.IsBitSet(flags, 5);
                hasRandomAccessUnitsOnlyFlag = Utility.IsBitSet(flags, 4);
                UsePaddingFlag = Utility.IsBitSet(flags, 3);
                UseTimeStampsFlag = Utility.IsBitSet(flags, 2);
                UseIdleFlag = Utility.IsBitSet(flags, 1);
                DurationFlag = Utility.IsBitSet(flags, 0);
                // Two 32-bit resolutions come next, then four single-byte lengths, then the packed
                // 16-bit word.
                TimeStampResolution = reader.ReadUint();
                OCRResolution = reader.ReadUint();
                TimeStampLength = reader.ReadByte();
                OCRLength = reader.ReadByte();
                AULength = reader.ReadByte();
                InstantBitRateLength = reader.ReadByte();
                lengths = reader.ReadUShort();
                // The top four bits of the 16-bit word hold the degradation priority length, e.g.
                // 0x3000 gives 3; the next five the AU sequence number length, then five for the
                // packet sequence number length, above two reserved bits.
                DegradationPriorityLength = (byte)(lengths >> 12);
                AUSeqNumLength = (byte)((lengths >> 7) & 0x1f);
                PacketSeqNumLength = (byte)((lengths >> 2) & 0x1f);
                // The duration block is 8 bytes: a 32-bit time scale and two 16-bit durations.
                if (DurationFlag)
                {
                    TimeScale = reader.ReadUint();
                    AccessUnitDuration = reader.ReadUShort();
                    CompositionUnitDuration = reader.ReadUShort();
                }
                if (!UseTimeStampsFlag)
                {
                    if (TimeStampLength == 32)
                    {
                        StartDecodingTimeStamp = reader.ReadUint();
                        StartCompositionTimeStamp = reader.ReadUint();
                    }
                    else
                    {
                        // Two timestamps of TimeStampLength bits each, in whole bytes.
                        Int32 bytesToRead = (2 * TimeStampLength + 7) >> 3;
                        // For example, a TimeStampLength of 33 gives (66 + 7) >> 3 = 9 bytes; they
                        // are read past but not stored, so both start timestamps stay 0.
                        reader.ReadBuffer(bytesToRead);
                    }
                }
            }
        }

        /// <summary>
        /// The payload is assembled in a separate writer and passed to the base class, which adds
        /// the descriptor framing.
        /// </summary>
        public override MP4StreamWriter WriteDescriptor(MP4StreamWriter hostWriter)
        {
            MP4StreamWriter dataWriter = new MP4StreamWriter();
            dataWriter.WriteByte(Predefined);

            // Only layout 0x00 carries more than the Predefined byte; the presets are rebuilt from
            // that byte alone when read back.
            if (Predefined == 0)
            {
                Byte flags;
                flags = 0;
                Utility.SetBit(ref flags, 7, UseAccessUnitStartFlag);
                Utility.SetBit(ref flags, 6, UseAccessUnitEndFlag);
                Utility.SetBit(ref flags, 5, UseRandomAccesssPointFlag);
                Utility.SetBit(ref flags, 4, hasRandomAccessUnitsOnlyFlag);
                Utility.SetBit(ref flags, 3, UsePaddingFlag);
                Utility.SetBit(ref flags, 2, UseTimeStampsFlag);
                Utility.SetBit(ref flags, 1, UseIdleFlag);
                Utility.SetBit(ref flags, 0, DurationFlag);
                dataWriter.WriteByte(flags);

                dataWriter.WriteUint(TimeStampResolution);
                dataWriter.WriteUint(OCRResolution);
                dataWriter.WriteByte(TimeStampLength);
                dataWriter.WriteByte(OCRLength);
                dataWriter.WriteByte(AULength);
                dataWriter.WriteByte(InstantBitRateLength);

                UInt16 lengths = 0;
                // This packing is the inverse of the parse, e.g. lengths 3, 0 and 0 give 0x3000,
                // and the low two reserved bits are then set to 1, giving 0x3003.
                lengths |= (UInt16)(DegradationPriorityLength << 12);
                lengths |= (UInt16)(AUSeqNumLength << 7);
                lengths |= (UInt16)((PacketSeqNumLength & 0x1f) << 2);
                lengths |= 0x3;

                dataWriter.WriteUShort(lengths);

                if (DurationFlag)
                {
                    dataWriter.WriteUint(TimeScale);
                    dataWriter.WriteUShort(AccessUnitDuration);
                    dataWriter.WriteUShort(CompositionUnitDuration);
                }

                if (!UseTimeStampsFlag)
                {
                    if (TimeStampLength == 32)
                    {
                        dataWriter.WriteUint(StartDecodingTimeStamp);
                        dataWriter.WriteUint(StartCompositionTimeStamp);
                    }
                    else
                    {
                        // Zeros are written in place of timestamps of other widths, using the same
                        // byte count the parser skips.
                        dataWriter.FillBytes((2 * TimeStampLength + 7) >> 3, 0);
                    }
                }
            }

            dataWriter.ReadFrom(hostWriter);

            return base.WriteDescriptor(dataWriter);
        }

    }
}
