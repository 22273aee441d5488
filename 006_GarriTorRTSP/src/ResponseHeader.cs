/*
 * Models single RTSP header lines: each class turns the text handed to Parse into typed fields and
 * writes it back out with ToString, ending in ParserHelper.CarriageReturnLineFeed. ResponseHeader
 * covers the status line (version, code, reason phrase), and the BaseHeader classes cover one
 * named header each, setting a HeaderType tag in their constructor. Parsing is done by
 * ParserHelper calls that share a `from` index passed by ref, so within one Parse the order of
 * calls decides which piece each call reads. Date-valued headers go through
 * ParserHelper.ParseHttpDate and are written with the "R" pattern. RTPInfoStreamURL and
 * GenericHeader stand apart from BaseHeader and set no HeaderType.
 */
using System;
using System.Globalization;
namespace GarriTor.RTSP
{
    // RTSP Response header

    public class ResponseHeader : BaseHeader
    {
        private string version_;
        private int responseCode_;		// int value
        private string responseString_;	// string value

        public ResponseHeader()
        {
            // The HeaderType tag marks this object as the status line rather than a named header;
            // every BaseHeader class below sets its own tag the same way in its constructor.
            HeaderType = HeaderTypes.RESPONSELINE;
        }

        public override string ToString()
        {
            // Rebuilds the status line as version, code and reason separated by single spaces,
            // e.g. version RTSP/1.0, code 200 and text OK give "RTSP/1.0 200 OK" followed by the
            // line terminator.
            return string.Format("{0} {1} {2}{3}",
                version_, responseCode_,
                responseString_,
                ParserHelper.CarriageReturnLineFeed);
        }

        public override bool Parse(string line)
        {
            // `from` is shared by the three NextStringByToken calls, so each call continues where
            // the last one stopped: version up to the first space, code up to the next space,
            // reason up to the carriage return.
            int from = 0;

            version_ = ParserHelper.NextStringByToken(line, ref from, " ");

            // A missing or non-numeric code is stored as 0 and Parse still returns true, so a
            // malformed status line is not reported as a failure.
            if (!int.TryParse(ParserHelper.NextStringByToken(line, ref from, " "), out responseCode_))
            {
                responseCode_ = 0;
            }

            // The reason phrase runs from after the code to the carriage return, so it may contain
            // spaces, e.g. "Session Not Found".
            responseString_ = ParserHelper.NextStringByToken(line, ref from, "\r");

            return true;
        }

        // protocol version (e.g. <code>RTSP/1.0<code/>) [string]
        public string Version
        {
            get { return version_; }
            set { version_ = value; }
        }


        // status code [int]
        public int ResponseCode
        {
            get { return responseCode_; }
            set { responseCode_ = value; }
        }

        // plain status line (reason-phrase in the RFC)
        public string ResponseString
        {
            get { return responseString_; }
            set { responseString_ = value; }
        }

        /// <summary>
        /// Maps a status code to its reason phrase with a fixed table; any code not listed,
        /// including the 0 stored by a failed Parse, gives an empty string.
        /// </summary>
        public static string GetResponseCodeText(int responseCode)
        {
            switch (responseCode)
            {
                case 100: return "Continue"; // 继续 
                case 200: return "OK"; // OK 
                case 201: return "Created"; // 创建 
                case 250: return "Low on Storage Space"; // 低空间空间
                // 300 - Redirection 
                case 300: return "Multiple Choices"; // 多重选择
                case 301: return "Moved Permanently"; // 永久移走
                case 302: return "Moved Temporarily"; // 临时移走
                case 303: return "See Other"; // 参见其他
                case 305: return "Use Proxy"; // 使用代理
                // 400 - Client Error 
                case 400: return "Bad Request"; // 错误的请求
                case 401: return "Unauthorized"; // 未授权
                case 402: return "Payment Required"; // 要求付确
                case 403: return "Forbidden"; // 禁止
                case 404: return "Not Found"; // 没找到
                case 405: return "Method Not Allowed"; // 此方式不允许
                case 406: return "Not Acceptable"; // 不能接受
                case 407: return "Proxy Authentication Required"; // 需要代理验证
                case 408: return "Request Timeout"; // 请求超时
                case 410: return "Gone"; // 没有了
                case 411: return "Length Required"; // 需要长度
                case 412: return "Precondition Failed"; // 先决条件失效
                case 413: return "Request Entity Too Large"; // 请求实体过大
                case 414: return "Request-URI Too Long"; // 请求URL过长
                case 415: return "Unsupported Media Type"; // 不支持的Media类型
                // 450 - Issue with one of the headers sent. 
                case 451: return "Invalid parameter"; // 无效参数
                case 452: return "Illegal Conference Identifier"; // 非法会议标识符
                case 453: return "Not Enough Bandwidth"; // 带宽不够
                case 454: return "Session Not Found"; // 没找到会话
                case 455: return "Method Not Valid In This State"; // 状态改变时，请求方式无效
                case 456: return "Header Field Not Valid"; // 请求头域无效
                case 457: return "Invalid Range"; // 无效的范围
                case 458: return "Parameter Is Read-Only"; // 参数只读
                case 459: return "Aggregate Operation Not Allowed"; // 聚集无效
                case 460: return "Only Aggregate Operation Allowed"; // 集合操作只允许一个
                case 461: return "Unsupported Transport"; // 不支持的传输方式
                case 462: return "Destination Unreachable"; // 不能到达接受端
                // 500 - Server Errors 
                case 500: return "Internal Server Error"; // 内部服务器错误
                case 501: return "Not Implemented"; // 没有实现
                case 502: return "Bad Gateway"; // 错误的网关
                case 503: return "Service Unavailable"; // 服务不可用
                case 504: return "Gateway Timeout"; // 网关超时
                case 505: return "RTSP Version Not Supported"; // RTSP协议版本不被支持
                case 551: return "Option not support"; // 选项不被支持
                default: return "";
            }
        }

        /// <summary>
        /// Builds an outgoing status line from a code alone, e.g. Create(454) carries "Session Not
        /// Found". An unlisted code gets an empty reason, so ToString yields the version, the code
        /// and a trailing space before the terminator.
        /// </summary>
        public static ResponseHeader Create(int responseCode)
        {
            ResponseHeader header = new ResponseHeader();

            // The fields are set directly; the version comes from Constants.RTSPVersion rather
            // than from any parsed input.
            header.version_ = Constants.RTSPVersion;
            header.responseCode_ = responseCode;
            header.responseString_ = GetResponseCodeText(responseCode);

            return header;
        }
    }

    /// <summary>
    /// The Server value is kept as plain text, cut at the carriage return, and written back after
    /// "Server: " with no checking of its form.
    /// </summary>
    public class Server : BaseHeader
    {
        private string content;

        public Server()
        {
            HeaderType = HeaderTypes.SERVER;
        }

        public override string ToString()
        {
            return string.Format("Server: {0}{1}",
                content,
                ParserHelper.CarriageReturnLineFeed);
        }

        public string Content
        {
            get { return content; }
            set { content = value; }
        }

        public override bool Parse(string line)
        {
            int from = 0;

            content = ParserHelper.NextStringByToken(line, ref from, "\r");

            return true;
        }
    }

    public class ContentBase : BaseHeader
    {
        // SOURCE + net/controlPath + carriage return + line feed
        // (Content-base: rtsp://192.168.54.1:554/live/channel1.sdp\r\n)

        public ContentBase()
        {
            HeaderType = HeaderTypes.CONTENT_BASE;
        }

        private URL url_;

        /// <summary>
        /// ToString calls url_.ToString(), so Url must be set, either by a successful Parse or by
        /// the setter, before this header is written out.
        /// </summary>
        public override string ToString()
        {
            return string.Format("Content-Base: {0}{1}",
                url_.ToString(),
                ParserHelper.CarriageReturnLineFeed);
        }

        public override bool Parse(string line)
        {
            URL url;
            int from = 0;
            // Only the text before the carriage return is handed to URL.Parse, so a trailing line
            // ending does not reach the URL parser.
            string valueLine = ParserHelper.NextStringByToken(line, ref from, "\r");

            url = new URL();

            url_ = url;

            // The new URL is stored first and dropped again if it fails to parse, so after a bad
            // value Url is null and Parse returns false.
            if (!url.Parse(valueLine))
            {
                url_ = null;
                return false;
            }

            return true;
        }

        public URL Url
        {
            get { return url_; }
            set { url_ = value; }
        }
    }

    /// <summary>
    /// Content-Type is kept as the raw text up to the carriage return; parameters after the media
    /// type stay part of Content.
    /// </summary>
    public class ContentType : BaseHeader
    {
        private string content;

        public ContentType()
        {
            HeaderType = HeaderTypes.CONTENT_TYPE;
        }

        public override string ToString()
        {
            return string.Format("Content-Type: {0}{1}",
                content,
                ParserHelper.CarriageReturnLineFeed);
        }

        public string Content
        {
            get { return content; }
            set { content = value; }
        }

        public override bool Parse(string line)
        {
            int from = 0;

            content = ParserHelper.NextStringByToken(line, ref from, "\r");

            return true;
        }
    }

    public class ContentLength : BaseHeader
    {
        private Int32 length_;

        public ContentLength()
        {
            HeaderType = HeaderTypes.CONTENT_LENGTH;
        }

        /// <summary>
        /// The length is written as a plain decimal integer; nothing here ties it to the size of
        /// any body that is actually sent.
        /// </summary>
        public override string ToString()
        {
            return string.Format("Content-Length: {0}{1}",
                length_,
                ParserHelper.CarriageReturnLineFeed);
        }

        public Int32 Length
        {
            get { return length_; }
            set { length_ = value; }
        }

        public override bool Parse(string line)
        {

            int from = 0;
            string toParse;

            toParse = ParserHelper.NextStringByToken(line, ref from, "\r");

            // A missing or non-numeric length is stored as 0 and Parse still returns true, so a
            // Length of 0 can mean either an empty body or an unreadable value.
            if (!int.TryParse(toParse, out length_))
            {
                length_ = 0;
            }

            return true;

        }

    }

    public class ContentLocation : BaseHeader
    {
        // SOURCE + net/controlPath + carriage return + line feed
        // (Content-Location: rtsp://192.168.54.1:554/live/channel1.sdp\r\n)

        public ContentLocation()
        {
            HeaderType = HeaderTypes.CONTENT_LOCATION;
        }

        private URL url_;

        /// <summary>
        /// As in ContentBase, url_ must not be null here; after a failed Parse it is null and this
        /// call throws.
        /// </summary>
        public override string ToString()
        {
            return string.Format("Content-Location: {0}{1}",
                url_.ToString(),
                ParserHelper.CarriageReturnLineFeed);
        }

        public override bool Parse(string line)
        {
            URL url;
            int from = 0;
            string valueLine = ParserHelper.NextStringByToken(line, ref from, "\r");

            url = new URL();

            url_ = url;

            // A failed URL parse leaves Url null and Parse returns false.
            if (!url.Parse(valueLine))
            {
                url_ = null;
                return false;
            }

            return true;
        }

        public URL Url
        {
            get { return url_; }
            set { url_ = value; }
        }
    }

    public class Date : BaseHeader
    {
        private DateTime httpTime_;

        public Date()
        {
            HeaderType = HeaderTypes.DATE;
        }

        public override bool Parse(string line)
        {
            // Success is decided entirely by ParseHttpDate; its result is returned as is, and
            // httpTime_ holds whatever that method wrote through the out parameter.
            return ParserHelper.ParseHttpDate(line, out httpTime_);
        }

        public override string ToString()
        {
            // The "R" pattern prints the value in RFC 1123 form with "GMT" appended, e.g. "Sun, 06
            // Nov 1994 08:49:37 GMT"; it does not convert local time, so HttpTime is expected to
            // hold UTC.
            return string.Format("Date: {0}{1}",
                httpTime_.ToString("R"),
                ParserHelper.CarriageReturnLineFeed);
        }

        public DateTime HttpTime
        {
            get { return httpTime_; }
            set { httpTime_ = value; }
        }
    }

    /// <summary>
    /// Follows the same parse and format rules as Date, under the Expires name.
    /// </summary>
    public class Expires : BaseHeader
    {
        private DateTime httpTime_;

        public Expires()
        {
            HeaderType = HeaderTypes.EXPIRES;
        }

        public override bool Parse(string line)
        {
            return ParserHelper.ParseHttpDate(line, out httpTime_);
        }

        public override string ToString()
        {
            return string.Format("Expires: {0}{1}",
                httpTime_.ToString("R"),
                ParserHelper.CarriageReturnLineFeed);
        }

        public DateTime HttpTime
        {
            get { return httpTime_; }
            set { httpTime_ = value; }
        }
    }

    /// <summary>
    /// Follows the same parse and format rules as Date, under the Last-Modified name.
    /// </summary>
    public class LastModified : BaseHeader
    {
        private DateTime httpTime_;

        public LastModified()
        {
            HeaderType = HeaderTypes.LAST_MODIFIED;
        }

        public override bool Parse(string line)
        {
            return ParserHelper.ParseHttpDate(line, out httpTime_);
        }

        public override string ToString()
        {
            return string.Format("Last-Modified: {0}{1}",
                httpTime_.ToString("R"),
                ParserHelper.CarriageReturnLineFeed);
        }

        public DateTime HttpTime
        {
            get { return httpTime_; }
            set { httpTime_ = value; }
        }
    }

    /// <summary>
    /// The Cache-Control directives are stored as one string; no splitting on commas is done.
    /// </summary>
    public class CacheControl : BaseHeader
    {
        private string content;

        public CacheControl()
        {
            HeaderType = HeaderTypes.CACHE_CONTROL;
        }

        public override string ToString()
        {
            return string.Format("Cache-Control: {0}{1}",
                content,
                ParserHelper.CarriageReturnLineFeed);
        }

        public string Content
        {
            get { return content; }
            set { content = value; }
        }

        public override bool Parse(string line)
        {
            int from = 0;

            content = ParserHelper.NextStringByToken(line, ref from, "\r");

            return true;
        }
    }

    /// <summary>
    /// The factor is kept as text, so a non-numeric speed is accepted by Parse and written back
    /// unchanged.
    /// </summary>
    public class Speed : BaseHeader
    {
        private string factor_;

        public Speed()
        {
            HeaderType = HeaderTypes.SPEED;
        }

        public override string ToString()
        {
            return string.Format("Speed: {0}{1}",
                factor_,
                ParserHelper.CarriageReturnLineFeed);
        }

        public string Factor
        {
            get { return factor_; }
            set { factor_ = value; }
        }

        public override bool Parse(string line)
        {
            string terminationStripped;
            int from = 0;

            // Unlike the other plain-text headers, Speed first passes the line through
            // stripStringFromTerminationCharacters and only then cuts the value at the carriage
            // return.
            terminationStripped = ParserHelper.stripStringFromTerminationCharacters(line);

            factor_ = ParserHelper.NextStringByToken(terminationStripped,
               ref from, "\r");

            return true;
        }
    }

    /// <summary>
    /// One stream entry of an RTP-Info value, made of url, seq and rtptime keys separated by
    /// semicolons; it carries no HeaderType and its ToString adds no line terminator.
    /// </summary>
    public class RTPInfoStreamURL
    {
        URL url_;
        int sequence_;
        long rtpTime_;

        public virtual bool Parse(string line)
        {
            string rtptimeValue, sequenceValue, urlValue;
            int from;

            // `from` is reset to 0 before each FindKeyValue call, so each key is looked up from
            // the start of the line rather than after the key found before it.
            from = 0;
            urlValue = ParserHelper.FindKeyValue(line, ref from, "url", ";");
            from = 0;
            sequenceValue = ParserHelper.FindKeyValue(line, ref from, "seq", ";");
            from = 0;
            rtptimeValue = ParserHelper.FindKeyValue(line, ref from, "rtptime", ";");
            // The checks run url, seq, rtptime in that order and return false at the first empty
            // value; fields set before that point keep their new values.
            if (String.IsNullOrEmpty(urlValue))
            {
                return false;
            }

            // If the URL constructor throws, the exception is dropped, url_ keeps its earlier
            // value (null on a new object) and parsing goes on to seq.
            try
            {
                url_ = new URL(urlValue);
            }
            catch (Exception)
            {
            }

            if (String.IsNullOrEmpty(sequenceValue))
            {
                return false;
            }

            // Int32.Parse throws rather than returning false on a non-numeric or out-of-range seq,
            // e.g. "4294967296" raises an OverflowException.
            sequence_ = Int32.Parse(sequenceValue);

            if (String.IsNullOrEmpty(rtptimeValue))
            {
                return false;
            }

            // rtptime is held as a 64-bit value, so 32-bit unsigned RTP timestamps above
            // 2147483647 fit; text that is not a number still makes Int64.Parse throw.
            rtpTime_ = Int64.Parse(rtptimeValue);
            return true;
        }

        public override string ToString()
        {
            // Writes one entry with no terminator, e.g. url, seq 45102 and rtptime 12345678 give
            // "url=...;seq=45102;rtptime=12345678"; url_ must be non-null or this call throws.
            return String.Format("url={0};seq={1};rtptime={2}",
                url_.ToString(), sequence_, rtpTime_);
        }

        public URL Url
        {
            get { return url_; }
            set { url_ = value; }
        }

        public Int32 Sequence
        {
            get { return sequence_; }
            set { sequence_ = value; }
        }

        public Int64 RtpTime
        {
            get { return rtpTime_; }
            set { rtpTime_ = value; }
        }
    }

    /// <summary>
    /// Scale is stored as text with no numeric check, and is written back exactly as it was parsed.
    /// </summary>
    public class Scale : BaseHeader
    {
        string content;

        public Scale()
        {
            HeaderType = HeaderTypes.SCALE;
        }

        public override string ToString()
        {
            return string.Format("Scale: {0}{1}",
                content,
                ParserHelper.CarriageReturnLineFeed);
        }

        public string Content
        {
            get { return content; }
            set { content = value; }
        }

        public override bool Parse(string line)
        {
            int from = 0;

            content = ParserHelper.NextStringByToken(line, ref from, "\r");

            return true;
        }
    }

    /// <summary>
    /// The Require value, typically one or more option tags, is kept verbatim up to the carriage
    /// return.
    /// </summary>
    public class Require : BaseHeader
    {
        string content;

        public Require()
        {
            HeaderType = HeaderTypes.REQUIRE;
        }

        public override string ToString()
        {
            return string.Format("Require: {0}{1}",
                content,
                ParserHelper.CarriageReturnLineFeed);
        }

        public string Content
        {
            get { return content; }
            set { content = value; }
        }

        public override bool Parse(string line)
        {
            int from = 0;

            content = ParserHelper.NextStringByToken(line, ref from, "\r");

            return true;
        }
    }

    public class Timestamp : BaseHeader
    {
        double time_;
        double delay_;

        public Timestamp()
        {
            HeaderType = HeaderTypes.TIMESTAMP;
        }

        public override string ToString()
        {
            // Written in full with '.' for decimals whatever the culture, so an echoed value
            // matches the one sent, e.g. 1234.56 stays "1234.56".
            return string.Format(CultureInfo.InvariantCulture, "Timestamp: {0} {1}{2}",
                                        time_,
                                        delay_,
                                        ParserHelper.CarriageReturnLineFeed);
        }

        public override bool Parse(string line)
        {
            string timeStringValue, delayStringValue;
            int from;

            from = 0;
            // The time is the text before the first space; if it is empty Parse returns false and
            // delay_ is left untouched.
            timeStringValue = ParserHelper.NextStringByToken(line, ref from, " ");

            if (String.IsNullOrEmpty(timeStringValue))
            {
                return false;
            }

            // Read with '.' for decimals whatever the culture; Double.Parse throws on text it
            // cannot read.
            time_ = Double.Parse(timeStringValue, CultureInfo.InvariantCulture);

            // The delay is optional: it is whatever follows the time up to the carriage return,
            // e.g. "1234.56 0.25" gives time 1234.56 and delay 0.25.
            delayStringValue = ParserHelper.NextStringByToken(line, ref from, "\r");

            // When no delay text follows, delay_ keeps its earlier value (0 on a new object) and
            // the header still counts as parsed.
            if (String.IsNullOrEmpty(delayStringValue))
            {
                return true;
            }

            // As with the time, text that is not a number makes Double.Parse throw instead of
            // making Parse return false.
            delay_ = Double.Parse(delayStringValue, CultureInfo.InvariantCulture);
            return true;
        }

        public double Time
        {
            get { return time_; }
            set { time_ = value; }
        }

        public double Delay
        {
            get { return delay_; }
            set { delay_ = value; }
        }
    }

    /// <summary>
    /// Follows the same parse and format rules as Date, under the If-Modified-Since name.
    /// </summary>
    public class IfModifiedSince : BaseHeader
    {
        private DateTime httpTime_;

        public IfModifiedSince()
        {
            HeaderType = HeaderTypes.IF_MODIFIED_SINCE;
        }

        public override bool Parse(string line)
        {
            return ParserHelper.ParseHttpDate(line, out httpTime_);
        }

        public override string ToString()
        {
            return string.Format("If-Modified-Since: {0}{1}",
                httpTime_.ToString("R"),
                ParserHelper.CarriageReturnLineFeed);
        }

        public DateTime HttpTime
        {
            get { return httpTime_; }
            set { httpTime_ = value; }
        }
    }

    /// <summary>
    /// Holds any header as a raw name and value pair, with no type tag and no checking of either
    /// part.
    /// </summary>
    public class GenericHeader
    {
        string headerName_;
        string headerValue_;

        /* "AAAA:BBBB"
         * headerName_  == "AAAA"
         * headerValue_ == "BBBB"
         */

        public virtual bool Parse(string stringToParse)
        {
            string terminationStripped = ParserHelper.stripStringFromTerminationCharacters(stringToParse);
            int from = 0;

            headerName_ = ParserHelper.NextStringByToken(terminationStripped,
               ref from, ":");

            headerValue_ = ParserHelper.NextStringByToken(terminationStripped,
               ref from, "\r");

            return true;
        }

        public override string ToString()
        {
            System.Text.StringBuilder returnStringBuilder = new System.Text.StringBuilder("");

            // No space is added after the colon, so whatever spacing began the parsed value is
            // written back exactly as it was read.
            returnStringBuilder.AppendFormat("{0}:{1}{2}",
                    headerName_,
                    headerValue_,
                    ParserHelper.CarriageReturnLineFeed);
            return returnStringBuilder.ToString();
        }

        public string HeaderName
        {
            get { return headerName_; }
            set { headerName_ = value; }
        }

        public string HeaderValue
        {
            get { return headerValue_; }
            set { headerValue_ = value; }
        }
    }
}
