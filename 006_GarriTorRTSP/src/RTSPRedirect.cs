/*
 * Builds a REDIRECT request, either with a request line holding the given URL, version and method
 * name, or bare with only its method type set so Parse can fill it later. If setup throws, the
 * object disposes itself before rethrowing.
 */
using System;

namespace GarriTor.RTSP
{
    public class RTSPRedirect : RTSPRequest
    {
        public RTSPRedirect(URL url)
        {
            try
            {
                MethodType = MethodTypes.REDIRECT;
                RequestLine = new RequestHeader();
                RequestLine.RequestURL = url;
                RequestLine.Version = Constants.RTSPVersion;
                RequestLine.MethodName = "REDIRECT";
            }
            catch
            {
                Dispose(true);
                throw;
            }
        }

        public RTSPRedirect()
        {
            try
            {
                MethodType = MethodTypes.REDIRECT;
            }
            catch
            {
                Dispose(true);
                throw;
            }
        }
    }
}
