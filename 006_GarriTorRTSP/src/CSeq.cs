namespace GarriTor.RTSP {
	using System;

	/// <summary>
	/// Defines the <see cref="CSeq" />.
	/// </summary>
	public class CSeq : BaseHeader {
		private int seqNum_;

		public CSeq() {
			HeaderType = HeaderTypes.CSEQ;
		}

		/// <summary>
		/// The ToString.
		/// </summary>
		/// <returns>The <see cref="String"/>.</returns>
		public override string ToString() {
            // Writes the sequence number as a decimal number.
            return string.Format("CSeq: {0}{1}", seqNum_, ParserHelper.CarriageReturnLineFeed);
		}

		/// <summary>
		/// The ParseLine.
		/// </summary>
		/// <param name="line">The line<see cref="String"/>.</param>
		/// <returns>The <see cref="Boolean"/>.</returns>
		public override bool Parse(string line) {
			int offset = 0;
            string seperator = "\r";
			// Text that is not a number becomes 0 instead of failing the parse.
			if (!int.TryParse(RTSP.ParserHelper.NextStringByToken(line, ref offset, seperator), out seqNum_)) {
				seqNum_ = 0;
			}
			return true;
		}

		/// <summary>
		/// Gets and sets the SequenceNumber.
		/// </summary>
		public int SequenceNumber {
			get {
				return seqNum_;
			}
			set {
				seqNum_ = value;
			}
		}
	}
}
