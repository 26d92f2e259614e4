using System;
using System.Text;

namespace EvtaTix.Utilities
{
	public static class Utils
	{
		/// <summary>
		/// Encodes a user id for an invite link's label: URL-safe Base64 of its UTF-8 bytes, unpadded.
		/// </summary>
		public static string Obfuscate(string value)
		{
			return Convert.ToBase64String(Encoding.UTF8.GetBytes(value)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
		}

		/// <summary>
		/// Reads back a label made by Obfuscate.
		/// </summary>
		public static string Deobfuscate(string value)
		{
			string base64 = value.Replace('-', '+').Replace('_', '/');
			return Encoding.UTF8.GetString(Convert.FromBase64String(base64.PadRight(base64.Length + (4 - base64.Length % 4) % 4, '=')));
		}
	}
}
