namespace GarriTor.RTSP {
	using System;
	using System.Linq;

	/// <summary>
	/// Defines the <see cref="BaseHeader" /> which all other headers must inherit from.
	/// </summary>
	public abstract class BaseHeader {
		/// <summary>
		/// Each subclass reads one header line with Parse and writes it back with ToString.
		/// </summary>
		private HeaderTypes headerType_;

		/// <summary>
		/// The <see cref="Parse(string)"/>, used to parse a RTSP header, specific to each sub class.
		/// </summary>
		/// <param name="line">The <see cref="String"/>, parse a RTSP header line into its components.</param>
		/// <returns>Returns a <see cref="bool"/> indicating the parse result.</returns>
		public abstract bool Parse(string line);

		/// <summary>
		/// The ToString, overridden by each sub class individually.
		/// </summary>
		/// <returns>The <see cref="String"/>.</returns>
		public override string ToString() {
			// The base class writes nothing. Subclasses give the full header line, ending in CRLF.
			return "";
		}

		public HeaderTypes HeaderType {
			get {
				return this.headerType_;
			}
			set {
				this.headerType_ = value;
			}
		}
	}
}
