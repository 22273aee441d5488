using System;
using System.Collections.Generic;
using System.Text;

namespace GarriTor.RTSP
{
    public partial class RTPInfo : BaseHeader
    {
        #region Private Members
        // List of RTPInfoStreamURL
        private List<RTPInfoStreamURL> tracks = new List<RTPInfoStreamURL>();

        public RTPInfo()
        {
            HeaderType = HeaderTypes.RTPINFO;
        }

        // Clear List of tracks
        private void Clear()
        {
            tracks.Clear();
        }

        // Release the tracks through the public dispose path
        private void ReleaseResources()
        {
            ((IDisposable)this).Dispose();
        }
        #endregion

        #region Public Functions

        public override string ToString()
        {
            // An empty list returns an empty string, so no RTP-Info line is written at all, not
            // even a bare header name.
            if (tracks.Count > 0)
            {
                bool bFirst = true;
                StringBuilder sb = new StringBuilder();
                sb.Append("RTP-Info" + ": ");
                foreach (RTPInfoStreamURL track in this.tracks)
                {
                    // Commas go only between entries. Two tracks give "RTP-Info: a,b" followed by
                    // CRLF.
                    if (!bFirst)
                    {
                        sb.Append(',');
                    }
                    bFirst = false;
                    sb.Append(track);
                }
                sb.Append(ParserHelper.CarriageReturnLineFeed);
                return sb.ToString();
            }
            return "";
        }

        /// <summary>
        /// Parses the given RTP-Info header and extracts its field.
        /// </summary>
        /// <param name="line">line to parse</param>
        /// <returns>True if parsed successfully, otherwise false</returns>
        public override bool Parse(string line)
        {
            // Parsed entries are added to any tracks already held rather than replacing them.
            string[] parameters = line.Split(new char[] { ',' });
            for (int i = 0; i < parameters.Length; i++)
            {
                string parameter = parameters[i];
                RTPInfoStreamURL track = new RTPInfoStreamURL();

                // create a new parameter for any part in the header
                if (!track.Parse(parameter))
                    return false;

                // Tracks parsed before a failing entry stay in the list even though false is
                // returned.
                this.tracks.Add(track);
            }
            return true;
        }
        #endregion
    }
}
