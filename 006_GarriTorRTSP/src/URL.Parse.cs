namespace GarriTor.RTSP {
	using System;

	/// <summary>
	/// The parsing half of <see cref="URL" />.
	/// </summary>
	public partial class URL {
		/// <summary>
		/// Sets every field from the text. An absolute URL ("scheme://host[:port]/path?query") gives
		/// its parts, with port -1 when none is written and the query kept with its '?'. Text without
		/// "://" (a relative control such as "trackID=1", or "*") becomes the path alone, with no
		/// scheme or address. Empty text or an absolute URL that cannot be read gives false.
		/// </summary>
		public bool Parse(string url) {
			uriScheme_ = "";
			address_ = "";
			port_ = -1;
			path_ = "";
			query_ = "";
			if (String.IsNullOrEmpty(url)) {
				return false;
			}
			Uri uri;
			if (url.IndexOf("://") == -1) {
				path_ = url;
				return true;
			}
			if (!Uri.TryCreate(url, UriKind.Absolute, out uri)) {
				return false;
			}
			uriScheme_ = uri.Scheme;
			address_ = uri.Host;
			port_ = uri.Port;
			path_ = uri.AbsolutePath;
			query_ = uri.Query;
			return true;
		}
	}
}
