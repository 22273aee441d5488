/*
 * Holds an RTSP URL as separate scheme, address, port, path and query parts, and rebuilds the text
 * by plain concatenation in ToString. The string constructor and Combine both fill the parts
 * through Parse, so Combine replaces every part at once.
 */
namespace GarriTor.RTSP {
	using System;
	using System.Text;

	/// <summary>
	/// Defines the <see cref="URL" />.
	/// </summary>
	public partial class URL {
		private string uriScheme_;
		private string address_;
		private int port_;
		private string path_;
		private string query_;

		/// <summary>
		/// Initializes a new instance of the <see cref="URL"/> class.
		/// </summary>
		/// <param name="url">The url<see cref="String"/>.</param>
		public URL(string url) {
			Parse(url);
		}

		public URL() {
			this.uriScheme_ = "rtsp";
			this.port_ = 554;
			// default port
			this.path_ = "";
			this.address_ = "";
			this.query_ = "";
		}

		/// <summary>
		/// Gets and sets the UriScheme.
		/// </summary>
		public string UriScheme {
			get {
				return uriScheme_;
			}
			set {
				uriScheme_ = value;
			}
		}

		public override string ToString() {
			StringBuilder sb = new StringBuilder("");
			if (!String.IsNullOrEmpty(uriScheme_)) {
                sb.AppendFormat("{0}://", uriScheme_);
			}
			if (!String.IsNullOrEmpty(address_)) {
				sb.AppendFormat("{0}", address_);
			}
			if (port_ != 0 && port_ != -1) {
				sb.AppendFormat(":{0}", port_);
			}
			if (!String.IsNullOrEmpty(path_)) {
				sb.AppendFormat("{0}", path_);
			}
			if (!String.IsNullOrEmpty(query_)) {
				sb.AppendFormat("{0}", query_);
			}
			return sb.ToString();
		}

		public URL Clone() {
			URL newUri = new URL();
			newUri.uriScheme_ = this.uriScheme_;
			newUri.address_ = this.address_;
			newUri.port_ = this.port_;
			newUri.path_ = this.path_;
			newUri.query_ = this.query_;
			return newUri;
		}

		/// <summary>
		/// Gets and sets the Address
		/// </summary>
		public string Address {
			get {
				return address_;
			}
			set {
				this.address_ = value;
			}
		}

		/// <summary>
		/// Gets and sets the Port.
		/// </summary>
		public int Port {
			get {
				return port_;
			}
			set {
				this.port_ = value;
			}
		}

		public string Path {
			get {
				return this.path_;
			}
			set {
				this.path_ = value;
			}
		}

		public string Query {
			get {
				return this.query_;
			}
			set {
				this.query_ = value;
			}
		}

		/// <summary>
		/// A non-empty path is joined with exactly one '/', so "/a" plus "/b" and "/a/" plus "b"
		/// both give "/a/b". An empty path takes the element unchanged, and null or empty elements
		/// are ignored.
		/// </summary>
		public void AddPathElement(string element) {
			if (!String.IsNullOrEmpty(element)) {
				if (path_.Length == 0) {
					path_ = element;
					return;
				}
				element = element.TrimStart('/');
				var lastCharOfPath = path_[path_.Length - 1];
				if (lastCharOfPath == '/') {
					path_ += element;
				} else {
					path_ += "/";
					path_ += element;
				}
			}
		}

		public bool Combine(string AbsRelUri) {
			Uri newPath = new Uri(AbsRelUri, UriKind.RelativeOrAbsolute);
			Uri finalPath = new Uri(new Uri(this.ToString(), UriKind.RelativeOrAbsolute), newPath);
			return Parse(finalPath.ToString());
		}
	}
}
