using System.Collections.Generic;
using System.Text;

namespace GarriTor.SDP
{
	/// <summary>
	/// A session description (the body of a DESCRIBE reply): its lines in order, the session-level
	/// attributes (the "a=" lines before the first "m=") and the media sections.
	/// </summary>
	public class SDPMessage
	{
		private List<string> lines_ = new List<string>();
		private List<SDPAttribute> attributes_ = new List<SDPAttribute>();
		private List<SDPMedia> media_ = new List<SDPMedia>();

		/// <summary>
		/// Lines may end in CRLF or LF; empty lines are skipped. Every other line must have the
		/// "x=value" form, or the parse fails; so does text with no lines.
		/// </summary>
		public bool Parse(string text)
		{
			lines_.Clear();
			attributes_.Clear();
			media_.Clear();
			if (text == null)
				return false;

			SDPMedia media = null;
			foreach (string rawLine in text.Split('\n'))
			{
				string line = rawLine.TrimEnd('\r');
				if (line.Length == 0)
					continue;
				if (line.Length < 2 || line[1] != '=')
					return false;
				lines_.Add(line);

				if (line[0] == 'm')
				{
					media = new SDPMedia(line);
					media_.Add(media);
				}
				else if (line[0] == 'a')
				{
					SDPAttribute attribute = new SDPAttribute(line);
					if (media == null)
						attributes_.Add(attribute);
					else
						media.AddAttribute(attribute);
				}
			}
			return lines_.Count > 0;
		}

		/// <summary>
		/// The first session-level attribute with the given name, or null.
		/// </summary>
		public SDPAttribute FindAttribute(string name)
		{
			foreach (SDPAttribute attribute in attributes_)
			{
				if (attribute.KeyValue.Key == name)
					return attribute;
			}
			return null;
		}

		/// <summary>
		/// The first media section of the given kind ("video", "audio"), or null.
		/// </summary>
		public SDPMedia FindMedia(string mediaType)
		{
			foreach (SDPMedia media in media_)
			{
				if (media.MediaType == mediaType)
					return media;
			}
			return null;
		}

		/// <summary>
		/// The lines in their original order, each ending in CRLF.
		/// </summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			foreach (string line in lines_)
			{
				sb.Append(line);
				sb.Append("\r\n");
			}
			return sb.ToString();
		}
	}
}
