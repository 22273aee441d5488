using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace GarriTor.RTSP
{
    public class RTSPSessionManager
    {
        private Dictionary<ConnectionInfo, RTSPSession> sessions = new Dictionary<ConnectionInfo, RTSPSession>();
        private Dictionary<string, MediaEndpoint> mediaEndpoints = new Dictionary<string, MediaEndpoint>();

        //EVENTS !!!
        public RTSPSession.RequestReceived OnChildSessionRequestReceived;
        //EVENTS !!!

        private int sessionCount = 0;
        private RandomNumberGenerator randomizer;
        
        private ASCIIEncoding asciiEncoder = new ASCIIEncoding();

        public RTSPSessionManager()
        {
            this.randomizer  = RandomNumberGenerator.Create();
        }

        public virtual SessionRequestType QualifyRequestType( RTSPRequest request )
        {
            //According to RFC 2326 - The DESCRIBE method is the only RTSP method that can be 
            //used outside a session - It is considered a stateless method
            if( request.MethodType == MethodTypes.DESCRIBE )
            {
                return SessionRequestType.STATELESS;
            }

            //if the request has no session in the header and the open method is not SETUP -> return stateless.
            if( request.FindHeader( HeaderTypes.SESSION ) == null && request.MethodType != MethodTypes.SETUP )
            {
                return SessionRequestType.STATELESS;
            }

            return SessionRequestType.STATEFULL;
        }

        public virtual RTSPSession FindSession( RTSPRequest request )
        {
            Session sessionHeader = (Session)request.FindHeader( HeaderTypes.SESSION );
            
            if( sessionHeader == null )
            {
                return null;
            }

            int sessionID = sessionHeader.SessionID_Int;

            // Linear scan over all sessions, because the dictionary is keyed by connection rather
            // than by session ID.
            foreach( RTSPSession session in this.sessions.Values )
            {
                // Null values are skipped because AddSession and the public Sessions setter both
                // accept them.
                if( session != null && session.SessionID == sessionID )
                {
                    return session;
                }
            }

            return null;
        }

        //we use the ConnectionInfo object as a key in the collection holding all the RTSPSessions.
        //This method is used to check if a specific ConnectionInfo object already exsits in the collection.
        public virtual bool Contains( ConnectionInfo connectionInfo )
        {
            if( connectionInfo == null )
            {
                return false;
            }

            // Keys are compared by Id here, while the dictionary itself uses ConnectionInfo's own
            // equality, so the two lookups can disagree.
            foreach( ConnectionInfo info in this.sessions.Keys )
            {
                if( info.Id == connectionInfo.Id )
                {
                    return true;
                }
            }
            
            return false;
        }

        public virtual RTSPSession CreateStatefulSession( RTSPRequest request, ConnectionInfo connectionInfo )
        {
            RTSPSession session = new RTSPSession();

            session.SessionID = this.CreateSessionID();
            // Stateful sessions copy the manager's callback as it stands now; later changes to
            // OnChildSessionRequestReceived do not reach existing sessions.
            session.isTemporarySession = false;
            session.Info               = connectionInfo;

            //EVENT -> OnRequestReceived !!!
            //this event holds the callback method for the derived class.
            session.OnRequestReceived = this.OnChildSessionRequestReceived;
            //EVENT -> OnRequestReceived !!! 

            return session;
        }

        public virtual void AddSession( RTSPSession session, ConnectionInfo connectionInfo )
        {
            // The indexer replaces any session already stored under an equal key instead of
            // throwing, unlike Dictionary.Add.
            sessions[connectionInfo] = session;
        }

        public virtual RTSPSession CreateStatelessSession( RTSPRequest request, ConnectionInfo connectionInfo )
        {
            RTSPSession session = new RTSPSession();

            // -1 marks a temporary session; random IDs are never negative, so FindSession cannot
            // match this value against a real session ID.
            session.SessionID = -1;
            session.isTemporarySession = true;
            session.Info               = connectionInfo;

            //EVENT -> OnRequestReceived !!!
            //this event holds the callback method for the derived class.
            session.OnRequestReceived = this.OnChildSessionRequestReceived;
            //EVENT -> OnRequestReceived !!! 

            return session;
        }
        
        public virtual MediaEndpoint CreateMediaEndpoint( string resourceName, string absoluteURI, Type mediaEndpointType, bool useExisting )
        {
            //if we want to re-use the same media endpoint for a particular resource (local file or url) 
            if( useExisting == true )
            {
                // Reuse matches on resourceName only; absoluteURI and mediaEndpointType are
                // ignored, so an existing endpoint of another type can be returned.
                foreach( MediaEndpoint me in this.mediaEndpoints.Values )
                {
                    if( me.resourceName == resourceName )
                    {
                        return me;
                    }
                }   
            }

            MediaEndpoint mediaEndpoint;

            object[] constructorParams = { resourceName, absoluteURI };
            // mediaEndpointType must expose a public constructor taking (string, string) and
            // derive from MediaEndpoint, or this throws.
            mediaEndpoint = (MediaEndpoint) Activator.CreateInstance( mediaEndpointType , constructorParams );

            // Stored by Id, so a new endpoint with an Id already present overwrites the earlier
            // one.
            mediaEndpoints[mediaEndpoint.Id] = mediaEndpoint;

            return mediaEndpoint;
        }

        public virtual RTSPMessage Parse( byte[] Buffer )
        {
            if( Buffer == null )
            {
                return null;
            }

            int length = Buffer.Length;

            if( length == 0 )
            {
                return null;
            }
            
            // ASCII decoding turns any byte above 0x7F into '?', so non-ASCII content does not
            // survive.
            string rtspMessage = this.asciiEncoder.GetString( Buffer, 0, length );

            // Empty response might indicate a disconnect.
            if( rtspMessage.Length == 0 )
            {
                return null;
            }

            RTSPMessage message = new RTSPMessage();
            
            bool isParsed = message.Parse( rtspMessage );
            if( isParsed == false )
            {
                // Null means no data, while an exception means data that would not parse; callers
                // must handle both.
                throw new MessageParserException();
            }

            return message;
        }

        protected virtual int CreateSessionID()
        {
            byte[] bytes = new byte[4];
            this.randomizer.GetBytes( bytes );
            // Masking with int.MaxValue clears the sign bit, so IDs fall in 0..2147483647 and
            // never collide with the -1 used for stateless sessions. Example: bytes giving -5
            // (0xFFFFFFFB) become 2147483643. Uniqueness among live sessions is not checked.
            return BitConverter.ToInt32( bytes, 0 ) & int.MaxValue;
        }

        public Dictionary<ConnectionInfo, RTSPSession> Sessions
        {
            get { return this.sessions; }
            set { this.sessions = value; }
        }

        public Dictionary<string, MediaEndpoint> MediaEndpoints
        {
            get { return this.mediaEndpoints; }
            set { this.mediaEndpoints = value; }
        }
    }
}
