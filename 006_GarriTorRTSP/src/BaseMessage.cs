/*
 * Models one RTSP message as three header collections: raw header lines, typed headers and generic
 * headers, plus an optional body. A concrete subclass implements Parse. It would typically split
 * the text with ParseHeaderStringList, walk StringHeaders, turn each line into a header with
 * ParseHeader, and then store typed results with AddBaseHeader. ParseHeader adds unrecognised
 * names to the generic list itself, but it never adds recognised headers to headerList, so the
 * caller must do that. Lookups such as FindHeader and GetCSeq scan headerList linearly and return
 * the first match.
 */
using System;
using System.Collections.Generic;

namespace GarriTor.RTSP
{
    public abstract class BaseMessage : IDisposable
    {

        private MessageTypes messageType_;

        /// <summary>
        /// Set to true by ParseHeaderStringList when a blank line is followed by body text; the
        /// hasContent property can also change it.
        /// </summary>
        private bool contentInMessage_;

        /// <summary>
        /// Holds the body text that follows the blank line after the headers, exactly as it was
        /// taken from the parsed string.
        /// </summary>
        private String content_;

        /// <summary>
        /// BaseMessage list valid header one.
        /// </summary>
        private List<BaseHeader> headerList = new List<BaseHeader>();

        /// <summary>
        /// Header as string list.
        /// </summary>
        private List<String> headerStringList = new List<String>();

        /// <summary>
        /// Generic headers.
        /// </summary>
        private List<GenericHeader> genericHeaderList = new List<GenericHeader>();

        /// <summary>
        /// Constructor.
        /// </summary>
        public BaseMessage()
        {
        }

        /// <summary>
        /// Get message type
        /// </summary>
        public MessageTypes MessageType
        {
            get
            {
                return messageType_;
            }
            set
            {
                messageType_ = value;
            }
        }

        /// <summary>
        /// Abstract parsing.
        /// </summary>
        public abstract bool Parse(String stringToparse);

        /// <summary>
        /// Parse message string by line.
        /// </summary>
        public virtual void ParseHeaderStringList(String stringToParse)
        {
            // Cursor into stringToParse. It is passed by ref, so each NextStringByToken call
            // continues from where the previous one stopped.
            int i = 0;

            // An empty input adds no lines and leaves the content unset.
            if (0 < stringToParse.Length)
            {

                do
                {
                    String line = ParserHelper.NextStringByToken(stringToParse, ref i, "\n");

                    // An empty line, or one holding only the carriage return of a CRLF pair, marks
                    // the end of the headers.
                    if (line.Length == 0 || line[0] == '\r')
                    {
                        // The rest of the string becomes the body only if more than two characters
                        // remain. Otherwise scanning carries on.
                        if (i + 2 < stringToParse.Length)
                        {
                            contentInMessage_ = true;

                            Content = stringToParse.Substring(i);

                            break;
                        }
                    }
                    else
                    {
                        // Stored without line terminators, so StringHeaders returns bare "Name:
                        // value" lines.
                        String st = ParserHelper.stripStringFromTerminationCharacters(line);
                        headerStringList.Add(st);
                    }
                } while (i < stringToParse.Length);
            }
        }

        /// <summary>
        /// Get the string header list count.
        /// </summary>
        public virtual int StringHeaderCount
        {
            get
            {
                return headerStringList.Count;
            }
        }

        /// <summary>
        /// Get the string header.
        /// </summary>
        public virtual String StringHeaders(int index)
        {
            // Throws ArgumentOutOfRangeException when index is outside 0..StringHeaderCount-1; the
            // same holds for Headers and the GenericHeaders indexer.
            return headerStringList[index];
        }

        /// <summary>
        /// Get the base header count.
        /// </summary>
        public virtual int HeaderCount
        {
            get
            {
                return headerList.Count;
            }
        }

        /// <summary>
        /// Get base header from header list
        /// The user is responible determining the runtime type 
        /// of the returned object and converting accordingly.
        /// </summary>
        public virtual BaseHeader Headers(int index)
        {
            // Elements are concrete header types created in ParseHeader through GetHeaderByType,
            // so a caller can cast according to the element's HeaderType.
            return headerList[index];
        }

        /// <summary>
        /// Get generic header count.
        /// </summary>
        public virtual int GenericHeaderCount
        {
            get
            {
                return genericHeaderList.Count;
            }
        }

        /// <summary>
        /// Get Generic header from header list
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("GenericHeaders")]
        public virtual GenericHeader this[int index]
        {
            get
            {
                return genericHeaderList[index];
            }
        }

        /// <summary>
        /// Parse a header string.
        /// </summary>
        public virtual BaseHeader ParseHeader(String stringToParse)
        {

            // The value that the header's own Parse must return for the header to be accepted.
            bool success = true;

            /*parse by line*/
            String stringByLine = ParserHelper.stripStringFromTerminationCharacters(stringToParse);

            if (stringByLine == null)
            {
                return null;
            }

            if (stringByLine.Length == 0)
            {
                return null;
            }

            BaseHeader baseHeader;
            GenericHeader genericHeader;

            Type headeType;

            String stringHeader;
            String stringBody;

            int i = 0;

            // Reads the header name up to the colon. For example, "CSeq: 3" gives the name "CSeq".
            stringHeader = ParserHelper.NextStringByToken(stringByLine, ref i, ":");

            if (stringHeader.Length == 0)
            {
                return null;
            }

            // The name is uppercased before lookup, so "cseq" and "CSeq" both map to the CSeq
            // type.
            headeType = GetHeaderByType(stringHeader.ToUpper());

            // Unrecognised names are not dropped. The whole original line is parsed into a
            // GenericHeader and kept, but the method still returns null.
            if (headeType == null)
            {
                genericHeader = new GenericHeader();
                genericHeader.Parse(stringToParse);
                genericHeaderList.Add(genericHeader);
                return null;
            }

            // Every type returned by GetHeaderByType must derive from BaseHeader and have a public
            // parameterless constructor, or this cast or creation throws.
            baseHeader = (BaseHeader)Activator.CreateInstance(headeType);



            // Takes the value after the name. Trimming removes the space after the colon, so
            // "CSeq: 3" hands "3" to the CSeq parser.
            stringBody = stringByLine.Substring(i + 1);

            // A recognised header that fails its own parsing gives null, the same result as a
            // blank line, so callers cannot tell the two cases apart.
            if ((baseHeader.Parse(stringBody.Trim())) == success)
            {
                return baseHeader;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Find a header given a header type.
        /// </summary>
        public virtual BaseHeader FindHeader(HeaderTypes hType)
        {
            // Returns only the first header of the given type; any later duplicates are
            // unreachable through this method.
            foreach (BaseHeader bh in headerList)
            {
                if (bh.HeaderType == hType)
                {
                    return bh;
                }
            }

            return null;
        }

        /// <summary>
        /// Delete a header.
        /// </summary>
        public virtual bool DeleteHeader(HeaderTypes htype)
        {
            // Modifying the list inside the foreach is acceptable only because the method returns
            // straight after the removal, so enumeration never resumes.
            foreach (BaseHeader bh in headerList)
            {
                if (bh.HeaderType == htype)
                {
                    headerList.Remove(bh);
                    return true;
                }
            }

            /*not found?*/
            return false;
        }

        /// <summary>
        /// Add the header from message runtime representation.
        /// </summary>
        public virtual void AddBaseHeader(BaseHeader bh)
        {
            headerList.Add(bh);
        }

        /// <summary>
        /// Add generic header.
        /// </summary>
        public virtual void AddGenericHeader(GenericHeader gh)
        {
            genericHeaderList.Add(gh);
        }

        /// <summary>
        /// Delete generic header.
        /// </summary>
        public virtual bool DeleteGenericHeader(GenericHeader gh)
        {
            // Matches with the == operator and removes only the first matching entry.
            foreach (GenericHeader ghdr in genericHeaderList)
            {
                if (ghdr == gh)
                {
                    genericHeaderList.Remove(gh);
                    return true;
                }
            }

            /*not found?*/
            return false;
        }

        /// <summary>
        /// Get the CSeq header.
        /// </summary>
        public virtual CSeq GetCSeq()
        {
            // The cast assumes that any header reporting HeaderTypes.CSEQ is a CSeq instance,
            // which holds for headers built by ParseHeader.
            foreach (BaseHeader header in headerList)
            {
                if (header.HeaderType == HeaderTypes.CSEQ)
                {
                    return ((CSeq)(header));
                }
            }

            return null;
        }

        /// <summary>
        /// True if message contains content.
        /// </summary>
        public virtual bool hasContent
        {
            get
            {
                return contentInMessage_;
            }
            set 
            {
                contentInMessage_ = value;
            }
        }

        /// <summary>
        /// Get the message content string.
        /// </summary>
        protected virtual String Content
        {
            get
            {
                return content_;
            }
            set
            {
                content_ = value;
            }
        }

        /// <summary>
        /// Get the header type.
        /// </summary>
        protected virtual Type GetHeaderByType(String name)
        {
            // Expects an already uppercased name, as ParseHeader supplies. A name with any other
            // casing falls through to null.
            if (name == "CSEQ")
            {
                return (typeof(CSeq));
            }

            if (name == "ACCEPT")
            {
                return (typeof(Accept));
            }
            if (name == "PUBLIC")
            {
                return (typeof(PublicHeader));
            }
            if (name == "SESSION")
            {
                return (typeof(Session));
            }
            if (name == "TRANSPORT")
            {
                return (typeof(Transport));
            }

            if (name == "RANGE")
            {
                return (typeof(Range));
            }

            if (name == "USER-AGENT")
            {
                return (typeof(UserAgent));
            }

            if (name == "SERVER")
            {
                return (typeof(Server));
            }

            /*content based*/
            if (name == "CONTENT-LENGTH")
            {
                return (typeof(ContentLength));
            }

            if (name == "CONTENT-TYPE")
            {
                return (typeof(ContentType));
            }

            if (name == "CONTENT-BASE")
            {
                return (typeof(ContentBase));
            }
            if (name == "CONTENT-LOCATION")
            {
                return (typeof(ContentLocation));
            }

            /*caching*/
            if (name == "DATE")
            {
                return (typeof(Date));
            }

            if (name == "EXPIRES")
            {
                return (typeof(Expires));
            }

            if (name == "LAST-MODIFIED")
            {
                return (typeof(LastModified));
            }

            if (name == "CACHE-CONTROL")
            {
                return (typeof(CacheControl));
            }

            if (name == "ALLOW")
            {
                return (typeof(Allow));
            }

            /*speed parametar*/
            if (name == "SPEED")
            {
                return (typeof(Speed));
            }

            if (name == "WWW-AUTHENTICATE")
            {
                return (typeof(WwwAuth));
            }

            if (name == "AUTHORIZATION")
            {
                return (typeof(Authorization));
            }

            if (name == "RTP-INFO")
            {
                return (typeof(RTPInfo));
            }

            if (name == "SCALE")
            {
                return (typeof(Scale));
            }

            if (name == "REQUIRE")
            {
                return (typeof(Require));
            }

            if (name == "TIMESTAMP")
            {
                return (typeof(Timestamp));
            }

            if (name == "IF-MODIFIED-SINCE")
            {
                return (typeof(IfModifiedSince));
            }

            // A null result makes ParseHeader store the line as a generic header.
            return null;
        }

        #region IDisposable Members

        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        /// <summary>
        /// Returns an empty string rather than a serialised message.
        /// </summary>
        public override string ToString()
        {
            return "" ;
        }
    }
}
