using System.Text;
using System.Diagnostics;

namespace GarriTor.RTSP
{
    public class RTSPResponse : BaseMessage
    {
        //Fields
        private ResponseHeader responseLine_;
        private SDP.SDPMessage sdp_;

        //Constructor
        public RTSPResponse()
        {
            try
            {
                MessageType = MessageTypes.RESPONSE;
            }
            catch
            {
                Dispose(true);
                throw;
            }
        }

        override public bool Parse(string stringToparse)
        {
            ParseHeaderStringList(stringToparse);
            int numOfLines = StringHeaderCount;

            // Empty input fails here rather than at the status-line parse.
            if (numOfLines == 0)
            {
                Trace.WriteLine("RTSPResponse.Parse()" + "\nInvalid number of lines to parse:" + numOfLines);
                return false;
            }

            //get the status line
            string responseLine = StringHeaders(0);
            ResponseHeader responseHeader = new ResponseHeader();
            if (!responseHeader.Parse(responseLine))
            {
                Trace.WriteLine("RTSPResponse.Parse()" + "\nCan't parse the Response Header" );
                return false;
            }
            ResponseLine = responseHeader;

            //parse rest of message (including empty content)
            for (int i = 1; i < numOfLines; ++i)
            {
                string lineToparse = StringHeaders(i);
                BaseHeader header = ParseHeader(lineToparse);
                // Null results are skipped instead of failing the whole parse.
                if (header != null)
                    AddBaseHeader(header);
            }

            if(hasContent)
            {
                // Assigning through the Sdp setter runs UpdateContentHeaders; a Content-Length
                // header already parsed stops a second one being added.
                Sdp = new GarriTor.SDP.SDPMessage();
                // Once content exists, the overall result depends only on the SDP parse.
                return Sdp.Parse(this.Content);
            }
            return true;
        }

        override
        public string ToString()
        {
            StringBuilder sb = new StringBuilder("");
            sb.AppendFormat("{0}", ResponseLine.ToString());
            int hdrCnt = HeaderCount;
            
            for (int i = 0; i < hdrCnt; ++i)
            {
                BaseHeader currentBaseHdr = Headers(i);
                sb.AppendFormat("{0}", currentBaseHdr.ToString());
            }
            
            int sHeaderCnt = this.GenericHeaderCount;
            for (int r = 0; r < sHeaderCnt; ++r)
            {
                // Generic headers are written after the typed ones, so header order in the output
                // can differ from the parsed input.
                string hdr = this[r].ToString();
                sb.AppendFormat("{0}", hdr);
            }

            // The CRLF appended in every branch ends the header block; SDP text follows it only
            // when content exists and an SDP object is set.
            if (hasContent)
            {
                GarriTor.SDP.SDPMessage sdpMsg = sdp_;
                if (sdpMsg != null)
                {
                    sb.AppendFormat("{0}{1}", ParserHelper.CarriageReturnLineFeed, sdpMsg.ToString());
                }
                else
                {
                    //we didn't parse are sdpmessage
                    sb.AppendFormat("{0}", ParserHelper.CarriageReturnLineFeed);
                }
            }
            else
            {
                sb.AppendFormat("{0}", ParserHelper.CarriageReturnLineFeed);
            }

            return sb.ToString();
        }

        public ResponseHeader ResponseLine
        {
            get { return responseLine_; }
            set { responseLine_ = value; }
        }

        public SDP.SDPMessage Sdp
        {
            get { return sdp_; }
            set 
            {
                sdp_ = value; 
                UpdateContentHeaders();
            }
        }

        private void UpdateContentHeaders()
        {
            // An existing Content-Length is left untouched even when the body changes.
            if (FindHeader(HeaderTypes.CONTENT_LENGTH) == null)
            {
                if (sdp_ != null)
                {
                    string sdpString = sdp_.ToString();
                    ContentLength cl = new ContentLength();
                    // The length is the character count of the SDP text, e.g. a 120-character body
                    // gives 120.
                    cl.Length = sdpString.Length;
                    AddBaseHeader(cl);

                    if (FindHeader(HeaderTypes.CONTENT_TYPE) == null)
                    {
                        ContentType ct = new ContentType();
                        ct.Content = "application/sdp";
                        AddBaseHeader(ct);
                    }
                }
            }
            // Clearing the body removes both headers, whether they came from parsing or from this
            // method.
            if (sdp_ == null)
            {
                DeleteHeader(HeaderTypes.CONTENT_LENGTH);
                DeleteHeader(HeaderTypes.CONTENT_TYPE);
            }
            return;
        }
    }
}
