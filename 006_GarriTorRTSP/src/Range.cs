namespace GarriTor.RTSP {
	using System;
	using System.Text;

	/// <summary>
	/// Defines the <see cref="Range" />.
	/// </summary>
	public class Range : BaseHeader {
		private string npt_;
		private string clock_;
		private string time_;

		public Range() {
			HeaderType = HeaderTypes.RANGE;
			npt_ = clock_ = time_ = "";
		}

		/// <summary>
		/// The ToString.
		/// </summary>
		/// <returns>The <see cref="String"/>.</returns>
		public override string ToString() {
			StringBuilder sb = new StringBuilder("Range: ");
			// Each part is written only if it is non-empty. The first part written carries no
			// leading ';'.
			if (npt_ != "") {
				sb.AppendFormat("npt={0}", npt_);
			}
			if (clock_ != "") {
				sb.AppendFormat("{0}clock={1}", npt_ != "" ? ";" : "", clock_);
			}
			if (time_ != "") {
				sb.AppendFormat("{0}time={1}", npt_ != "" || clock_ != "" ? ";" : "", time_);
			}
            sb.AppendFormat("{0}", ParserHelper.CarriageReturnLineFeed);

            return sb.ToString();
		}

		/// <summary>
		/// The ParseLine.
		/// </summary>
		/// <param name="line">The line<see cref="String"/>.</param>
		/// <returns>The <see cref="Boolean"/>.</returns>
		public override bool Parse(string line) {
			// Each key is searched from the start of the line, so the order of npt, clock and time
			// does not matter. A missing key gives an empty string.
			string strippedLine = RTSP.ParserHelper.stripStringFromTerminationCharacters(line);
            string divider = ";";

			int range_offset = 0;
			npt_ = RTSP.ParserHelper.FindKeyValue(strippedLine, ref range_offset, "npt", divider);

			int clock_offset = 0;
			clock_ = RTSP.ParserHelper.FindKeyValue(strippedLine, ref clock_offset, "clock", divider);

			int time_offset = 0;
			time_ = RTSP.ParserHelper.FindKeyValue(strippedLine, ref time_offset, "time", divider);

			return true;
		}

		/// <summary>
		/// Gets and sets the Npt.
		/// </summary>
		public string Npt {
			get {
				return npt_;
			}
			set {
				npt_ = value;
			}
		}

		/// <summary>
		/// Gets and sets the Clock.
		/// </summary>
		public string Clock {
			get {
				return clock_;
			}
			set {
				clock_ = value;
			}
		}

		/// <summary>
		/// Gets and sets the Time.
		/// </summary>
		public string Time {
			get {
				return time_;
			}
			set {
				time_ = value;
			}
		}
	}
}
