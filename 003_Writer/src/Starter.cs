/*
 * Two internal helpers. StringTable decodes table entries by id and caches them. ByteWriter writes
 * values most significant byte first into a buffer the caller has already sized. Every writer
 * moves a shared offset forward.
 */
using System;
using System.Reflection;

internal sealed class StringTable
{
	private static readonly char[] key;

	private static readonly string[] cache;

	internal static string DecodeString(int id)
	{
		// The id is XORed with a fixed constant to get the slot index. Only results 0 through 10
		// fit the 11-slot cache; any other result throws when the cache is indexed.
		int num = id ^ 603829875;
		string result;
		if ((result = cache[num]) != null)
		{
			return result;
		}
		string encoded;
		switch (num)
		{
		case 0:
			encoded = "ܧԜɶ";
			break;
		case 1:
			encoded = "\u0b81ඊݵӯࠦӔࡇଶෝ\u0fce\u1af8ຆ";
			break;
		case 2:
			encoded = "Ჳͳ";
			break;
		case 3:
			encoded = "ψඣ";
			break;
		case 4:
			encoded = "ٻႼԺӾԆษ\u09ef੿͘Ε੼";
			break;
		case 5:
			encoded = "໩ነଲ৻ׅΗӦ\u0dc3ۉԍַ୨ݩཎ૱ࠧٳԻ";
			break;
		case 6:
			encoded = "૰ద\u0b5d\u0cc3ϐ\u1aca\u0e49\u09d8ීܗݕès";
			break;
		case 7:
			encoded = "ቬષΥٳᩁƍɅפঀሎΔ";
			break;
		case 8:
			encoded = "ᬠมټڭ௫ઇoଠⶀ";
			break;
		case 9:
			encoded = "٪Ӑᩂइɝà༆úଶګጱɷԕ২ຜƉୌ";
			break;
		case 10:
			encoded = "ٞ⩸෩ҽࠄጸνཏݓձ˅㔂\u0baf줜\u0908Ŵੌଠނ\u062d";
			break;
		default:
			encoded = null;
			break;
		}
		string s = encoded;
		int num2;
		char[] array = new char[num2 = s.Length];
		char[] array2 = key;
		int num3 = array2.Length;
		for (int i = 0; i < num2; i++)
		{
			// Each character is XORed with the key character at (i + id) mod key length, so the
			// key position depends on both the index and the id.
			array[i] = (char)(ushort)(s[i] ^ array2[(i + id) % num3]);
		}
		result = new string(array);
		// Later calls with the same id return this cached string without decoding again.
		cache[num] = result;
		return result;
	}

	static StringTable()
	{
		byte[] publicKeyToken = Assembly.GetExecutingAssembly().GetName().GetPublicKeyToken();
		char[] chars = new char[publicKeyToken.Length];
		for (int i = 0; i < publicKeyToken.Length; i++)
		{
			int b = publicKeyToken[i] & 0xFF;
			// Each token byte b becomes b XOR (b << 4), for example 0x12 becomes 0x132.
			chars[i] = (char)(b ^ (b << 4));
		}
		key = chars;
		cache = new string[11];
	}
}

internal static class ByteWriter
{
	public static void WriteByte(byte[] buffer, ref uint offset, byte value)
	{
		buffer[offset] = value;
		offset++;
	}

	public static void WriteChar(byte[] buffer, ref uint offset, char value)
	{
		WriteByte(buffer, ref offset, (byte)value);
	}

	public static void WriteUInt16(byte[] buffer, ref uint offset, int value)
	{
		// Only the low 16 bits are written, for example 0x1234 becomes 0x12 then 0x34.
		WriteByte(buffer, ref offset, (byte)((value & 0xFF00) >> 8));
		WriteByte(buffer, ref offset, (byte)(value & 0xFF));
	}

	public static void WriteUInt24(byte[] buffer, ref uint offset, int value)
	{
		WriteByte(buffer, ref offset, (byte)((value & 0xFF0000) >> 16));
		WriteUInt16(buffer, ref offset, value);
	}

	public static void WriteUInt32(byte[] buffer, ref uint offset, int value)
	{
		WriteByte(buffer, ref offset, (byte)((value >> 24) & 0xFF));
		// The top byte goes first, and then WriteUInt24 writes the other three.
		WriteUInt24(buffer, ref offset, value);
	}

	public static void WriteDouble(byte[] buffer, ref uint offset, double value)
	{
		long bits = BitConverter.DoubleToInt64Bits(value);
		// The IEEE 754 bits are written as the high half and then the low half, giving eight
		// bytes.
		WriteUInt32(buffer, ref offset, (int)(bits >> 32));
		WriteUInt32(buffer, ref offset, (int)bits);
	}

	public static void WriteInt32(byte[] buffer, ref uint offset, int value)
	{
		WriteUInt32(buffer, ref offset, value);
	}

	public static void WriteChars(byte[] buffer, ref uint offset, string value)
	{
		for (int i = 0; i < value.Length; i++)
		{
			WriteChar(buffer, ref offset, value[i]);
		}
	}

	public static void WriteBytes(byte[] buffer, ref uint offset, byte[] value)
	{
		Array.Copy(value, 0L, buffer, offset, value.Length);
		offset += (uint)value.Length;
	}

	public static void WriteString(byte[] buffer, ref uint offset, string value)
	{
		// The length is a two-byte prefix, and each char keeps only its low byte.
		WriteUInt16(buffer, ref offset, value.Length);
		WriteChars(buffer, ref offset, value);
	}

	public static void WriteStringWithType(byte[] buffer, ref uint offset, string value)
	{
		// Type byte 2 marks text, as WriteNumber uses 0 and WriteBoolean uses 1.
		WriteByte(buffer, ref offset, 2);
		WriteUInt16(buffer, ref offset, value.Length);
		WriteChars(buffer, ref offset, value);
	}

	public static void WriteNumber(byte[] buffer, ref uint offset, double value)
	{
		WriteByte(buffer, ref offset, 0);
		WriteDouble(buffer, ref offset, value);
	}

	public static void WriteBoolean(byte[] buffer, ref uint offset, bool value)
	{
		WriteByte(buffer, ref offset, 1);
		WriteByte(buffer, ref offset, (byte)(value ? 1 : 0));
	}
}
