/*
 * Parses raw RTSP text into either a request or a response and renders it back to text. Parse
 * reads the first space-delimited token. If that token equals the protocol version string, the
 * text is a status line and goes to a new RTSPResponse. Otherwise the token is taken as a method
 * name and mapped to a request subclass built through its parameterless constructor. The chosen
 * object then parses the full original text, and ToString and DeepCopy dispatch on the recorded
 * message type.
 */
using System;

namespace GarriTor.RTSP
{
    public class RTSPMessage
    {
        private MessageTypes messageType_;
        private RTSPRequest request_;
        private RTSPResponse response_;

        public bool Parse(System.String stringToParse)
        {
            // The stripped, trimmed copy only serves to pick the first token; the subclass later
            // parses the untouched input.
            string rtspMsg = ParserHelper.stripStringFromTerminationCharacters(stringToParse).Trim();

            Int32 currentIndex = 0;
            // With currentIndex at 0 the token is the text before the first space, e.g. "DESCRIBE"
            // from a request line or the version from a status line.
            string start = ParserHelper.NextStringByToken(rtspMsg, ref currentIndex, " ");

            // Any token other than the exact version string counts as a request, so unknown
            // methods are rejected only by the GetMethodType lookup.
            if (start == Constants.RTSPVersion)
            {
                messageType_ = MessageTypes.RESPONSE;
            }
            else
            {
                messageType_ = MessageTypes.REQUEST;
            }

            switch (messageType_)
            {
                case MessageTypes.REQUEST:
                    {
                        Type type = GetMethodType(start);
                        if (type == null) return false; // Failure

                        // Each type GetMethodType returns must have a public parameterless
                        // constructor.
                        RTSPRequest request = (RTSPRequest)Activator.CreateInstance(type);
                        Request = request;
                        return request.Parse(stringToParse);
                    }
                case MessageTypes.RESPONSE:
                    {
                        RTSPResponse resp = new RTSPResponse();
                        response_ = resp;
                        return resp.Parse(stringToParse);
                    }
            }
            return false;
        }

        public override string ToString()
        {
            switch (messageType_)
            {
                case MessageTypes.REQUEST:
                    {
                        RTSPRequest request = Request;
                        if (request != null)
                        {
                            return request.ToString();
                        }
                        return "";
                    }
                case MessageTypes.RESPONSE:
                    {
                        RTSPResponse resp = Response;
                        if (resp != null)
                        {
                            return resp.ToString();
                        }
                        return "";
                    }
            }
            return "";
        }

        //method to create copy of message
        virtual public RTSPMessage DeepCopy()
        {
            const bool ParseSuccessful = true;
            RTSPMessage theCopy = new RTSPMessage();
            // The copy round-trips through ToString and Parse, so an empty rendering or rejected
            // text gives null instead of a partial copy.
            if (theCopy.Parse(ToString()) == ParseSuccessful)
                return theCopy;
            else
                return null;
        }

        public MessageTypes MessageType
        {
            get { return messageType_; }
            set { messageType_ = value; }
        }

        public RTSPRequest Request
        {
            get { return request_; }
            set { request_ = value; }
        }

        public RTSPResponse Response
        {
            get { return response_; }
            set { response_ = value; }
        }

        Type GetMethodType(string name)
        {
            // Matching is exact and case-sensitive; a name not listed here, such as "play", gives
            // null and Parse returns false.
            if (name == "OPTIONS")
                return typeof(RTSPOptions);
            if (name == "PLAY")
                return typeof(RTSPPlay);
            if (name == "RECORD")
                return typeof(RTSPRecord);
            if (name == "DESCRIBE")
                return typeof(RTSPDescribe);
            if (name == "ANNOUNCE")
                return typeof(RTSPAnnounce);
            if (name == "TEARDOWN")
                return typeof(RTSPTeardown);
            if (name == "SETUP")
                return typeof(RTSPSetup);
            if (name == "PAUSE")
                return typeof(RTSPPause);
            if (name == "REDIRECT")
                return typeof(RTSPRedirect);
            return null;
        }
    }
}
