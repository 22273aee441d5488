namespace GarriTor.RTP
{
	/// <summary>
	/// A remote RTP party of a media endpoint; the endpoint switches it on and off through Active.
	/// </summary>
	public class RTPParticipant
	{
		private bool active_;

		public bool Active
		{
			get { return active_; }
			set { active_ = value; }
		}
	}
}
