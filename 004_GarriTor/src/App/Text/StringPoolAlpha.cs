namespace App.Text
{
	using global::System.Reflection;

	internal sealed class StringPoolAlpha
	{
		internal static string DecodeString(int id)
		{
			int num = id ^ 0x609DF65E;
			string text;
			if ((text = StringPoolAlpha.cache[num]) == null)
			{
				switch (num)
				{
				default:
					text = null;
					break;
				case 0:
					text = "ɵճංؐ";
					break;
				case 1:
					text = "";
					break;
				case 2:
					text = "ԾɃȪշ";
					break;
				case 3:
					text = "";
					break;
				case 4:
					text = "";
					break;
				case 5:
					text = "";
					break;
				case 6:
					text = "";
					break;
				case 7:
					text = "";
					break;
				case 8:
					text = "";
					break;
				case 9:
					text = "";
					break;
				case 10:
					text = "";
					break;
				case 11:
					text = "";
					break;
				case 12:
					text = "";
					break;
				case 13:
					text = "܈Ծ";
					break;
				}
				string text2 = text;
				int num2 = text2.Length;
				char[] array = new char[num2];
				char[] array2 = keyChars;
				int num3 = array2.Length;
				for (int i = 0; i < num2; i++)
				{
					array[i] = (char)(text2[i] ^ array2[(i + id) % num3]);
				}
				text = new string(array);
				StringPoolAlpha.cache[num] = text;
			}
			return text;
		}

		private static readonly char[] keyChars;

		private static readonly string[] cache;

		static StringPoolAlpha()
		{
			byte[] publicKeyToken = Assembly.GetExecutingAssembly().GetName().GetPublicKeyToken();
			int num = publicKeyToken.Length;
			char[] array = new char[num];
			for (int i = 0; i < num; i++)
			{
				int num2 = (int)publicKeyToken[i];
				num2 &= 0xFF;
				array[i] = (char)(num2 ^ (num2 << 4));
			}
			StringPoolAlpha.keyChars = array;
			StringPoolAlpha.cache = new string[14];
		}
	}
}
