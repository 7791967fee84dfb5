/*
 * Converts between byte arrays and hex text in both directions. getBytes accepts either letter
 * case, because Convert.ToByte with base 16 does, while getString always writes upper case.
 */
using System;
using System.Text;

namespace IXRIRIO.Common
{
	/// <summary>
	/// Bytes as hex text, two digits a byte with no separators ("0A1B").
	/// </summary>
	public static class CHexEncoding
	{
		public static byte[] getBytes(string a_strHex)
		{
			if (a_strHex.Length % 2 != 0)
			{
				throw new FormatException("Hex text needs two digits per byte: " + a_strHex);
			}
			byte[] bytes = new byte[a_strHex.Length / 2];
			for (int i = 0; i < bytes.Length; i++)
			{
				// Pair i starts at character 2*i, so "0A1B" yields 0x0A, then 0x1B.
				bytes[i] = Convert.ToByte(a_strHex.Substring(2 * i, 2), 16);
			}
			return bytes;
		}

		public static string getString(byte[] a_bytes)
		{
			StringBuilder sb = new StringBuilder(a_bytes.Length * 2);
			foreach (byte b in a_bytes)
			{
				sb.Append(b.ToString("X2"));
			}
			return sb.ToString();
		}
	}
}
