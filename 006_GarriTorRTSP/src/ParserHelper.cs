namespace GarriTor.RTSP {
	using System;
	using System.Linq;
	using System.Text;

    using System.Security.Cryptography;

    /// <summary>
    /// Defines the <see cref="ParserHelper" />.
    /// </summary>
	public class ParserHelper {
		/// <summary>
		/// Returns the text from offset up to the next token, or to the end of the string if no
		/// token follows. Offset is moved past the token, so a following call continues from there.
		/// For example, "a;b" with offset 0 and token ";" gives "a" and leaves offset at 2.
		/// </summary>
		public static string NextStringByToken(string stringToSearch, ref Int32 offset, string token) {
			if (stringToSearch == null) {
				return null;
			}

			if (stringToSearch.Length == 0) {
				return "";
			}

            Int32 separatorIndex = 0;
            String field = null;
            
            separatorIndex = offset;
			// An offset at or past the end means nothing is left, so an empty string comes back
			// and offset is left as it is.
			if (separatorIndex >= stringToSearch.Length) {
				return "";
			}

            separatorIndex = stringToSearch.IndexOf(token, offset);
			if (separatorIndex == -1) {
				separatorIndex = offset;
                field = stringToSearch.Substring(separatorIndex, stringToSearch.Length - separatorIndex);
				offset = stringToSearch.Length;
				return field;
			}

			field = stringToSearch.Substring(offset, separatorIndex - offset);
			// The offset is moved by only one character, so this stepping suits single-character
			// tokens.
			offset = separatorIndex + 1;
			return field;
		}

        public static String FindKeyValue(String stringToSearch, String key) {
            Int32 offset = 0;
            return RTSP.ParserHelper.FindKeyValue(stringToSearch, ref offset, key, ";");
        }

        public static String FindKeyValue(String stringToSearch, ref Int32 offset, String key) {
            return RTSP.ParserHelper.FindKeyValue(stringToSearch, ref offset, key, ";");
        }

        /// <summary>
        /// Looks for "key=" from offset and returns its value up to terminatedBy. For example, with
        /// "timeout=60;x" and key "timeout", the '=' is at index 7, so the value "60" is read from
        /// index 8 and offset ends at 11. Any miss, or a key not followed directly by '=' (also one
        /// that ends the string), gives an empty string.
        /// </summary>
        public static String FindKeyValue(String stringToSearch, ref Int32 offset, String key, String terminatedBy) {
            if (stringToSearch == null) {
                return "";
            }
            if (stringToSearch.Length == 0) {
                return "";
            }

            // The key is found as a plain substring, so it also matches inside a longer name that
            // ends with the same letters.
            Int32 separatorIndex = stringToSearch.IndexOf(key, offset);
            if (separatorIndex == -1 || separatorIndex + key.Length == stringToSearch.Length) {
                return "";
            }

            offset = key.Length + separatorIndex;
            if (stringToSearch[offset] != '=') {
                return "";
            }

            offset++;
            return RTSP.ParserHelper.NextStringByToken(stringToSearch, ref offset, terminatedBy);
        }

		/// <summary>
		/// Reads an HTTP date such as "Sun, 06 Nov 1994 08:49:37 GMT" as UTC; text that is not a
		/// date gives false.
		/// </summary>
		public static bool ParseHttpDate(string text, out DateTime time) {
			return DateTime.TryParse(text, System.Globalization.CultureInfo.InvariantCulture,
				System.Globalization.DateTimeStyles.AdjustToUniversal | System.Globalization.DateTimeStyles.AssumeUniversal, out time);
		}

		/// <summary>
		/// Cuts the string at the first CR or LF, whichever comes first, and drops everything after
		/// it.
		/// </summary>
		public static string stripStringFromTerminationCharacters(string stringToStrip) {
			Int32 r, n;
			r = stringToStrip.IndexOf('\r');
			n = stringToStrip.IndexOf('\n');
			if (r == -1 && n == -1) {
				return stringToStrip;
			}

			Int32 minSeparatorIndex = r;
			if (n != -1) {
				// An LF counts only when no CR was found or when it comes before the CR.
				minSeparatorIndex = (r == -1 || n < r) ? n : minSeparatorIndex;
			}

			if (minSeparatorIndex == -1) {
				return stringToStrip;
			}
			
			return stringToStrip.Substring(0, minSeparatorIndex);
		}

		public static string CarriageReturnLineFeed {
			get {
				return "" + CarriageReturnChar + LineFeedChar;
			}
		}

        public static char CarriageReturnChar {
            get {
                return (char)13;
            }
        }

        public static char LineFeedChar {
            get {
                return (char)10;
            }
        }

        public static string CarriageReturn {
            get {
                return "" + CarriageReturnChar;
            }
        }

        public static string LineFeed {
            get {
                return "" + LineFeedChar;
            }
        }

		public static bool isCarriageReturnLineFeed(char token) {
            return token == LineFeedChar;
		}

		public static string TrimBy(string inputString, string tokens) {
			return inputString.Trim(tokens.ToCharArray());
		}

		public static string Quote(string inputString) {
			char q = '"';
			return "" + q + inputString + q;
		}

		public static string EncodeTo64(string toEncode) {
			byte[] toEncodeAsBytes = Encoding.ASCII.GetBytes(toEncode);
			string returnValue = Convert.ToBase64String(toEncodeAsBytes);
			return returnValue;
		}

		public static string DecodeFrom64(string encodedData) {
			byte[] encodedDataAsBytes = Convert.FromBase64String(encodedData);
			string returnValue = Encoding.ASCII.GetString(encodedDataAsBytes);
			return returnValue;
		}

		/// <summary>
		/// Hashes the bytes of the input in the system default encoding. Each of the 16 digest
		/// bytes becomes the one character of the same value, so the digest comes back whole.
		/// </summary>
		public static string ToMD5(string str) {
            MD5 encoder = MD5.Create();

			byte[] resultBuffer = encoder.ComputeHash(Encoding.Default.GetBytes(str));

			return Encoding.Latin1.GetString(resultBuffer);
		}

		/// <summary>
		/// Gives the MD5 digest as 32 lowercase hex digits, the form that digest login responses
		/// use.
		/// </summary>
		public static String ToMD5Hex(String str) {
            MD5 encoder = MD5.Create();

			byte[] resultBuffer = encoder.ComputeHash(Encoding.Default.GetBytes(str));

			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < resultBuffer.Length; i++) {
				sb.Append(resultBuffer[i].ToString("x2"));
			}

			return sb.ToString();
		}
	}
}
