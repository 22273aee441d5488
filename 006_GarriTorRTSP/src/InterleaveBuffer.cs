/*
 * Reassembles an RTSP connection's byte stream, in which binary data packets framed with '$' are
 * interleaved with text signalling messages. A socket handler appends received bytes with
 * AddBuffer, then calls ParseData repeatedly. Each call cuts at most one complete unit from the
 * front of internalBuffer into an InterleaveSlice and queues it, returning false when more bytes
 * are needed. Consumed bytes are shifted out by AdvanceOffset, so Offset is zero between calls.
 * Consumers take results with GetSlice, and the queue is guarded by sliceLock.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace GarriTor.RTSP
{
    /// <summary>
    /// This can be used behind any socket class, in the async receive event, 
    /// for example
    /// </summary>
    public class InterleaveBuffer : IDisposable
    {
        private Queue<InterleaveSlice> slices;

        /// <summary>
        /// Holds unparsed bytes in positions 0..dataLength-1. Its capacity grows in AddBuffer and
        /// never shrinks.
        /// </summary>
        private byte[] internalBuffer;

        private int Offset;

        private int resizeInc;

        private int dataLength;

        private System.Text.ASCIIEncoding asciiEncoder;

        private System.Threading.Mutex sliceLock;

        /// <summary>
        /// Counts only binary data slices; signalling messages are not included.
        /// </summary>
        private UInt32 successfulSlices;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="projectedBufferSize">The projected buffer size</param>
        /// <param name="resizeIncrements">The increments we should resize by</param>
        public InterleaveBuffer(int projectedBufferSize, int resizeIncrements)
        {
            resizeInc = resizeIncrements;
            internalBuffer = new byte[projectedBufferSize];
            asciiEncoder = new System.Text.ASCIIEncoding();
            slices = new Queue<InterleaveSlice>();
            sliceLock = new System.Threading.Mutex();
            dataLength = 0;
        }

        #region IDisposable Members

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                slices.Clear();
                if (sliceLock != null)
                {
                    sliceLock.Dispose();
                }
            }
            else
            {
                Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        /// <summary>
        /// Add a buffer to the internal buffer
        /// </summary>
        public void AddBuffer(byte[] buffer, Int32 bufferLength)
        {
            int internalSize = internalBuffer.Length;

            // Grows at most once per call, by at least bufferLength, which is always enough
            // because dataLength never exceeds the capacity. For example, with capacity 1024,
            // resizeInc 512 and dataLength 900, adding 200 bytes grows the buffer to 1536, while
            // adding 600 grows it to 1624.
            if ((dataLength + bufferLength) > internalSize)
            {
                int newSize;

                int resizeIncrement = resizeInc;

                if (bufferLength > resizeIncrement)
                {
                    newSize = (internalSize + bufferLength);
                }
                else
                {
                    newSize = (resizeIncrement + internalSize);
                }


                Array.Resize<byte>(ref internalBuffer, newSize);
            }


            Array.Copy(buffer, 0, internalBuffer, dataLength, bufferLength);

            dataLength += bufferLength;
        }

        /// <summary>
        /// Parse the data.
        /// </summary>
        public bool ParseData()
        {
            // Offset is zero here after any AdvanceOffset, so the first unparsed byte decides the
            // frame type: '$' means a binary interleaved packet, and anything else is treated as
            // text signalling.
            if (internalBuffer[Offset] == '$')
            {
                return ProcessSlice();
            }
            else
            {
                return ProcessMessage();
            }
        }

        /// <summary>
        /// Get a slice from the queue.
        /// Return null if none exists.
        /// </summary>
        public InterleaveSlice GetSlice()
        {
            // Returns null without taking the lock when the queue is empty.
            if (slices.Count == 0)
            {
                return null;
            }

            InterleaveSlice sliceToReturn;

            lock (sliceLock)
            {
                sliceToReturn = slices.Dequeue();
            }

            return sliceToReturn;
        }

        /// <summary>
        /// Process a slice.
        /// </summary>
        private bool ProcessSlice()
        {
            // The '$' byte, a channel byte and a two-byte length.
            const byte slicePrefixLength = 4;

            if (dataLength < slicePrefixLength)
            {
                return false;
            }

            UInt16 sliceLength;
            Byte channel;

            int sliceStart = Offset;

            channel = internalBuffer[sliceStart + 1];

            // The length is big-endian. For example, the prefix bytes 24 01 00 0A give channel 1
            // and a 10-byte payload, so the whole packet is 14 bytes.
            sliceLength = (UInt16)((internalBuffer[sliceStart + 2] << 8) + internalBuffer[sliceStart + 3]);

            int slicePacketLength = sliceLength + sliceStart + slicePrefixLength;

            // Waits, returning false, until the whole payload is buffered. The partial bytes stay
            // for a later call.
            if (slicePacketLength > dataLength)
            {
                return false;
            }

            successfulSlices++;

            var sliceData = new byte[sliceLength];

            Array.Copy(internalBuffer, (sliceStart + slicePrefixLength), sliceData, 0, sliceLength);

            AdvanceOffset(sliceLength + slicePrefixLength);

            InterleaveSlice slice = new InterleaveSlice(sliceData, channel, InterleaveContentType.DATA);

            AddSlice(slice);

            return true;
        }

        /// <summary>
        /// Process a message.
        /// </summary>
        private bool ProcessMessage()
        {
            
            int i;
            int lengthIndex;
            Byte[] data;

            int startOffset = Offset;

            i = startOffset;
            
            int upperBounds = dataLength;

            // Fewer than four bytes cannot contain the CRLFCRLF terminator.
            if (i >= upperBounds - 3)
            {
                return false;
            }

            // x stays two ahead of i, so together they test the four bytes i..i+3 for CR LF CR LF.
            int x = i + 2;

            /*
              Do a search. When we find the \r\n\r\n that ends the header,
              look for a content length.  
            */
            int messageSize;

            int messageLength;

            string strdata;

            string strtofind;

            do
            {
                if (
                   internalBuffer[i] == '\r' &&
                       internalBuffer[x - 1] == '\n' &&
                       internalBuffer[x] == '\r' &&
                       internalBuffer[x + 1] == '\n'
                   )
                {
                    // The header size includes the four terminator bytes. A terminator starting 40
                    // bytes in gives messageSize 44.
                    messageSize = (i - startOffset) + 4;
                    data = new Byte[messageSize];

                    Array.Copy(internalBuffer, startOffset, data, 0, messageSize);

                    // Uppercased so that the Content-Length search ignores case.
                    strdata = Encoding.ASCII.GetString(data, 0, data.Length).ToUpper();

                    strtofind = "CONTENT-LENGTH:";

                    lengthIndex = strdata.IndexOf(strtofind);

                    // With no Content-Length, the header alone is one complete message.
                    if (lengthIndex == -1)
                    {
                        AdvanceOffset(messageSize);


                        InterleaveSlice slice =
                            new InterleaveSlice(data, 0, InterleaveContentType.SIGNALING);

                        AddSlice(slice);
                        
                        return true;
                    }

                    int lineEnd = strdata.IndexOf("\r\n", lengthIndex);

                    if (lineEnd == -1)
                    {
                        return false;
                    }

                    int contentLength;

                    // A length that is not a plain unsigned number, or one large enough to
                    // overflow messageSize plus contentLength, causes only the header to be
                    // emitted. Any body bytes then stay at the front of the buffer for later
                    // parsing.
                    if (!int.TryParse(strdata.Substring(strtofind.Length + lengthIndex, (lineEnd - lengthIndex) - strtofind.Length).Trim(),
                            NumberStyles.None, CultureInfo.InvariantCulture, out contentLength) ||
                        contentLength > int.MaxValue - messageSize)
                    {
                        AdvanceOffset(messageSize);

                        InterleaveSlice headerSlice =
                            new InterleaveSlice(data, 0, InterleaveContentType.SIGNALING);

                        AddSlice(headerSlice);

                        return true;
                    }

                    // For example, a 44-byte header with "Content-Length: 100" needs 144 buffered
                    // bytes.
                    messageLength = contentLength + messageSize;

                    upperBounds = dataLength;
                    startOffset = Offset;

                    // The header and body are copied into one slice only when the full body has
                    // arrived.
                    if ((upperBounds - startOffset) >= messageLength)
                    {
                        var messageData = new byte[messageLength];

                        Array.Copy(internalBuffer, Offset, messageData, 0, messageLength);

                        AdvanceOffset(messageLength);

                        InterleaveSlice sliceT = new InterleaveSlice(messageData, 0, InterleaveContentType.SIGNALING);

                        AddSlice(sliceT);

                        return true;
                    }
                }

                ++i;
                ++x;
            } while (i < upperBounds - 3);

            return false;
        }
            

        /// <summary>
        /// Add a slice to the queue.      
        /// </summary>
        void AddSlice(InterleaveSlice slice)
        {
            lock (sliceLock)
            {
                slices.Enqueue(slice);
            }
        }

        /// <summary>
        /// Advance the data stream.
        /// </summary>
        /// <param name="advanceBy">Number of bytes consumed</param>
        void AdvanceOffset(int advanceBy)
        {
            Offset += advanceBy;

            // Slides the unconsumed tail to index 0. For example, with dataLength 100, consuming a
            // 14-byte packet moves 86 bytes forward and leaves dataLength at 86.
            Array.Copy(internalBuffer, Offset, internalBuffer, 0, dataLength - Offset);

            dataLength -= Offset;

            Offset = 0;
        }
    }
}
