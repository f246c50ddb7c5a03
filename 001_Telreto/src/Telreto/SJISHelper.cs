using UnityEngine;
using System.Text;

namespace Telreto
{
    /// <summary>
    /// Checks text against code page 932 (Shift_JIS) one character code at a time.
    /// </summary>
    public class SJISHelper
    {
		public delegate bool IsValidCharDelegate(int code);

		private static System.Text.Encoding _encoding = System.Text.Encoding.GetEncoding(932);

		public static bool TryValidateText(out string outText, string srcText, IsValidCharDelegate isValidChar)
		{
			// Characters that code page 932 cannot encode come back changed when decoded, so the
			// final compare catches them.
			byte[] bytes = _encoding.GetBytes(srcText.ToCharArray());
			outText = _encoding.GetString(bytes);
			
			int offset = 0;
			while (offset < bytes.Length)
			{
				int code = GetCode(bytes, ref offset);
				if (!isValidChar(code))
				{
					return false;
				}
			}

			return outText.Equals(srcText);
		}
		private static int GetCode(byte[] textBytes, ref int offset)
		{
			byte hiByte, loByte;
			loByte = textBytes[offset++];

			// A byte without the high bit set, or a half-width katakana byte (0xA1-0xDF), stands alone.
			// Any other byte is taken as the lead byte of a two-byte code, e.g. 0x82 0xA0 gives 0x82A0.
			if ((loByte & 0x80) == 0 || (loByte >= 0xA1 && loByte <= 0xDF))
			{
				return loByte;
			}
			else
			{
				hiByte = loByte;
				loByte = textBytes[offset++];
				return ((hiByte << 8) | loByte);
			}

		}
		public static string GetCodeChar(int code)
		{
			// Values below 0xFF are treated as a single byte and larger ones as high byte then low
			// byte, which mirrors GetCode.
			if (code < 0xff)
			{
				byte[] bytes = new byte[] { (byte)(code) };
				return _encoding.GetString(bytes);
			}
			else
			{
				byte[] bytes = new byte[] { (byte)(code >> 8), (byte)(code & 0xff) };
				return _encoding.GetString(bytes);
			}
		}
    }
}
