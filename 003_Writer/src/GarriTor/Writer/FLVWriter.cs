using System;
using System.Collections.Generic;
using System.IO;

namespace GarriTor.Writer
{
    // A basic class to write FLV frames.
    public class FLVWriter : Writer, IDisposable
    {
        // File stream that is underneath m_writer. Kept here to ensure that droping this class will also close
        // the file. 
        Stream m_fs;

        // A binary writer to write to the FLV file.
        BinaryWriter m_writer;

        // A list of track information.
        List<TrackInfo> m_trackList;

        // The FLV header.
        FLVHeader m_header;

        // The meta data parameters.
        Dictionary<string, Object> m_metadataParams;

        // A boolean value to denote if we are disposed.
        bool m_fDisposed;

        // A buffer to hold our encoder data.
        byte[] m_encodeBuffer;

        // The current position of our write in the encode buffer.
        uint m_positionInEncodeBuffer;

        // The accumulated duration of the video packages.
        double m_videoDuration;

        // Where the metadata tag begins.
        long m_metadataTagStart;

        // A boolean value to denote if this is a seekable internal file. if the file is seekable
        // then the metadata tag will be revisited.
        bool m_fIsSeekable;

        // Our output file name.
        string m_outputFilename;

        // Delegate manager instance.
        DelegateManager m_obsoletedManager = new DelegateManager();

        // A boolean value that denotes if we will write in compatibility mode.
        bool m_fWriteDurationInCompatibilityMode;

        // Where the NAL unit last returned by FindNalUnit begins in its package.
        int m_foundNalStart;

        // FLV Constructor.
        public FLVWriter()
        {
            // Initialize our members.
            m_trackList = new List<TrackInfo>();

            // Initialize our meta data information.
            m_metadataParams = new Dictionary<string, object>();

            // FLV is very open to seeking.
            IsSeekable = true;

            // Create a basic encode buffer.
            m_encodeBuffer = new byte[1024 * 200];

            // Initially, our position is zero.
            m_positionInEncodeBuffer = 0;

            m_fWriteDurationInCompatibilityMode = true;
        }

        // Destructor. This ensures that the selected underlying resources will be disposed.
        ~FLVWriter()
        {
            // Dispose our resources.
            Dispose(false);
        }

        // This Dispose function conforms with the .net style of Dispose functions.
        public void Dispose()
        {
            // Multiple calls to Dispose should not dispose our object twice.
            Dispose(true);

            // There is no need to call the destructor after dispose has been called.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Managed streams are closed only when disposing is true. From the finalizer only the flag
        /// is set, as the streams may already have been finalized.
        /// </summary>
        public void Dispose(bool disposing)
        {
            // Are we disposed?
            if (m_fDisposed == false)
            {
                // Should we dispose our managed resources?
                if (disposing == true)
                {
                    // Close our writer.
                    ReallyClose();

                    // Clear our track list.
                    m_trackList.Clear();
                }
            }

            // Denote that we are disposed, we would not want to dispose our resources twice.
            m_fDisposed = true;
        }

        // This function adds a track description to the FLV file. 
        public TrackInfo AddTrack(TrackInfo track)
        {
            // Add the track to the internal list.
            m_trackList.Add(track);

            // update the tracknumber.
            track.TrackNumber = (uint)m_trackList.Count;

            // Numbers start at 1 and follow the order of AddTrack calls. A track added twice
            // appears twice in the list and keeps the later number.
            return track;
        }

        // This function ends a specific track. For a video track, the metadata tag is rewritten with the duration.
        public void EndTrack(TrackInfo track)
        {
            // Are we a video stream? If so, seek back to patch up our metadata tag.
            if (track.TrackCategory == TrackCategories.Video)
            {
                // Are we seekable?
                if (IsSeekable == true)
                {
                    // Seek back to our metadata position.
                    long position = m_fs.Position;
                    m_fs.Position = m_metadataTagStart;

                    // Update our duration.
                    m_metadataParams["duration"] = m_videoDuration;

                    // Rewrite our metadata tag, then return to the end so later tags follow the media data.
                    EncodeMetadataTags();
                    m_fs.Position = position;
                }
            }
        }

        // Returns if the filetarget is seekable. This is settable before initializing the writer.
        public bool IsSeekable
        {
            get
            {
                return m_fIsSeekable;
            }
            // Must be set before Init. When false there, no metadata position is recorded, and
            // EndTrack would seek to the file start if this became true later.
            set
            {
                m_fIsSeekable = value;
            }
        }

        // Returns the output filename of this writer. This is settable before initializing the writer.
        public string Filename
        {
            get
            {
                return m_outputFilename;
            }
            set
            {
                // Init opens this path with FileMode.Create, which replaces an existing file.
                m_outputFilename = value;
            }
        }

        // This flag denotes whether we are writing in flash compatibility mode.
        public bool CompatibilityMode
        {
            get
            {
                return m_fWriteDurationInCompatibilityMode;
            }
            set
            {
                m_fWriteDurationInCompatibilityMode = value;
            }

        }

        // This function initializes the FLV file. This writes the basic header to it.
        public bool Init()
        {
            // Open the outputfile.
            m_fs = new FileStream(Filename, FileMode.Create);

            // Initialize our writer.
            m_writer = new BinaryWriter(m_fs);

            // Initialize our header.
            m_header = new FLVHeader();

            // Go over the file information, and grab relevant tracks to put in the metadata tag.
            foreach (TrackInfo track in m_trackList)
            {
                // Is this an audio track?
                if (track.TrackCategory == TrackCategories.Audio)
                {
                    // Yup, set the audio flag on the header.
                    m_header.hasAudio = true;

                    // Set the respective tracks.
                    m_metadataParams["audiodatarate"] = track.Audio.Bitrate / 1000.0;
                    m_metadataParams["audiosamplerate"] = (double)track.Audio.SampleFrequency;
                    m_metadataParams["stereo"] = (double)track.Audio.Channels;
                }


                // is this a video track?
                if (track.TrackCategory == TrackCategories.Video)
                {
                    // Yup, set the video flag on the header.
                    m_header.hasVideo = true;

                    // Set the respective tracks.
                    m_metadataParams["width"] = (double)track.Video.Width;
                    m_metadataParams["height"] = (double)track.Video.Height;
                    // The int cast drops the fraction, so a framerate of 29.97 is stored as 29.0.
                    m_metadataParams["framerate"] = (double)(int)track.Video.Framerate;
                    m_metadataParams["videoframerate"] = (double)(int)track.Video.Framerate;
                }
            }


            // Write the comprarative information for our file.
            m_metadataParams["canSeekToEnd"] = IsSeekable;

            // Add an initial duration of zero.
            m_metadataParams["duration"] = 0.0;

            // Write the header of the file.
            EncodeFileHeader(m_header.CompileBuffer());

            // This is our place to seek back to.
            if (IsSeekable)
                m_metadataTagStart = m_fs.Position;

            // Insert our metadata tags.
            EncodeMetadataTags();

            return true;
        }

        // This function writes a frame of the given track to the FLV file.
        public bool WriteTrack(TrackInfo track, MediaPackage mediaPack, bool isKeyFrame)
        {
            // What data are we writing?
            switch (track.TrackCategory)
            {

                case TrackCategories.Audio:
                    WriteAudio(track, mediaPack, isKeyFrame);
                    break;

                case TrackCategories.Video:
                    WriteVideo(track, mediaPack, isKeyFrame);
                    break;
            }

            // Always true, whatever the category or the result of WriteAudio and WriteVideo.
            return true;
        }

        // This function writes a frame to the FLV file.
        public override bool WriteTrack(TrackInfo track, MediaPackage mediaPack)
        {
            // Without the flag, AVC frames other than Begin packages are marked as inter frames.
            return WriteTrack(track, mediaPack, false);
        }

        #region inline SPS
        
        // Writes an audio package in our internal encoder buffer.
        bool WriteAudio(TrackInfo track, MediaPackage mediaPack, bool isKeyFrame)
        {
            // Calculate our deltatime from the timestamp.
            double deltatime = (mediaPack.startTime * 1000);

            uint lengthPosition;
            uint positionTagSize;

            // Construct the packet we would write to the buffer.
            m_positionInEncodeBuffer = 0;
            // The 32 spare bytes cover the 11-byte tag header, two AAC bytes and the four-byte
            // trailing size.
            EnsureEncodeBufferCapacity((long)mediaPack.Buffer.Length + 32);
            ByteWriter.WriteByte(m_encodeBuffer, ref m_positionInEncodeBuffer, 0x8); // Flash Audio 
            // Remembered so the data size can be patched once the body is written; the value
            // written next is only a placeholder.
            lengthPosition = m_positionInEncodeBuffer;
            ByteWriter.WriteUInt24(m_encodeBuffer, ref m_positionInEncodeBuffer, mediaPack.Buffer.Length); // datalength 
            // The tag timestamp is three bytes followed by an extended byte. Written most
            // significant byte first, shifting left by 8 puts the low 24 bits of the milliseconds
            // first and a zero extended byte last. A startTime of 1.5 gives 1500, written as 1500
            // << 8 = 384000.
            ByteWriter.WriteUInt32(m_encodeBuffer, ref m_positionInEncodeBuffer, ((int)(deltatime)) << 8); // timestamp 
            ByteWriter.WriteUInt24(m_encodeBuffer, ref m_positionInEncodeBuffer, 0); // stream ID 
            positionTagSize = m_positionInEncodeBuffer;

            // go through the track type to find the encoding types.
            switch (track.TrackType)
            {
                case TrackTypes.AAC:
                    // Handled below.
                    break;

                // Other codecs are written as they are.
                default:
                    ByteWriter.WriteBytes(m_encodeBuffer, ref m_positionInEncodeBuffer, mediaPack.Buffer);
                    // The length covers only the bytes after the 11-byte tag header.
                    ByteWriter.WriteUInt24(m_encodeBuffer, ref lengthPosition, (int)(m_positionInEncodeBuffer - positionTagSize));
                    ByteWriter.WriteInt32(m_encodeBuffer, ref m_positionInEncodeBuffer, (int)m_positionInEncodeBuffer);
                    WriteFlvData(m_encodeBuffer, 0, m_positionInEncodeBuffer);
                    return true;
            }

            byte audioByte;

            //mp3 = 2, pcm = 0, NellyMoser_16 = 4, AAC = 10, Speex = 11
            audioByte = 160; // AAC
            // Rate goes in bits 2 and 3, sample size in bit 1, channels in bit 0. With the AAC
            // nibble 0xA0 the byte is always 0xAF, whatever the track's sample frequency or
            // channel count.
            audioByte |= 12; // 44khz
            audioByte |= 2; // 16bit
            audioByte |= 1; // stereo

            // Encode the audio format. This is our frame information
            // and should be within the first byte of the datapacket.
            ByteWriter.WriteByte(m_encodeBuffer, ref m_positionInEncodeBuffer, audioByte);
            byte packetType = 1;


            // Begin packages are sent as the AAC sequence header, type 0; all others as raw
            // frames, type 1.
            if (mediaPack.PackageType == MediaPackage.PackageTypes.MediaPackage_Begin)
                packetType = 0;

            // Write our AAC packet type.
            ByteWriter.WriteByte(m_encodeBuffer, ref m_positionInEncodeBuffer, packetType);

            // Write the data packet to the buffer.
            ByteWriter.WriteBytes(m_encodeBuffer, ref m_positionInEncodeBuffer, mediaPack.Buffer);

            // Update our combined length in the FLV tag header to contain everything we wrote.
            ByteWriter.WriteUInt24(m_encodeBuffer, ref lengthPosition, (int)(m_positionInEncodeBuffer - positionTagSize));

            // Encode the total length of the tag into the FLV frame.
            int backupPosition = (int)m_positionInEncodeBuffer;
            // The trailing previous-tag size is everything in the buffer: the 11-byte header plus
            // the body. A 100-byte AAC frame gives 11 + 2 + 100 = 113.
            ByteWriter.WriteInt32(m_encodeBuffer, ref m_positionInEncodeBuffer, backupPosition);

            // Write our buffer to the file.
            WriteFlvData(m_encodeBuffer, 0, m_positionInEncodeBuffer);
            return true;
        }

        // This function writes an AVC decoder configuration record holding the given SPS and PPS.
        private void WriteInlineSPSAndPPS(byte[] frameBuffer, 
            ref uint writePosition, byte[] SPS, byte[] PPS)
        {
            // Configuration version.
            frameBuffer[writePosition++] = 0x01;

            // Profile, compatibility and level.
            frameBuffer[writePosition++] = 0x42;
            // Profile, compatibility and level are fixed here, not read from the SPS bytes.
            frameBuffer[writePosition++] = 0xE0;
            frameBuffer[writePosition++] = 0x1E;

            // Four byte NAL lengths and a single SPS.
            frameBuffer[writePosition++] = 0xFF;
            // 0xFF declares four-byte NAL unit lengths, matching the WriteInt32 prefix written
            // before each unit. 0xE1 declares exactly one SPS.
            frameBuffer[writePosition++] = 0xE1;

            // Write the SPS length.
            frameBuffer[writePosition++] = (byte)((SPS.Length & 0xFF00) >> 8);
            // SPS and PPS lengths are two bytes, most significant first, so only lengths below
            // 65536 are kept intact.
            frameBuffer[writePosition++] = (byte)((SPS.Length & 0x00FF));

            // Write our SPS.
            ByteWriter.WriteBytes(frameBuffer, ref writePosition, SPS);

            // A single PPS and its length.
            frameBuffer[writePosition++] = 0x1;
            frameBuffer[writePosition++] = (byte)((PPS.Length & 0xFF00) >> 8);
            frameBuffer[writePosition++] = (byte)((PPS.Length & 0x00FF));

            // Write our PPS.
            ByteWriter.WriteBytes(frameBuffer, ref writePosition, PPS);
        }

        // Finds a NAL unit of the given type in the package, starting at the given index. A type of zero
        // finds any NAL unit with a non-zero type. Returns the NAL unit without its start code.
        private byte[] FindNalUnit(byte[] package, int incomingStartIndex, byte foundNalID)
        {
            // Stopping three bytes short keeps package[r + 3], the NAL header byte, in range. A
            // four-byte start code is matched through its last three bytes.
            for (int r = incomingStartIndex; r < package.Length - 3; r++)
            {
                // Look for a start code.
                if (package[r] != 0 || package[r + 1] != 0 || package[r + 2] != 1)
                    continue;

                // The low five bits of the NAL header byte give the unit type. The SPS is looked
                // up as 7 and the PPS as 8, so a header byte of 0x67 yields 7.
                int nalType = package[r + 3] & 0x1F;

                // Is this the NAL unit we are looking for?
                if (nalType != foundNalID && (foundNalID != 0 || nalType == 0))
                    continue;

                // Look for the start code of the next NAL unit.
                int endIndex = r + 3;
                m_foundNalStart = endIndex;
                bool foundNext = false;
                while (endIndex < package.Length - 2)
                {
                    if (package[endIndex] == 0 && package[endIndex + 1] == 0 && package[endIndex + 2] == 1)
                    {
                        foundNext = true;
                        break;
                    }

                    endIndex++;
                }

                if (foundNext == true)
                {
                    // Drops the zero byte just before the next start code, so a following four-byte
                    // code 00 00 00 01 leaves none of its zeros in the result. With four-byte
                    // codes at offsets 0 and 10, the unit is bytes 4 to 9, six bytes.
                    if (package[endIndex - 1] == 0)
                        endIndex--;
                    byte[] unit = new byte[endIndex - r - 3];

                    System.Array.Copy(package, r + 3, unit, 0, endIndex - r - 3);

                    return unit;
                }

                // Without a following start code the unit runs to the end of the package.
                byte[] lastUnit = new byte[package.Length - r - 3];

                System.Array.Copy(package, r + 3, lastUnit, 0, package.Length - r - 3);

                return lastUnit;
            }

            // Null means no matching unit; callers treat it as a failed search or as the end of
            // the units.
            return null;
        }

        #endregion

        // This function writes a video package in our internal encoder buffer.
        bool WriteVideo(TrackInfo track, MediaPackage mediaPack, bool isKeyFrame)
        {
            uint lengthPosition;

            // Calculate our deltatime from the timestamp.
            double deltatime = (mediaPack.startTime * 1000);

            // Construct the packet we would write to the buffer.
            m_positionInEncodeBuffer = 0;

            // Accumulate the duration of the video.
            m_videoDuration += mediaPack.endTime;

            // The 32 spare bytes cover the 11-byte tag header, five bytes of video header and the
            // four-byte trailing size. NAL units and configuration records grow the buffer again
            // as they are written.
            EnsureEncodeBufferCapacity((long)mediaPack.Buffer.Length + 32);

            ByteWriter.WriteByte(m_encodeBuffer, ref m_positionInEncodeBuffer, 0x9); // Flash Video 
            lengthPosition = m_positionInEncodeBuffer;
            ByteWriter.WriteUInt24(m_encodeBuffer, ref m_positionInEncodeBuffer, mediaPack.Buffer.Length); // datalength 
            // Same timestamp layout as for audio. Only the low 24 bits of the milliseconds
            // survive, so times from 16777216 ms (about 4.66 hours) on wrap to zero.
            ByteWriter.WriteUInt32(m_encodeBuffer, ref m_positionInEncodeBuffer, ((int)(deltatime)) << 8); // timestamp 
            ByteWriter.WriteUInt24(m_encodeBuffer, ref m_positionInEncodeBuffer, 0); // stream ID 
            uint positionTagSize = m_positionInEncodeBuffer;

            // Only H.264 video is written.
            if (track.TrackType != TrackTypes.H264)
                return true;

            // Encode the frame type and codec into the first byte of the datapacket.
            // Keyframes and sequence headers are marked as keyframes.
            byte videoByte = 2;
            if (isKeyFrame || mediaPack.PackageType == MediaPackage.PackageTypes.MediaPackage_Begin)
                videoByte = 1;
            // Frame type goes in the upper nibble and codec 7 in the lower, giving 0x17 for
            // keyframes and sequence headers and 0x27 otherwise.
            videoByte <<= 4;
            videoByte |= 7;
            ByteWriter.WriteByte(m_encodeBuffer, ref m_positionInEncodeBuffer, videoByte);

            // The packet type is 0 for the sequence header and 1 for NAL units.
            byte packetType = 1;

            if (mediaPack.PackageType == MediaPackage.PackageTypes.MediaPackage_Begin)
                packetType = 0;

            // Write our packetType and the composition time.
            ByteWriter.WriteByte(m_encodeBuffer, ref m_positionInEncodeBuffer, packetType);
            // The composition time offset is always zero, so presentation time equals the tag
            // timestamp.
            ByteWriter.WriteUInt24(m_encodeBuffer, ref m_positionInEncodeBuffer, 0);

            if (packetType == 0)
            {
                // The sequence header needs the SPS and PPS.
                byte[] SPS = FindNalUnit(mediaPack.Buffer, 0, 7);
                byte[] PPS = FindNalUnit(mediaPack.Buffer, 0, 8);

                // Is our search variable valid?
                if (SPS == null)
                {
                    // Nothing reaches the file for this package, though its endTime is already in
                    // the duration.
                    return false;
                }

                if (PPS == null)
                {
                    return false;
                }

                // The configuration record adds 11 fixed bytes around the SPS and PPS, and the
                // trailing size four more.
                EnsureEncodeBufferCapacity((long)SPS.Length + PPS.Length + 32);

                // Write our decoder configuration.
                WriteInlineSPSAndPPS(m_encodeBuffer, 
                    ref m_positionInEncodeBuffer, SPS, PPS);
            }
            else
            {
                // Write every NAL unit with its length in front.
                int searchPosition = 0;
                while (searchPosition < mediaPack.Buffer.Length)
                {
                    byte[] nalUnit = FindNalUnit(mediaPack.Buffer, searchPosition, 0);
                    if (nalUnit == null)
                        break;

                    // Eight spare bytes hold the length prefix and, after the last unit, the
                    // trailing tag size.
                    EnsureEncodeBufferCapacity((long)nalUnit.Length + 8);

                    // The four-byte length takes the place of the start code; its width must agree
                    // with the 0xFF length size in the decoder configuration.
                    ByteWriter.WriteInt32(m_encodeBuffer, ref m_positionInEncodeBuffer, nalUnit.Length);
                    ByteWriter.WriteBytes(m_encodeBuffer, ref m_positionInEncodeBuffer, nalUnit);
                    searchPosition = m_foundNalStart + nalUnit.Length;
                }
            }

            // Update our combined length in the FLV tag header to contain everything we wrote.
            ByteWriter.WriteUInt24(m_encodeBuffer, ref lengthPosition, (int)(m_positionInEncodeBuffer - positionTagSize));

            // Encode the total length of the tag into the FLV frame.
            int backupPosition = (int)m_positionInEncodeBuffer;
            // The buffer always starts at the tag header, so the position equals the full tag
            // size.
            ByteWriter.WriteInt32(m_encodeBuffer, ref m_positionInEncodeBuffer, backupPosition);

            // Write our buffer to the file.
            WriteFlvData(m_encodeBuffer, 0, m_positionInEncodeBuffer);


            return true;
        }

        // Grows the encode buffer so that the given number of bytes fits after the current position.
        private void EnsureEncodeBufferCapacity(long additional)
        {
            long required = m_positionInEncodeBuffer + additional;
            if (required <= m_encodeBuffer.Length)
                return;

            // Growing to at least double avoids resizing for every large package: a 204800-byte
            // buffer asked for 300032 bytes becomes 409600.
            long newSize = Math.Max(required, (long)m_encodeBuffer.Length * 2);
            // Array lengths are int, so the size is capped at int.MaxValue.
            Array.Resize(ref m_encodeBuffer, (int)Math.Min(newSize, int.MaxValue));
        }

        // This function really destroys our resources including those closed by the dispose function.
        void ReallyClose()
        {
            // Do we have a filestream to close?
            if (m_fs != null)
            {
                // Close it.
                m_fs.Close();
            }

            // Do we have a binary stream to close?
            if (m_writer != null)
            {
                // Close the binary stream.
                m_writer.Close();
            }
        }

        // This function writes the FLV file header to the destination.
        void EncodeFileHeader(byte[] incomingBuffer)
        {
            // When seekable, m_metadataTagStart is taken right after this header, so the metadata
            // tag follows it directly.
            WriteFlvData(incomingBuffer, 0, incomingBuffer.Length);
        }

        // This is a helper function that writes data to the FLV file.
        void WriteFlvData(byte[] buffer, int start, uint length)
        {
            WriteFlvData(buffer, start, (int)length);
        }

        // This is a helper function that writes data to the FLV file.
        void WriteFlvData(byte[] buffer, int start, int length)
        {
            // Write our buffer to the file.
            m_writer.Write(buffer, start, length);
        }

        // This function encodes a metadata value into the buffer.
        void EncodeMetadataValue(byte[] buffer, ref uint writeOut, object param)
        {
            // Only strings, booleans and doubles are encoded; any other type writes no bytes,
            // which is why Init converts numbers to double.
            Type valueType = param.GetType();

            if (valueType == typeof(string))
            {
                ByteWriter.WriteStringWithType(buffer, ref writeOut, (string)param);
            }
            else
                if (valueType == typeof(bool))
                {
                    ByteWriter.WriteBoolean(buffer, ref writeOut, (bool)param);
                }
                else
                    if (valueType == typeof(double))
                    {
                        ByteWriter.WriteNumber(buffer, ref writeOut, (double)param);
                    }
        }

        // This function encodes a key-value pair into the metadata ECMA array.
        void EncodeMetadataPair(byte[] buffer, ref uint writeOut, KeyValuePair<string, object> param)
        {
            // Keys inside the ECMA array carry no type marker, unlike values.
            ByteWriter.WriteString(buffer, ref writeOut, param.Key);

            EncodeMetadataValue(buffer, ref writeOut, param.Value);
        }

        // This function encodes the ECMA array of metadata elements.
        void EncodeMetadataArray(byte[] buffer, ref uint writeOut, Dictionary<string, object> param)
        {
            // write our ECMA header.
            ByteWriter.WriteByte(buffer, ref writeOut, 8);

            // write the number of entries in the ECMA.
            ByteWriter.WriteUInt32(buffer, ref writeOut, param.Count);

            // Write our ECMA pairs.
            foreach (KeyValuePair<string, object> pair in param)
            {
                // Pairs follow dictionary enumeration order; their number must equal the count
                // written above.
                EncodeMetadataPair(buffer, ref writeOut, pair);
            }

            // Write the object end marker.
            ByteWriter.WriteUInt24(buffer, ref writeOut, 0x9);
        }

        // This function constructs a metadatatag and writes it to the file.
        void EncodeMetadataTags()
        {
            // Allocate a buffer to write our metadata to.
            byte[] buffer = new byte[10000];
            // This 10000-byte buffer does not grow, so all metadata must fit in it. EndTrack
            // rewrites the tag in place over the first one, so its encoded size must stay the
            // same; between the two writes only the double duration changes.
            uint writeOut = 0;

            // Write the metadata tag.
            ByteWriter.WriteByte(buffer, ref writeOut, 0x12);

            // Leaves room for the three-byte data size, filled in once the body length is known.
            writeOut += 3;

            // Write and pad the timestamp of the metadatatag.
            ByteWriter.WriteUInt32(buffer, ref writeOut, 0);
            ByteWriter.WriteUInt24(buffer, ref writeOut, 0);

            // We will write our total length here.
            uint totalLength = writeOut;

            // Write our onmetadata tag.
            ByteWriter.WriteStringWithType(buffer, ref writeOut, "onMetaData");

            // Write our metadata parameters.
            EncodeMetadataArray(buffer, ref writeOut, m_metadataParams);

            // Write the length of the metadata tag.
            uint tempWriteOut = 1;
            // Position 1 is the data size just after the tag type byte. The size excludes the
            // 11-byte header, which ends at totalLength.
            ByteWriter.WriteUInt24(buffer, ref tempWriteOut, (int)(writeOut - totalLength));

            // Encode the total length of the tag into the FLV frame.
            int backupPosition = (int)writeOut;
            // Trailing previous-tag size: header plus body, equal to writeOut.
            ByteWriter.WriteUInt32(buffer, ref writeOut, backupPosition);

            // Write our data to the file.
            WriteFlvData(buffer, 0, (int)writeOut);
        }
    }
}
