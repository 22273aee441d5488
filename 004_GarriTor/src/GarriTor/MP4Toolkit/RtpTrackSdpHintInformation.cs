/*
 * Reads the SDP text as zero-terminated UTF-8, limited to the payload size. It writes the text
 * back as UTF-8 with a terminator added.
 */
namespace GarriTor.MP4Toolkit
{
	/// <summary>
	/// RTP track SDP hint information box.
	/// </summary>
	internal class RtpTrackSdpHintInformation : Box
	{
		public string Sdp;

		public RtpTrackSdpHintInformation(Box box)
			: base(box)
		{
			ReadDebugData();
			Sdp = reader.ReadZeroTerminatedUTF8Safe((int)SizeWithoutHeader);
			VerifyDebugData();
		}

		public override MP4StreamWriter WriteBox(MP4StreamWriter hostWriter)
		{
			MP4StreamWriter writer = new MP4StreamWriter();

			writer.WriteStringUTF8ZeroTerminated(Sdp);
			
			writer.ReadFrom(hostWriter);

			return base.WriteBox(writer);
		}
	}
}
