/*
 * Converts an H.264 buffer whose units are separated by 00 00 01 or 00 00 00 01 start codes. SPS
 * and PPS units are copied into their own arrays, slice, IDR and auxiliary units are rewritten as
 * a four-byte length plus payload, and other types are skipped. FindNextNal and
 * BuildTransformPackage share the offset and dataLength fields as the scan position, so one
 * instance serves one call at a time.
 */
using System;
using System.IO;

namespace Mp4Boxes
{

    using GarriTor;
    using GarriTor.MP4Toolkit;

    sealed class H264NalParser
    {
        int offset, dataLength;


        /// <summary>
        /// Moves offset to the next 00 00 01 and returns the low five bits of the byte after it, so
        /// 0x67 gives 7. If none is found, offset rests at dataLength - 3, and the returned
        /// NAL_UT_RESERVED ends the caller's loop.
        /// </summary>
        H264NalType FindNextNal(byte[] buffer)
        {
            while (offset < dataLength - 3)
            {
                if (buffer[offset] == 0 && buffer[offset + 1] == 0 && buffer[offset + 2] == 1)
                {
                    return (H264NalType)(buffer[offset + 3] & 0x1F);
                }

                offset++;
            }

            return H264NalType.NAL_UT_RESERVED;
        }

        /// <summary>
        /// With under four bytes or no start code, sps, pps and frameData stay unassigned. A
        /// repeated SPS or PPS keeps the later copy.
        /// </summary>
        public H264TransformPackage BuildTransformPackage(MediaPackage package)
        {
            H264TransformPackage result = new H264TransformPackage();
            MP4StreamWriter writer = new MP4StreamWriter();
            int nalStart, nalLength;
            offset = 0;
            dataLength = package.DataLength;

            H264NalType nalType = FindNextNal(package.Buffer);
            nalStart = 0;

            while (offset < dataLength - 3 && nalType != H264NalType.NAL_UT_RESERVED)
            {
                // Stepping past the current start code makes the search below find the next one,
                // and the type found there is recomputed after trimming.
                nalStart = offset;
                offset++;
                FindNextNal(package.Buffer);

                if (nalType == H264NalType.NAL_UT_SPS || nalType == H264NalType.NAL_UT_SPS_EX)
                {
                    // offset equal to dataLength - 3 means there is no later start code, so the
                    // unit runs to the end of the buffer. Otherwise back up to the unit's last byte,
                    // before the next start code and the leading zero of a 00 00 00 01 one.
                    if (offset != dataLength - 3)
                    {
                        offset -= package.Buffer[offset - 1] == 0 ? 2 : 1;
                    }
                    else
                    {
                        offset += 2;
                    }

                    nalStart += 3;
                    // For 00 00 01 67 AA BB 00 00 01 68 CC, nalStart goes from 0 to 3 and offset
                    // trims from 6 to 5, so the length is 5 - 3 + 1 = 3 and the copy is 67 AA BB.
                    nalLength = offset - nalStart + 1;
                    result.sps = new byte[nalLength];
                    Array.Copy(package.Buffer, nalStart, result.sps, 0, nalLength);
                    nalType = FindNextNal(package.Buffer);
                }
                else if (nalType == H264NalType.NAL_UT_PPS)
                {
                    if (offset != dataLength - 3)
                    {
                        offset -= package.Buffer[offset - 1] == 0 ? 2 : 1;
                    }
                    else
                    {
                        // In that example the PPS starting at 6 has no later start code, so offset
                        // goes from 8 to 10 and the copy is 68 CC.
                        offset += 2;
                    }

                    nalStart += 3;
                    nalLength = offset - nalStart + 1;
                    result.pps = new byte[nalLength];
                    Array.Copy(package.Buffer, nalStart, result.pps, 0, nalLength);
                    nalType = FindNextNal(package.Buffer);
                }
                else if (nalType == H264NalType.NAL_UT_SLICE
                    || nalType == H264NalType.NAL_UT_IDR_SLICE
                    || nalType == H264NalType.NAL_UT_AUXILIARY)
                {
                    // Slices keep offset one past their last byte, hence no +1 in the length. Only
                    // the leading zero of a four-byte start code is stepped back over.
                    if (offset != dataLength - 3)
                    {
                        offset -= package.Buffer[offset - 1] == 0 ? 1 : 0;
                    }
                    else
                    {
                        offset += 3;
                    }

                    nalStart += 3;
                    nalLength = offset - nalStart;
                    Console.WriteLine("Nal lenth:{0}", nalLength);
                    writer.WriteInt(nalLength);
                    writer.WriteBuffer(package.Buffer, nalStart, nalLength);
                    nalType = FindNextNal(package.Buffer);
                }
                else
                {
                    // Offset already sits on the next start code, so this call only reads its
                    // type.
                    nalType = FindNextNal(package.Buffer);
                }
            }

            if (writer.BytesWritten > 0)
            {
                result.frameData = new MediaPackage();
                // GetBuffer can return an array longer than the data, so DataLength comes from
                // BytesWritten.
                result.frameData.Buffer = (writer.stream as MemoryStream).GetBuffer();
                result.frameData.DataLength = (int)writer.BytesWritten;
                result.frameData.startTime = package.startTime;
                result.frameData.endTime = package.endTime;
            }

            return result;
        }
    }
}
