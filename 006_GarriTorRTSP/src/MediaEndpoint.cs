/*
 * Abstract base for a named media resource reached at an absolute URI, given a fresh random GUID
 * string as its Id on construction. Subclasses decide how a remote IP endpoint becomes an
 * RTPParticipant and how one is removed. By default, activation and deactivation only flip the
 * participant's Active flag, and overrides may extend that.
 */
using System;
using System.Net;
using GarriTor.Network;
using GarriTor.RTP;

namespace GarriTor.RTSP
{
	public abstract class MediaEndpoint
	{
		private string resourceName_;
		public string resourceName
		{
			get
			{
				return resourceName_;
			}
			set
			{
				resourceName_ = value;
			}
		}

		private string absoluteURI_;
		public string absoluteURI
		{
			get
			{
				return absoluteURI_;
			}
			set
			{
				absoluteURI_ = value;
			}
		}

		private string id_;
		public string Id
		{
			get
			{
				return id_;
			}
			set
			{
				id_ = value;
			}
		}

		public MediaEndpoint( string resourceName, string absURI )
		{
			resourceName_ = resourceName;
			absoluteURI_ = absURI;
			Guid guid = Guid.NewGuid();
			id_ = guid.ToString();
		}

		public virtual void ActivateParticipant( RTPParticipant participant )
		{
			participant.Active = true;
		}

		public virtual void DeactivateParticipant( RTPParticipant participant )
		{
			participant.Active = false;
		}

		public abstract RTPParticipant AddRemoteEndpoint( IPEndPoint remoteEP);
		[return: System.Runtime.InteropServices.MarshalAs( System.Runtime.InteropServices.UnmanagedType.U1 )]
		public abstract bool Remove(RTPParticipant participant);
	}
}
