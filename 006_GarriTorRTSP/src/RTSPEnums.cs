using System;

namespace GarriTor.RTSP
{
    /// <summary>
    /// Each method has its own bit, so values can be combined, for example SETUP | PLAY = 33 for a
    /// set of allowed methods.
    /// </summary>
    [Flags]
    public enum MethodTypes
    {
        TEARDOWN            = 64,
        SETUP               = 32,
        DESCRIBE            = 16,
        OPTIONS             = 8,
        PAUSE               = 4,
        REDIRECT            = 256,
        RECORD              = 2,
        ANNOUNCE            = 128,
        PLAY                = 1,
        GET_PARAMETER       = 512,
        SET_PARAMETER       = 1024
    }

    //CSEQ ->SEQUENCE sending a request to the server (client side)
    //DATE -> the server receives the request
    //SERVER -> Server identification string : "Company name" + Version number (server side)
    //CONTENT_TYPE -> Content-Type: application/sdp
    public enum HeaderTypes { CSEQ, ACCEPT, CONTENT_TYPE, CONTENT_LENGTH, CONTENT_BASE, CONTENT_LOCATION, SESSION, TRANSPORT, RANGE, USER_AGENT, PUBLIC,REQUESTLINE, RESPONSELINE, SERVER, DATE, EXPIRES, LOCATION, LAST_MODIFIED, CACHE_CONTROL, ALLOW, SPEED, WWWAUTH, AUTHORIZATION, RTPINFO, SCALE, REQUIRE, IF_MODIFIED_SINCE = 27, TIMESTAMP = 26}

    public enum MessageTypes { REQUEST, RESPONSE, INTERLEAVE }

    public enum InterleaveContentType { SIGNALING, DATA }

    public enum ConnectionState { UNKNOWN, DISCONNECTED = 2, CONNECTED = 1}

    /// <summary>
    /// STATEFULL is 0, so default(SessionRequestType) is stateful.
    /// </summary>
    public enum SessionRequestType { STATELESS = 1, STATEFULL = 0 }

    public enum AuthenticationTypes { UNKNOWN, BASIC, DIGEST }
}
