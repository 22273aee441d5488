/*
 * Converts a buffer of NAL units separated by 00 00 01 start codes into length-prefixed form. SPS
 * and PPS units are copied into separate arrays. Slice, IDR slice and auxiliary units are written
 * as an int length followed by their bytes, and all other types are skipped. TransformNal resets
 * the fields currentOffset and bufferSize, which it shares with FindStartCode.
 */
using System;

namespace GarriTor.MP4Toolkit
{
	internal class H264Transform
	{
		int currentOffset;
		int bufferSize;

		/// <summary>
		/// Scans forward from currentOffset and stops on the first zero of a start code. It returns
		/// the low 5 bits of the byte after the code, so 0x67 gives 7. It returns NAL_UT_RESERVED
		/// if no code is found before bufferSize-3.
		/// </summary>
		H264NalType FindStartCode(byte[] buffer)
		{
			while (currentOffset < bufferSize - 3)
			{
				if (buffer[currentOffset] == 0 && buffer[currentOffset+1] == 0 && buffer[currentOffset+2] == 1)
				{
					return (H264NalType)(buffer[currentOffset + 3] & 0x1f);
				}

				currentOffset++;
			}

			return H264NalType.NAL_UT_RESERVED;
		}

		public H264TransformPackage TransformNal(MediaPackage mp)
		{
			H264TransformPackage transformPackage = new H264TransformPackage();

			MP4StreamWriter writer = new MP4StreamWriter();

			this.currentOffset = 0; //start
			this.bufferSize = mp.DataLength;
			H264NalType nalType = FindStartCode(mp.Buffer);
			int lastOffset = 0;

			while (currentOffset < bufferSize - 3 && nalType != H264NalType.NAL_UT_RESERVED)
			{
				if (nalType != H264NalType.NAL_UT_RESERVED)
				{
					lastOffset = currentOffset;
					// This steps off the current start code so that the next search finds the
					// following one. Its result is ignored, and the next type is read later.
					currentOffset++; //because zeros are common last offset stays desired value
					FindStartCode(mp.Buffer);

					if (nalType == H264NalType.NAL_UT_SPS || nalType == H264NalType.NAL_UT_SPS_EX)
					{
						// If no further start code is found, currentOffset+2 is the last byte.
						// Otherwise the zeros before the next code are stepped back over. Example:
						// 00 00 01 67 AA BB 00 00 01 gives lastOffset 3 and end 5, so the length
						// is 3.
						if(currentOffset == bufferSize - 3)
							currentOffset += 2;
						else
							currentOffset -= mp.Buffer[currentOffset - 1] == 0 ? 2 : 1;

						lastOffset += 3;

						int length = currentOffset - lastOffset + 1;
						transformPackage.sps = new byte[length];
						Array.Copy(mp.Buffer, lastOffset, transformPackage.sps, 0, length);

						nalType = FindStartCode(mp.Buffer);
					}
					else if (nalType == H264NalType.NAL_UT_PPS)
					{
						if (currentOffset == bufferSize - 3)
							currentOffset += 2;
						else
							currentOffset -= mp.Buffer[currentOffset - 1] == 0 ? 2 : 1;

						lastOffset += 3;

						int length = currentOffset - lastOffset + 1;
						transformPackage.pps = new byte[length];
						Array.Copy(mp.Buffer, lastOffset, transformPackage.pps, 0, length);

						nalType = FindStartCode(mp.Buffer);
					}
					else
					{
						if (nalType == H264NalType.NAL_UT_SLICE || nalType == H264NalType.NAL_UT_AUXILIARY || nalType == H264NalType.NAL_UT_IDR_SLICE)
						{
							// Unlike the SPS and PPS cases, this end offset is exclusive, so the
							// length has no +1.
							if (currentOffset == bufferSize - 3)
								currentOffset += 3;
							else if (mp.Buffer[currentOffset - 1] == 0)
								currentOffset--;

							lastOffset += 3;

							int length = currentOffset - lastOffset;

							System.Console.WriteLine("Writing {0} bytes", length);

							writer.WriteInt(length);
							writer.WriteBuffer(mp.Buffer, lastOffset, length);

							nalType = FindStartCode(mp.Buffer);
						}
						else
						{
							nalType = FindStartCode(mp.Buffer);
						}
					}
				}
				
			}

			// GetBuffer returns the stream's whole internal array, which can be longer than the
			// data, so DataLength holds the real size.
			if (writer.BytesWritten > 0)
			{
				transformPackage.frameData = new MediaPackage();
				transformPackage.frameData.Buffer = (writer.stream as System.IO.MemoryStream).GetBuffer();
				transformPackage.frameData.DataLength = (int)writer.BytesWritten;
				transformPackage.frameData.startTime = mp.startTime;
				transformPackage.frameData.endTime = mp.endTime;
			}

			return transformPackage;
		}
	}

}
